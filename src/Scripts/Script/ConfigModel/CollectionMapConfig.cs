/*
 * An editor-created asset that stores position-to-name pairs as a serializable list, because Unity
 * does not serialize a Dictionary. It converts that list to and from a Dictionary keyed by
 * Vector3.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvibex
{
    [CreateAssetMenu(fileName = "CollectionMapConfig", menuName = "Config/Collection Map")]
    public class CollectionMapConfig : ScriptableObject
    {
        [SerializeField]
        public List<SerializableEntry> entries = new List<SerializableEntry>();

        [System.Serializable]
        public class SerializableEntry
        {
            public Vector3 position;
            public string collectionName;
        }

        // 将SO数据转换为Dictionary
        public Dictionary<Vector3, string> ToDictionary()
        {
            Dictionary<Vector3, string> dict = new Dictionary<Vector3, string>();
            foreach (var entry in entries)
            {
                // Indexer assignment means a later entry at the same position overwrites an
                // earlier one instead of throwing.
                dict[entry.position] = entry.collectionName;
            }
            return dict;
        }

        // 提供一个方法，用于从Dictionary更新SO数据
        public void FromDictionary(Dictionary<Vector3, string> dictionary)
        {
            // Clearing first makes the list an exact replacement of the dictionary, not a merge.
            entries.Clear();
            foreach (var kvp in dictionary)
            {
                entries.Add(new SerializableEntry { position = kvp.Key, collectionName = kvp.Value });
            }
        }
    }
}
