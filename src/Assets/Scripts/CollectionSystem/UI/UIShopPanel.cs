/*
 * Runs a shop screen with a buy tab and a sell tab. OnInit freezes the player, loads prefabs,
 * wires the buttons and opens the buy tab with UpdateMenu(0). UpdateMenu clears both pending
 * lists, rebuilds the tab strip and refills the cards through UpdateShopCardList. Card count
 * changes arrive as global events; the two handlers store per-item counts and pass fresh totals to
 * UpdateTotal, which writes them into text fields. btn_Buy and btn_Sell read those texts back to
 * fill the checkout dialog, btn_Enter applies the stored counts and closes, and OnClose releases
 * resources and unfreezes the player.
 */
#region Namespace
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using UnityEngine.U2D;
using Spine.Unity;
using cfg;
using UnityEngine.InputSystem;
#endregion
namespace Torvibex
{
    public class UIShopPanel : UIPanel
    {
        #region 基本字段
        /// <summary>
        /// Owns every prefab and atlas the panel loads. It is recycled in OnClose, and the atlas
        /// lookups inside click handlers reuse it while the panel is open.
        /// </summary>
        private ResLoader mResLoader = null;
        private GameObject mTopMenuBtnPrefab = null;
        private GameObject mMenuBtnMaskPrefab = null;
        private GameObject mShopCardPrefab = null;
        /// <summary>
        /// Input actions created and enabled in OnInit and disposed in OnClose. The Exit action
        /// closes the panel the same way the back button does.
        /// </summary>
        private MainControls mControls;
        #endregion
        #region 组件字段
        public RectTransform TagList;
        public Image Menu;
        public Text text_title;
        public Button btn_Back;
        public Text text_TagTitle;
        public Text text_ProgressCount;
        public ScrollRect sv_ShopCardList;
        public Text text__DescInfoTitle;
        public Image img__DescInfoIcon;
        public Text text__DescInfoWeight;
        public Text text__DescInfoPrice;
        public Text text_Desc;
        public Image img_WarningWeight;
        public Text text_TotalWeight;
        public Image Price;
        public Image img_WarningPrice;
        public Text text_TotalPrice;
        public Button btn_Reset;
        public Button btn_Buy;
        public Button btn_Sell;
        public Image Checkout;
        public Text text__CheckoutTitle;
        public Text text_TotalPrice_Before;
        public Text text_TotalPrice_After;
        public Image Weight;
        public Text text_TotalWeight_Before;
        public Text text_TotalWeight_After;
        public Image img_WarningWeight_CheckOut;
        public Button btn_Cancel;
        public Button btn_Enter;
        #endregion
        #region 支持类字段
        /// <summary>
        /// The three tab slots instantiated under Menu. UpdateMenu rebinds their click handlers on
        /// every tab switch.
        /// </summary>
        private List<Button> mShopMenus;
        /// <summary>
        /// Index into mMenuInfos of the open tab: 0 for buy, 1 for sell. btn_Reset reopens this
        /// index.
        /// </summary>
        int mCurMenuIndex;
        /// <summary>
        /// One entry per tab, holding the label, the idle sprite, the sprite name used for the
        /// selected mask, and whether the tab is the sell tab.
        /// </summary>
        List<(string, Sprite, string, bool)> mMenuInfos;
        /// <summary>
        /// Mask drawn over the selected tab. UpdateMenu destroys the previous mask before creating
        /// a new one.
        /// </summary>
        img_MenuBtnMask mCurMask;
        /// <summary>
        /// Pending purchase counts keyed by item ID. Each event replaces the stored count rather
        /// than adding to it.
        /// </summary>
        Dictionary<int, int> mShopBuyListDatas = new Dictionary<int, int>();
        /// <summary>
        /// Pending sale counts, keyed by the InventoryItemData object that each sell card was built
        /// from.
        /// </summary>
        Dictionary<InventoryItemData, int> mItemSellListDatas = new Dictionary<InventoryItemData, int>();
        /// <summary>
        /// Copied from Item4 of the open tab. It decides which list btn_Enter applies and whether
        /// UpdateTotal shows warnings.
        /// </summary>
        bool mIsSellItemState;
        #endregion
        #region 静态方法
        public new const string Name = "UIShopPanel";
        #endregion
        #region UI数据
        public UIShopPanelData Data => mData;
        private UIShopPanelData mData
        {
            get
            {
                // Lazily creates empty data, so Data never returns null, even after
                // ClearUIComponents has set mData to null.
                return mPrivateData ?? (mPrivateData = new UIShopPanelData());
            }
            set
            {
                // Writes both the base panel field and the typed backing field so they refer to
                // the same object.
                mUIData = value;
                mPrivateData = value;
            }
        }

        private UIShopPanelData mPrivateData;
        #endregion
        protected override void OnInit(IUIData uiData = null)
        {
            // Falls back to empty data when no data, or data of another type, is passed. ShopID
            // then keeps its default value.
            mData = uiData as UIShopPanelData ?? new UIShopPanelData();
            // 在商店，冻结玩家
            Player.Instance.LockPlayer(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            // 关闭所有气泡
            Pointer.Instance.HideAllPop();
            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;

            mResLoader = ResLoader.Allocate();
            mTopMenuBtnPrefab = mResLoader.LoadSync<GameObject>("btn_TopMenu");
            mMenuBtnMaskPrefab = mResLoader.LoadSync<GameObject>("img_MenuBtnMask");
            mShopCardPrefab = mResLoader.LoadSync<GameObject>("ShopCard");
            // The shop atlas supplies the idle tab sprites here. The mask sprite is looked up by
            // name later, in UpdateMenu.
            SpriteAtlas atlas = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ShangDian);

            mMenuInfos = new List<(string, Sprite, string, bool)>();
            // The order matters: index 0 is the buy tab and index 1 is the sell tab, which
            // UpdateMenu(0) at the end of OnInit relies on.
            mMenuInfos.Add(("购买", atlas.GetSprite("UI_ShangDian_GouMai_1"), "UI_ShangDian_GouMai_2", false));
            mMenuInfos.Add(("出售", atlas.GetSprite("UI_ShangDian_ChuShou_1"), "UI_ShangDian_ChuShou_2", true));

            // 固定数据定义
            var shopTable = Game.Interface.GetModel<ConfigModel>().GetTable().TbShop;
            // Menu title
            text_title.text = shopTable.DataMap[mData.ShopID].Type.ToString().Localized();
            // Create top menu
            mShopMenus = new List<Button>();
            // Three slots serve two tabs. UpdateMenu hides the slot at the open index and shows
            // the two tab sprites in the other two.
            for (int i = 0; i < 3; i++)
            {
                // Self runs the callback on the new instance immediately, so the slot list is
                // complete before UpdateMenu runs.
                mTopMenuBtnPrefab.InstantiateWithParent(Menu.transform).Self((s) =>
                {
                    mShopMenus.Add(s.GetComponent<Button>());
                });
            }
            // return
            btn_Back.onClick.AddListener(() =>
            {
                // ExitAction is invoked before closing. The exit input and btn_Enter invoke it the
                // same way.
                mData.ExitAction?.Invoke();
                CloseSelf();
            });
            // btn_Purchase
            btn_Buy.onClick.AddListener(() =>
            {
                // The total is read back from the text that UpdateTotal wrote, so with nothing
                // selected (a total of 0) the checkout does not open.
                if (float.Parse(text_TotalPrice.text) <= 0) return;
                var inventorySys = Game.Interface.GetSystem<InventorySystem>();
                Checkout.gameObject.SetActive(true);
                int coin = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin });
                text_TotalPrice_Before.text = coin.ToString();
                // UpdateTotal turns btn_Buy off while coins are below the total, so clicking
                // through to this line means the coins covered the total when it was last
                // computed.
                text_TotalPrice_After.text = (coin - float.Parse(text_TotalPrice.text)).ToString();
                float bagWeight = inventorySys.GetContainerWeight(ConfigModel.ContainerDataID_Bag);
                float shortcutWeight = inventorySys.GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
                float pointerWeight = inventorySys.GetContainerWeight(ConfigModel.ContainerDataID_Pointer);
                int maxWeight = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });
                // The weight before buying is the sum of the bag, shortcut bar and pointer
                // containers. For example, 30 + 5 + 2 gives 37, and a pending 10 makes the after
                // value 47.
                text_TotalWeight_Before.text = (bagWeight + shortcutWeight + pointerWeight).ToString();
                text_TotalWeight_After.text = (bagWeight + shortcutWeight + pointerWeight + float.Parse(text_TotalWeight.text)).ToString();
                // Warns when the new weight reaches maxWeight times the over-weight fraction. For
                // example, with a max of 100 and a fraction of 0.8, the warning shows from 80
                // upward.
                img_WarningWeight_CheckOut.enabled = maxWeight * ConfigModel.PlayerAttr_OverWeightThreshold <= float.Parse(text_TotalWeight_After.text);
            });
            // btn_Sell
            btn_Sell.onClick.AddListener(() =>
            {
                if (float.Parse(text_TotalPrice.text) <= 0) return;
                Game.Interface.GetModel<PlayerModel>();
                var inventorySys = Game.Interface.GetSystem<InventorySystem>();
                Checkout.gameObject.SetActive(true);
                int coin = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin });
                text_TotalPrice_Before.text = coin.ToString();
                // Selling adds the total to the coins, so for a positive total the after value is
                // higher than the before value.
                text_TotalPrice_After.text = (coin + float.Parse(text_TotalPrice.text)).ToString();
                int maxWeight = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });
                // Here the before weight is PlayerCurWeight, not the sum of the three containers
                // used on the buy path.
                text_TotalWeight_Before.text = (inventorySys.PlayerCurWeight).ToString();
                text_TotalWeight_After.text = (inventorySys.PlayerCurWeight - float.Parse(text_TotalWeight.text)).ToString();
                // This path toggles the warning's GameObject, while the buy path toggles the Image
                // component itself.
                img_WarningWeight_CheckOut.gameObject.SetActive(maxWeight * ConfigModel.PlayerAttr_OverWeightThreshold <= float.Parse(text_TotalWeight_After.text));
            });
            // btn_Reset
            btn_Reset.onClick.AddListener(() =>
            {
                // Reopening the current tab clears both pending lists, rebuilds the cards and sets
                // the totals back to zero.
                UpdateMenu(mCurMenuIndex);
                
            });
            // btn_Cancel
            btn_Cancel.onClick.AddListener(() =>
            {
                Checkout.gameObject.SetActive(false);
            });
            // btn_Enter
            btn_Enter.onClick.AddListener(() =>
            {
                // ExitAction is invoked before the inventory changes below are applied.
                mData.ExitAction?.Invoke();
                if (mIsSellItemState == false)
                {
                    var shopSystem = Game.Interface.GetSystem<ShopSystem>();
                    // Each pending entry is applied exactly as stored, including entries whose
                    // count a card has set back to 0.
                    foreach (var kvp in mShopBuyListDatas)
                    {
                        Game.Interface.GetSystem<InventorySystem>().BuyItem(kvp.Key, kvp.Value);
                        shopSystem.ReduceItemCount(mData.ShopID, kvp.Key, kvp.Value);
                    }
                }
                else
                {
                    foreach (var kvp in mItemSellListDatas)
                    {
                        // Each sale is addressed by the entry's container and counterfoil, not by
                        // item ID.
                        Game.Interface.GetSystem<InventorySystem>().SellItem(kvp.Key.ContainerID, kvp.Key.Counterfoil, kvp.Value);
                    }
                }
                CloseSelf();
            });
            // The checkout dialog starts hidden; only btn_Buy and btn_Sell show it.
            Checkout.gameObject.SetActive(false);
            // Both subscriptions end when this panel's GameObject is destroyed, so OnClose does
            // not unregister them.
            TypeEventSystem.Global.Register<UIShopPanelEvent_ShopBuyListCountChange>(ShopBuyListCountChangeHandle).UnRegisterWhenGameObjectDestroyed(this);
            TypeEventSystem.Global.Register<UIShopPanelEvent_ShopSellListCountChange>(ShopSellListCountChangeHandle).UnRegisterWhenGameObjectDestroyed(this);
            // Opens the buy tab, which also fills the card list and sets the totals to zero.
            UpdateMenu(0);
        }

        protected override void OnOpen(IUIData uiData = null)
        {
            
        }

        protected override void OnShow()
        {
            
        }

        protected override void OnHide()
        {
            
        }

        protected override void OnClose()
        {
            // The null check means a second OnClose skips the resource release.
            if (mResLoader != null)
            {
                mTopMenuBtnPrefab = null;
                mMenuBtnMaskPrefab = null;
                mShopCardPrefab = null;
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
            // Releases the lock that OnInit took on the player.
            Player.Instance.LockPlayer(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            // 关闭所有气泡
            Pointer.Instance.HideAllPop();
            mShopBuyListDatas = null;
            if (mControls != null)
            {
                mControls.Disable();
                mControls.Dispose();
                mControls = null;
            }
        }

        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            // Detaching this handler first stops it from running again on later presses of the
            // same action.
            mControls.UI.Exit.performed -= OnExitPerformed;
            mControls.GamePlay.Shortcut_Quest.performed -= OnExitPerformed;
            mData.ExitAction?.Invoke();
            CloseSelf();
        }
        void UpdateMenu(int index)
        {
            // Switching tabs discards any pending buy or sell counts.
            mShopBuyListDatas.Clear();
            mItemSellListDatas.Clear();
            mCurMenuIndex = index;
            for(int i = 0; i < mShopMenus.Count; i++)
            {
                // Clearing the listeners first keeps them from piling up across tab switches.
                mShopMenus[i].onClick.RemoveAllListeners();
                if (i == mCurMenuIndex)
                {
                    mShopMenus[i].image.enabled = false;
                    mShopMenus[i + 1].image.enabled = false;
                }
                else
                {
                    // Maps each visible slot to a tab. With index 0, slot 0 is hidden, slot 1
                    // shows buy and slot 2 shows sell. With index 1, slot 0 shows buy, slot 1 is
                    // hidden and slot 2 shows sell.
                    int newIndex = i < mCurMenuIndex ? i : i - 1;
                    mShopMenus[i].image.enabled = true;
                    mShopMenus[i].image.sprite = mMenuInfos[newIndex].Item2;
                    // newIndex is a local declared in each loop pass, so each lambda keeps its own
                    // tab index.
                    mShopMenus[i].onClick.AddListener(() =>
                    {
                        UpdateMenu(newIndex);
                    });
                }
            }
            // Mask creation waits one frame and is bound to this panel through Start(this). The
            // steps after this call run immediately.
            ActionKit.DelayFrame(1, () =>
            {
                if (mCurMask != null)
                    mCurMask.gameObject.DestroySelfGracefully();
                // The mask is created under the selected slot's pin_Mask child to take its place,
                // then moved under Menu's parent. SetParent keeps the world position by default.
                mMenuBtnMaskPrefab.InstantiateWithParent(mShopMenus[mCurMenuIndex].transform.Find("pin_Mask")).Self((s) =>
                {
                    mCurMask = s.GetComponent<img_MenuBtnMask>();
                    mCurMask.Init(mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ShangDian).GetSprite(mMenuInfos[mCurMenuIndex].Item3), mMenuInfos[mCurMenuIndex].Item1);
                    mCurMask.transform.SetParent(Menu.transform.parent);
                    // As the last sibling, the mask draws over the tab slots.
                    mCurMask.transform.AsLastSibling();
                });
            }).Start(this);
            // The mode must be set before the card list and the totals are rebuilt, because both
            // branch on it.
            mIsSellItemState = mMenuInfos[mCurMenuIndex].Item4;
            btn_Buy.gameObject.SetActive(!mIsSellItemState);
            btn_Sell.gameObject.SetActive(mIsSellItemState);
            UpdateShopCardList();
            // Starting the totals at zero also re-checks the buy button against the current coins.
            UpdateTotal(0,0);
        }
        void UpdateShopCardList()
        {
            // 获取物品表
            var tableItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            var inventorySys = Game.Interface.GetSystem<InventorySystem>();
            // Old cards are destroyed on each rebuild, so no cards from the other tab remain.
            sv_ShopCardList.content.DestroyChildren();
            if (mIsSellItemState == false)
            {
                text_TagTitle.text = "商品一览".Localized();
                text__CheckoutTitle.text = "确认购买".Localized();
                // 利用商店数据表填充
                var shopSystem = Game.Interface.GetSystem<ShopSystem>();
                var refreshItems = shopSystem.GetShopRefreshData(mData.ShopID);
                foreach (var refreshItem in refreshItems)
                {
                    var shopInfo = refreshItem.SourceConfig;
                    // Sold-out offers get no card. If the first offer is sold out, the IndexOf
                    // check below never matches, and no card is preselected.
                    if (refreshItem.RemainingCount == 0) continue;
                    mShopCardPrefab.InstantiateWithParent(sv_ShopCardList.content).Self((s) =>
                    {
                        var card = s.GetComponent<ShopCard>();
                        card.Init(tableItem.DataMap[shopInfo.ItemId].Icon, tableItem.DataMap[shopInfo.ItemId].Name.Localized(), tableItem.DataMap[shopInfo.ItemId].PriceBuy, refreshItem.RemainingCount);
                        // Each card reports its chosen count, and the handler stores that count as
                        // the new value for this item ID.
                        card.CountBtnClick = (int count) =>
                        {
                            TypeEventSystem.Global.Send<UIShopPanelEvent_ShopBuyListCountChange>(new UIShopPanelEvent_ShopBuyListCountChange()
                            {
                                ItemID = shopInfo.ItemId,
                                Count = count
                            });
                        };
                        card.BtnClick = () =>
                        {
                            string name = tableItem.DataMap[shopInfo.ItemId].Name.Localized();
                            // Names longer than 18 characters are cut; for example, a 20-character
                            // name shows only its first 18.
                            text__DescInfoTitle.text = name.Length > 18 ? name.Substring(0, 18) : name;
                            img__DescInfoIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(tableItem.DataMap[shopInfo.ItemId].Icon);
                            text__DescInfoWeight.text = tableItem.DataMap[shopInfo.ItemId].Weight.ToString();
                            text__DescInfoPrice.text = tableItem.DataMap[shopInfo.ItemId].PriceBuy.ToString();
                            text_Desc.text = tableItem.DataMap[shopInfo.ItemId].Desc.Localized();
                        };
                        // 默认选择第一个
                        if (refreshItems.IndexOf(refreshItem) == 0)
                        {
                            // Fills the description panel for the first offer without a click.
                            card.BtnClick();
                        }
                    });
                }
            }
            else
            {
                text_TagTitle.text = "背包道具".Localized();
                text__CheckoutTitle.text = "确认出售".Localized();
                // 遍历背包中的物品列表
                inventorySys.GetContainerInventory(ConfigModel.ContainerDataID_Bag, out var itemDatas);
                inventorySys.GetContainerInventory(ConfigModel.ContainerDataID_ShortcutBar, out var shortcutBarDatas);
                List<InventoryItemData> listItemDatas = new List<InventoryItemData>();
                listItemDatas.AddRange(itemDatas);
                listItemDatas.AddRange(shortcutBarDatas);

                foreach (var itemData in listItemDatas)
                {
                    mShopCardPrefab.InstantiateWithParent(sv_ShopCardList.content).Self((s) =>
                    {
                        var card = s.GetComponent<ShopCard>();
                        // Sell cards use Price from the item info, and they pass the stack's Count
                        // where buy cards pass RemainingCount.
                        card.Init(itemData.GetInfoData().Icon, itemData.GetInfoData().Name.Localized(), itemData.GetInfoData().Price, itemData.Count);
                        card.CountBtnClick = (int count) =>
                        {
                            // The event carries the item data object, which the sell handler uses
                            // as its dictionary key.
                            TypeEventSystem.Global.Send<UIShopPanelEvent_ShopSellListCountChange>(new UIShopPanelEvent_ShopSellListCountChange()
                            {
                                ItemData = itemData,
                                Count = count
                            });
                        };
                        card.BtnClick = () =>
                        {
                            text__DescInfoTitle.text = itemData.GetInfoData().Name.Localized();
                            img__DescInfoIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.GetInfoData().Icon);
                            text__DescInfoWeight.text = itemData.GetInfoData().Weight.ToString();
                            text__DescInfoPrice.text = itemData.GetInfoData().Price.ToString();
                            text_Desc.text = itemData.GetInfoData().Desc.Localized();
                        };
                        // 默认选择第一个
                        if (listItemDatas.IndexOf(itemData) == 0)
                        {
                            card.BtnClick();
                        }
                    });
                }
            } 
        }
        /// <summary>
        /// 关于数值的计算(2025/5/10)
        /// price_total = price * buy_count
        /// weight_total = weight * buy_count
        /// </summary>
        void ShopBuyListCountChangeHandle(UIShopPanelEvent_ShopBuyListCountChange eventData)
        {
            // 获取物品表
            var tableItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            // IDs missing from the item table are ignored, so the total loop below never looks up
            // an unknown key.
            if (tableItem.DataMap.ContainsKey(eventData.ItemID) == false) return;
            if (mShopBuyListDatas.ContainsKey(eventData.ItemID))
            {
                // The new count replaces the old one. An event with a count of 0 keeps the key
                // with a zero count.
                mShopBuyListDatas[eventData.ItemID] = eventData.Count;
            }
            else
            {
                mShopBuyListDatas.Add(eventData.ItemID, eventData.Count);
            }
            // 刷新数值
            float totalWeight = 0,totalPrice = 0;
            // Totals are rebuilt from every stored entry. For example, item A (weight 2, price 10)
            // × 3 plus item B (weight 1, price 5) × 2 gives weight 8 and price 40.
            foreach (var kvp in mShopBuyListDatas)
            {
                totalWeight += tableItem.DataMap[kvp.Key].Weight * kvp.Value;
                totalPrice += tableItem.DataMap[kvp.Key].PriceBuy * kvp.Value;
            }
            UpdateTotal(totalWeight, totalPrice);
        }
        /// <summary>
        /// 关于数值的计算(2025/5/10)
        /// price_total = price * buy_count
        /// weight_total = weight * buy_count
        /// </summary>
        void ShopSellListCountChangeHandle(UIShopPanelEvent_ShopSellListCountChange eventData)
        {
            // 获取物品表
            Game.Interface.GetSystem<InventorySystem>();
            _ = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            if (mItemSellListDatas.ContainsKey(eventData.ItemData))
            {
                // The new count replaces the old one for this entry, as in the buy handler.
                mItemSellListDatas[eventData.ItemData] = eventData.Count;
            }
            else
            {
                mItemSellListDatas.Add(eventData.ItemData, eventData.Count);
            }
            // 刷新数值
            float totalWeight = 0, totalPrice = 0;
            // Sale totals use Price, not PriceBuy. For example, 4 of an item with weight 0.5 and
            // price 3 gives weight 2 and price 12.
            foreach (var kvp in mItemSellListDatas)
            {
                totalWeight += kvp.Key.GetInfoData().Weight * kvp.Value;
                totalPrice += kvp.Key.GetInfoData().Price * kvp.Value;
            }
            UpdateTotal(totalWeight, totalPrice);
        }
        private void UpdateTotal(float totalWeight, float totalPrice)
        {
            var inventorySys = Game.Interface.GetSystem<InventorySystem>();
            // Totals are stored as text, which btn_Buy and btn_Sell parse back when opening the
            // checkout.
            text_TotalWeight.text = totalWeight.ToString();
            int maxWeight = Game.Interface.SendQuery( new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });
            // In sell mode the weight warning is off. In buy mode it shows once the current weight
            // plus the pending weight reaches maxWeight times the threshold.
            img_WarningWeight.enabled = mIsSellItemState == false && maxWeight * ConfigModel.PlayerAttr_OverWeightThreshold <= inventorySys.PlayerCurWeight + totalWeight;
            text_TotalPrice.text = totalPrice.ToString();
            int coin = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin });
            img_WarningPrice.enabled = mIsSellItemState == false && coin < totalPrice;
            if (mIsSellItemState == false)
            {
                // Disabling the Button component blocks clicks. In sell mode btn_Buy is left as it
                // is, because UpdateMenu hides it.
                btn_Buy.enabled = coin >= totalPrice;
                Debug.Log($"coin: {coin}, totalPrice: {totalPrice}");
                // The sprite follows the same test as the enabled state. For example, 50 coins
                // against a total of 60 gives the non-clickable sprite.
                btn_Buy.image.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(coin >= totalPrice ? "UI_Common_Button_Normal_2" : "UI_Common_Button_NonClickable_2");
            }
        }

        protected override void ClearUIComponents()
        {
            TagList = null;
            Menu = null;
            text_title = null;
            btn_Back = null;
            text_TagTitle = null;
            text_ProgressCount = null;
            sv_ShopCardList = null;
            text__DescInfoTitle = null;
            img__DescInfoIcon = null;
            text__DescInfoWeight = null;
            text__DescInfoPrice = null;
            text_Desc = null;
            img_WarningWeight = null;
            text_TotalWeight = null;
            Price = null;
            img_WarningPrice = null;
            text_TotalPrice = null;
            btn_Reset = null;
            btn_Buy = null;
            btn_Sell = null;
            Checkout = null;
            text__CheckoutTitle = null;
            text_TotalPrice_Before = null;
            text_TotalPrice_After = null;
            Weight = null;
            text_TotalWeight_Before = null;
            text_TotalWeight_After = null;
            img_WarningWeight_CheckOut = null;
            btn_Cancel = null;
            btn_Enter = null;
            // Setting mData to null clears the base data too, and the next read of Data creates
            // fresh empty data.
            mData = null;

        }
    }
}
