/*
 * Rolls a stock list for every shop in TbShop and tracks how many of each item remain.
 * RefreshAllShops rebuilds the whole table at init, after a save loads and on each new day, so
 * every roll resets the remaining counts. Callers read stock through GetShopRefreshData or
 * GetItemRemainingCount and lower it with ReduceItemCount.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QFramework;
using cfg.shop;
using cfg;
using Newtonsoft.Json;

namespace Torvibex
{
    /// <summary>
    /// One rolled entry. A RemainingCount of -1 means unlimited stock; otherwise it counts down
    /// from CountLimit.
    /// </summary>
    public class ShopRefreshItem
    {
        public int ItemId;
        public int RemainingCount;
        public ShopInfo SourceConfig;
    }

    public class ShopSystem : AbstractSystem
    {
        /// <summary>
        /// Keyed by shop Id; each shop in TbShop gets a list, possibly an empty one.
        /// </summary>
        private Dictionary<int, List<ShopRefreshItem>> mShopRefreshData;

        protected override void OnInit()
        {
            mShopRefreshData = new Dictionary<int, List<ShopRefreshItem>>();
            TypeEventSystem.Global.Register<SaveDataLoadedEvent>(OnSaveDataLoaded);
            TypeEventSystem.Global.Register<NewDayChangeEvent>(OnNewDayChange);
            RefreshAllShops();
        }

        private void OnSaveDataLoaded(SaveDataLoadedEvent e)
        {
            RefreshAllShops();
        }

        private void OnNewDayChange(NewDayChangeEvent e)
        {
            RefreshAllShops();
        }

        public void RefreshAllShops()
        {
            mShopRefreshData.Clear();
            var tbShop = Game.Interface.GetModel<ConfigModel>().GetTable().TbShop;
            var tbNpcGift = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpcGift;

            foreach (var shop in tbShop.DataList)
            {
                var refreshItems = new List<ShopRefreshItem>();

                // 根据刷新概率决定可出售的物品
                foreach (var item in shop.ShopList)
                {
                    // Random.value lies in [0, 1], so an item with RefreshProbability 0.3 is kept
                    // on about 30% of rolls, and one with 1 is always kept.
                    if (UnityEngine.Random.value > item.RefreshProbability)
                        continue;

                    // 检查NPC好感度要求
                    if (shop.Type == cfg.shop.ShopType.Temp_Stall)
                    {
                        // Temp stall items also need the owning NPC's feel level (the first tuple
                        // value) to reach RequireFeelLevel. A stall with no matching NPC skips
                        // this check.
                        var npcGift = tbNpcGift.DataList
                            .Find(n => n.PersonalShopId == shop.Id);
                        if (npcGift != null)
                        {
                            var npcFeelInfo = Game.Interface.SendQuery<
                                (int, int)>(new Query_NpcFeel
                                {
                                    NpcID = npcGift.Id
                                });
                            if (npcFeelInfo.Item1 < (int)item.RequireFeelLevel)
                                continue;
                        }
                    }

                    var remainingCount = item.CountLimit;

                    refreshItems.Add(new ShopRefreshItem
                    {
                        ItemId = item.ItemId,
                        RemainingCount = remainingCount,
                        SourceConfig = item
                    });
                }

                // 排序：无限商品在数量商品之前，再按物品ID
                refreshItems = refreshItems
                    .OrderByDescending(i => i.RemainingCount == -1 ? 1 : 0)
                    .ThenBy(i => i.ItemId)
                    .ToList();

                mShopRefreshData[shop.Id] = refreshItems;
            }
        }

        public List<ShopRefreshItem> GetShopRefreshData(int shopId)
        {
            // An unknown shop gets a fresh empty list that isn't stored.
            return mShopRefreshData.TryGetValue(shopId, out var data)
                ? data
                : new List<ShopRefreshItem>();
        }

        public int GetItemRemainingCount(int shopId, int itemId)
        {
            var shopData = GetShopRefreshData(shopId);
            var itemData = shopData.Find(i => i.ItemId == itemId);
            // Gives 0 for items not on sale and -1 for unlimited ones.
            return itemData?.RemainingCount ?? 0;
        }

        public void ReduceItemCount(int shopId, int itemId, int count)
        {
            var shopData = GetShopRefreshData(shopId);
            var itemData = shopData.Find(i => i.ItemId == itemId);
            // Unlimited items never decrease. Others clamp at 0, so 3 minus 5 leaves 0.
            if (itemData != null && itemData.RemainingCount != -1)
            {
                itemData.RemainingCount -= count;
                if (itemData.RemainingCount < 0)
                    itemData.RemainingCount = 0;
            }
        }
    }

}
