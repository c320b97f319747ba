/*
 * ScriptableObject asset that stores a flat list of tile placements, each with a layer index, a
 * tile name and an integer grid position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    [CreateAssetMenu(fileName = "TileMapConfig", menuName = "Config/TileMap")]
    public class TileMapConfig : ScriptableObject
    {
        [SerializeField]
        public List<SerializableEntry> entries = new List<SerializableEntry>();
        [System.Serializable]
        public class SerializableEntry
        {
            public int LayerIndex;
            public string TileName;
            public int PositionX;
            public int PositionY;
        }
    }
}
