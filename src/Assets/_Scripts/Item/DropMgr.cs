/*
 * Spawns the scene's dropped items. On Start it loads the DropItem prefab and makes sure a
 * container exists for the current map. It then creates one object per stored entry at the entry's
 * saved position. After that it spawns an animated object for each later change to that container
 * that has a positive count and item data.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class DropMgr : ViewController,IController,ICanSendCommand,ICanGetSystem
    {
        public static DropMgr Instance { get; private set; }

        private ResLoader mResLoader;


        private GameObject mDropItemPrefab;

        private void Awake()
        {
            Instance = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            mResLoader = ResLoader.Allocate();

            mDropItemPrefab = mResLoader.LoadSync<GameObject>("DropItem");

            var system = this.GetSystem<InventorySystem>();
            // The container ID joins the scene prefix and the current map ID with an underscore,
            // so each map keeps its own drops.
            var curMapID = this.SendQuery(new Query_CurrentSceneMapID());
            //创建容器
            var sceneContainerID = $"{ConfigModel.ContainerDataID_Scene}_{curMapID}";
            
            system.GetContainer(sceneContainerID,out var data);

            if (data == null)
            {
                // Created as a Wild container with capacity 99999 when this map has none yet.
                system.CreateContainer(sceneContainerID,ContainerType.Wild,99999,out var d);
            }
            
            //获得容器中全部数据
            system.GetContainerInventory(sceneContainerID,out var list);
            
            for (int i = 0; i < list.Count; i++)
            {
                // Self runs Init right away, while i still indexes the current entry. Restored
                // items skip the entrance animation and pass true for notPickUpOnStay, so only a
                // trigger enter starts their pull.
                Instantiate(mDropItemPrefab).Position(new Vector3(list[i].PositionX,list[i].PositionY)).Self(s =>
                {
                    s.GetComponent<DropItem>().Init(sceneContainerID,list[i].Counterfoil,true, false);
                });
            }
                
            TypeEventSystem.Global.Register<ContainerChangeEvent>((eventData) =>
            {
                // Every change event for this container with a positive count and non-null item
                // data spawns a new animated object at the item's stored position.
                if (eventData.ContainerID == sceneContainerID && eventData.Count > 0 && eventData.ItemData != null)
                {
                    CreateDropItem(eventData.ItemData,true);
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        private void OnDestroy()
        {
            mDropItemPrefab = null;
            
            // Returns the loaded prefab's resources through the loader cache before the references
            // are cleared.
            mResLoader.Recycle2Cache();
            mResLoader = null;

            Instance = null;
        }

        /// <summary>
        /// isNewOnScene为true时以弹出动画进入场景
        /// </summary>
        /// <param name="inventoryItemData"></param>
        /// <param name="isNewOnScene"></param>
        private void CreateDropItem(InventoryItemData inventoryItemData,bool isNewOnScene)
        {
            Instantiate(mDropItemPrefab).Position(new Vector3(inventoryItemData.PositionX,inventoryItemData.PositionY)).Self(s =>
            {
                s.GetComponent<DropItem>().Init(inventoryItemData.ContainerID,inventoryItemData.Counterfoil,inventoryItemData.NotPickUpOnStay,isNewOnScene);
            });
        }
        

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
