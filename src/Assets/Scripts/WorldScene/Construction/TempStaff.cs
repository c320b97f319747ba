/*
 * Chooses what stands at a stall decoration. On Init and on every TempStallDailyUpdateEvent it
 * clears the decoration's Facade_Pin and places either the shop's stall prefab or a fixed prefab
 * that may carry an NPC bound to the shop. The decoration's interact collider is turned off when a
 * stall or a shop NPC is shown, and on otherwise. A SetUpStallSucceedEvent for the same shop hides
 * that NPC's dialogue trigger.
 */
using cfg.npc;
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class TempStaff : MonoBehaviour
    {
        DecorationItem mDecorationItem;
        ResLoader mResLoader;
        GameObject mNpc;
        public void Init(DecorationItem decorationItem)
        {
            mDecorationItem = decorationItem;
            mResLoader = ResLoader.Allocate();
           
            UpdateStaff();

            TypeEventSystem.Global.Register<TempStallDailyUpdateEvent>(eventData =>
            {
                UpdateStaff();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<SetUpStallSucceedEvent>(eventData =>
            {
                // mNpc is assigned only in UpdateStaff's shop-NPC branch.
                if (eventData.ShopID == mDecorationItem.DecorationData.ShopID)
                {
                    mNpc.GetComponentInChildren<DialogueTrigger>().Hide();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }


        void UpdateStaff()
        {
            var shopConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TbShop;
            // Clearing first keeps a single façade under the pin, including the one DecorationMgr
            // attached.
            mDecorationItem.Facade_Pin.DestroyChildren();
            // A stall is shown only when it is set up and its ShopID exists in TbShop.
            if (mDecorationItem.DecorationData.HasSetUpStall && shopConfig.DataMap.ContainsKey(mDecorationItem.DecorationData.ShopID))
            {
                mResLoader.LoadSync<GameObject>(shopConfig.DataMap[mDecorationItem.DecorationData.ShopID].TempStallPrefab).InstantiateWithParent(mDecorationItem.Facade_Pin);
                //关闭碰撞
                mDecorationItem.InteractTrigger.GetComponent<BoxCollider2D>().enabled = false;

                
            }
            else
            {
                var npc = mResLoader.LoadSync<GameObject>("Decoration_10147029_1").InstantiateWithParent(mDecorationItem.Facade_Pin);
                //额外的商店
                if (mDecorationItem.DecorationData.ShopID != 0 && shopConfig.DataMap.ContainsKey(mDecorationItem.DecorationData.ShopID))
                {

                    // The true argument also finds an NPC component on an inactive child, which
                    // Show then activates.
                    mNpc = npc.GetComponentInChildren<NPC>(true).transform.gameObject;
                    mNpc.Show();
                    // The NPC id comes from the first gift entry whose PersonalShopId equals this
                    // ShopID.
                    int npcID = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList.FindAll(d => d.PersonalShopId == mDecorationItem.DecorationData.ShopID)[0].Id;
                    mNpc.GetComponent<NPC>().NpcID = npcID;
                    mNpc.GetComponent<NPC>().Init();
                    npc.GetComponentInChildren<DialogueTrigger>().NpcID = (npcID);
                    //关闭碰撞
                    mDecorationItem.InteractTrigger.GetComponent<BoxCollider2D>().enabled = false;
                }
                else
                {
                    //启用碰撞
                    mDecorationItem.InteractTrigger.GetComponent<BoxCollider2D>().enabled = true;
                }

            }

        }

        void Start()
        {

        }


        void Update()
        {

        }

        /// <summary>
        /// The event handlers need no cleanup here, because they unregister when the GameObject is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (mResLoader != null)
            {
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
        }
    }
}
