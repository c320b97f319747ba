/*
 * Spawns a scene's collectible objects from a map config and skips the positions that already have
 * a record. Init loads the config into a position-to-prefab map and calls ResetMapCollection.
 * ResetMapCollection destroys every child, then creates a prefab under this manager at each
 * position for which CollectionSystem has no record in the active scene. Awake and OnDestroy set
 * and clear the static Instance and own the ResLoader.
 */
using QFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Torvibex
{
    public class CollectionMgr : ViewController, IController
    {
        public static CollectionMgr Instance { get; private set; }
        private ResLoader mResLoader = null;
        /// <summary>
        /// Keyed by exact position, so each position holds one prefab name.
        /// </summary>
        private Dictionary<Vector3, string> CollectionMaps;

        private void Awake()
        {
            Instance = this;
            mResLoader = ResLoader.Allocate();
        }

        void Start()
        {

        }

        private void OnDestroy()
        {
            mResLoader.Recycle2Cache();
            mResLoader = null;
            Instance = null;
        }

        public void Init(string MapName)
        {
            // The cast gives null when the asset is missing or is not a CollectionMapConfig, and
            // CollectionMaps then keeps its earlier value.
            var data = mResLoader.LoadSync<ScriptableObject>(MapName) as CollectionMapConfig;
            if (data == null)
            {
                Debug.LogError($"采集物地图配置文件不存在：{MapName}");
                return;
            }
            CollectionMaps = data.ToDictionary();
            ResetMapCollection();
        }

        public void Create(Vector3 position, string collectionName)
        {
            mResLoader.LoadSync<GameObject>(collectionName)
                .InstantiateWithParent(transform)
                .Position(position);
        }

        public void ResetMapCollection()
        {
            transform.DestroyChildren();
            var sceneName = SceneManager.GetActiveScene().name;
            var system = this.GetSystem<CollectionSystem>();
            CollectionMaps.ForEach(c =>
            {
                if (!system.HasCollectionRecord(sceneName, c.Key))
                {
                    Create(c.Key, c.Value);
                }
            });
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
