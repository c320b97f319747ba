/*
 * Manages placed decorations, whose records live in PlayerModel.mDecorationDatas rather than in
 * this system. Adding creates a record with a fresh GUID and announces it, removing announces the
 * record and then deletes it, and lookup returns the stored record or null. TempStallDailyUpdate
 * runs the daily cycle of stall decorations: stalls already set up count down their remaining
 * days. Free stalls may be given a temporary-stall shop ID, drawn from shops that no set-up stall
 * holds and whose NPC feel query returns at least 2.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;

namespace Torvibex
{
    public class DecorationBuildEvent
    {
        public DecorationData  data;
    }
    
    public class DecorationDeleteEvent
    {
        public DecorationData  data;
    }
    
    public class TempStallDailyUpdateEvent
    {
        
    }

    public class SetUpStallSucceedEvent
    {
        public int ShopID;
    }
    
    /// <summary>
    /// A placed decoration; ConfigID keys both the decoration table and the item table.
    /// </summary>
    public class DecorationData
    {
        public string ID;
        //  配置ID
        public int ConfigID;

        public float PositionX;
        public float PositionY;


        public int VariantIndex;
    

        //  当临时摊位绑定NPC时有效
        public int ShopID;
        /// <summary>
        /// Counts down once per daily update while HasSetUpStall is true; reaching 0 frees the
        /// stall.
        /// </summary>
        public int RemainingDate;  
        public bool HasSetUpStall;
        
        public cfg.item.Decoration GetDecorationInfoData()
        {
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemDecoration.DataMap[ConfigID];
        }
        
        public cfg.item.Item GetItemInfoData()
        {
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[ConfigID];
        }
    }
    
    
    
    
    
    public class DecorationSystem : AbstractSystem
    {
        protected override void OnInit()
        {
            
        }

        public void Init()
        {
            // Clears the shared list held by PlayerModel, so anything else holding that list sees
            // it emptied.
            this.GetModel<PlayerModel>().mDecorationDatas.Clear();
        }


        private string GetDecorationID()
        {
            return this.GetUtility<GuidUtility>().GetGuid(ConfigModel.GuidTitle_Decoration);
        }

        public void GetDecorationData(string decorationID, out DecorationData decorationData)
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();
            decorationData = null;

            var index = playerModel.mDecorationDatas.FindIndex(d => d.ID == decorationID);
            if (index == -1) return;

            decorationData = playerModel.mDecorationDatas[index];
        }

        
        public void AddDecorationData(int configID, float positionX, float positionY, int variantIndex, out DecorationData decorationData)
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();

            decorationData = new DecorationData();

            decorationData.ID = GetDecorationID();

            decorationData.ConfigID = configID;

            decorationData.PositionX = positionX;
            decorationData.PositionY = positionY;

            decorationData.VariantIndex = variantIndex;
     

            playerModel.mDecorationDatas.Add(decorationData);
            
            // Sent after the record is stored, carrying the record itself.
            TypeEventSystem.Global.Send( new DecorationBuildEvent(){data = decorationData});
            
        }

        public void RemoveDecorationData(string decorationID)
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();
            
            var index = playerModel.mDecorationDatas.FindIndex(data => data.ID == decorationID);
            if (index == -1) return;
            
            // Sent before RemoveAt, so listeners can still find the record in the list while
            // handling the event.
            TypeEventSystem.Global.Send( new DecorationDeleteEvent(){data = playerModel.mDecorationDatas[index]});
            
            playerModel.mDecorationDatas.RemoveAt(index);
        }
        
        
        //  临时摊位刷新
        public void TempStallDailyUpdate()
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();
            
            var shopConfigList = this.GetModel<ConfigModel>().GetTable().TbShop;
            
            var npcConfigList = this.GetModel<ConfigModel>().GetTable().TBNpc;
            
            var npcGiftConfigList = this.GetModel<ConfigModel>().GetTable().TBNpcGift;


            var allTempStallList = playerModel.mDecorationDatas.FindAll(
                d => d.GetItemInfoData().ItemSubType == cfg.item.ItemSubType.STALL);
            
            // Only set-up stalls reserve their shop ID. A stall that has a ShopID but is not set
            // up does not keep its shop out of the candidates.
            List<int> beOccupyList = allTempStallList.FindAll(d => d.HasSetUpStall).Select(d => d.ShopID).ToList();
            

            // Except also drops duplicates, so each shop ID appears at most once among the
            // candidates.
            List<int> canBeUsedShopIDList = shopConfigList.DataList.FindAll(d => d.Type == cfg.shop.ShopType.Temp_Stall ).Select(d => d.Id).ToList().Except(beOccupyList).ToList();

            canBeUsedShopIDList = canBeUsedShopIDList.Where(
                shopID =>
                {
                    // A shop qualifies only if some NPC gift entry names it as a personal shop.
                    // The first such entry's NPC is queried, and the first value returned must be
                    // at least 2.
                    if (npcGiftConfigList.DataList.FindAll(d => d.PersonalShopId == shopID).Count == 0) return false;
                    
                    var curNpcID = npcGiftConfigList.DataList.FindAll(d => d.PersonalShopId == shopID)[0].Id;
                    var tempQuery = new Query_NpcFeel() { NpcID = curNpcID };
                    var tempTier = Architecture<Game>.Interface.SendQuery(tempQuery);
                    return tempTier.Item1 >= 2;
                }
                

            ).ToList();

            foreach (var stallData in allTempStallList)
            {
                //  已经放置的摊位数量减少
                if (stallData.HasSetUpStall)
                {
                    // Example: RemainingDate 1 becomes 0 here, and the stall is freed in the same
                    // update.
                    stallData.RemainingDate--;

                    if (stallData.RemainingDate <= 0)
                    {
                        stallData.HasSetUpStall = false;
                        stallData.ShopID = 0;
                        stallData.RemainingDate = 0;
                    }
                }
                //  尝试赋值名片
                else
                {
                    int chance = 0;
                    
                    if (canBeUsedShopIDList.Count > 0 && chance < 0.2f)
                    {
                        Debug.Log("临时摊位" + stallData.ID + "刷新NPC成功");
                        
                        // The chosen ID is removed from the candidates, so no two stalls get the
                        // same shop in one update. Once the candidates run out, the remaining free
                        // stalls get ShopID 0.
                        var index = UnityEngine.Random.Range(0, canBeUsedShopIDList.Count);

                        stallData.ShopID = canBeUsedShopIDList[index];
                        
                        canBeUsedShopIDList.RemoveAt(index);
                    }
                    else
                    {
                        stallData.ShopID = 0;
                    }
                }
            }
            
            // Sent once, after every stall has been processed.
            TypeEventSystem.Global.Send(new TempStallDailyUpdateEvent());
        }
    }
}
