/*
 * Spawns decoration objects into the world scene. On Start it registers as the static Instance,
 * creates one object for each decoration saved in PlayerModel, and listens for
 * DecorationBuildEvent to create new ones. Create instantiates a shared base prefab, centres it on
 * the stored footprint, gives it its DecorationData, attaches the variant's look, and adds drop
 * and stall components from config.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class DecorationMgr : ViewController
    {

        ResLoader mResLoader;
        public static DecorationMgr Instance { get; private set; }

        void Start()
        {
            Instance = this;

            // One loader serves every Create call and is recycled in OnDestroy.
            mResLoader = ResLoader.Allocate();

            TypeEventSystem.Global.Register<DecorationBuildEvent>(eventData =>
            {
                Create(eventData.data);
            }).UnRegisterWhenGameObjectDestroyed(this);

            foreach (var item in this.GetModel<PlayerModel>().mDecorationDatas)
            {
                Create(item);
            }
        }

        private void OnDestroy()
        {
            if (mResLoader != null)
            {
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
            Instance = null;
        }


        public void Create(DecorationData decorationData)
        {
            var decorationConfig = decorationData.GetDecorationInfoData().SizeConfigs[decorationData.VariantIndex];
            // The stored position is the footprint's lower-left corner, so half the width and half
            // the height are added to centre the object; for example, position (3, 4) with a 2 by
            // 1 size gives (4, 4.5).
            var decorationGo =mResLoader.LoadSync<GameObject>("DecorationExample").InstantiateWithParent(transform).Position(new Vector3(decorationData.PositionX+(((float)decorationConfig.Width) /2), decorationData.PositionY+(((float)decorationConfig.Height) /2))).Self(s =>
            {
                var decoration = s.GetComponent<DecorationItem>();
                // Set here, before the item's Start runs, because that Start reads the data to
                // size its colliders.
                decoration.DecorationData = decorationData;
                
                mResLoader.LoadSync<GameObject>(decorationConfig.PerfabName).InstantiateWithParent(decoration.Facade_Pin);
                //道具加成
                if (decorationData.GetDecorationInfoData().ProductionConfigs.Count>0)
                {
                    foreach (var item in decorationData.GetDecorationInfoData().ProductionConfigs)
                    {
                        // Adds one RandomItemDrop per production config, each with its own item
                        // and hourly rate.
                        decoration.AddComponent<RandomItemDrop>().Init(item.ItemId, item.Rate);
                    }
                }
                //商店
                if (decorationData.GetItemInfoData().ItemSubType == cfg.item.ItemSubType.STALL)
                {
                    // TempStaff's first update clears Facade_Pin, replacing the look attached just
                    // above.
                    decoration.AddComponent<TempStaff>().Init(decoration);
                }
            });

        }

        public IArchitecture GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
