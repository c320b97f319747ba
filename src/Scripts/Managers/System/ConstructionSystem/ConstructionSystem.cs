/*
 * Keeps the list of placed construction records. Records are created with a fresh GUID, then
 * found, moved and removed by that ID, and each add, remove or move sends a global event after the
 * list has changed. The search helpers only pick records in State 2; the warehouse and forage
 * searches also sort them by squared distance to a point. Unlocks are stored as game-state flags
 * keyed by construction ID, not in the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;

namespace Torvibex
{
    public partial class ConstructionSystem
    {
        /// <summary>
        /// Shared, mutable store; the lookup methods hand out these same objects, so edits made by
        /// callers change the stored data.
        /// </summary>
        public List<ConstructionData> mConstructionDatas = new List<ConstructionData>();
    }
    public partial class ConstructionSystem : AbstractSystem
    {
        protected override void OnInit()
        {
            
        }

        public void Init()
        {
            mConstructionDatas.Clear();
        }

        private string GetConstructionID()
        {
            return this.GetUtility<GuidUtility>().GetGuid(ConfigModel.GuidTitle_Construction);
        }

        public void GetConstructionData(string constructionID, out ConstructionData constructionDatas)
        {
            // Left null when no record has the ID, so callers must null-check the out value.
            constructionDatas = null;

            var index = mConstructionDatas.FindIndex(d => d.ID == constructionID);
            if (index == -1) return;
            
            constructionDatas = mConstructionDatas[index];
        }


        public void GetAllConstructionData(out List<ConstructionData> constructionDatas)
        {
            // Hands out the live list itself, not a copy; adding or removing through it skips the
            // events that the Add and Remove methods send.
            constructionDatas = mConstructionDatas;
        }

        public int GetConstructionCount(int config)
        {
            return mConstructionDatas.FindAll(d => d.ConfigID == config).Count;
        }

        public void AddConstructionData(int configID, int positionX, int positionY, out ConstructionData constructionData)
        {
            constructionData = new ConstructionData();

            constructionData.ID = GetConstructionID();

            constructionData.ConfigID = configID;

            // New records start in State 1, and the search methods below only pick State 2, so a
            // fresh construction is not offered until its state is changed elsewhere.
            constructionData.State = 1;

            constructionData.PositionX = positionX;
            constructionData.PositionY = positionY;


            constructionData.BuildingProgress = 0;

     

            mConstructionDatas.Add(constructionData);


            // Sent after the record is in the list, so listeners can already find it; the event
            // carries only the config ID, not the new record's ID.
            TypeEventSystem.Global.Send(new ConstructionBuildEvent()
            {
                ConstructionConfigID = configID
            });
        }

        public void RemoveConstructionData(string constructionID)
        {
            var index = mConstructionDatas.FindIndex(data => data.ID == constructionID);
            if (index == -1) return;
            // The config ID is read before RemoveAt because the record is gone afterwards and the
            // removal event needs it.
            int configID = mConstructionDatas[index].ConfigID;
            

       

            mConstructionDatas.RemoveAt(index);


            TypeEventSystem.Global.Send(new ConstructionRemovedEvent() {ConstructionConfigID = configID});
        }

        public void UpdateConstructionPosition(string constructionID,  int positionX,
            int positionY)
        {
            var index = mConstructionDatas.FindIndex(data => data.ID == constructionID);
            if (index == -1) return;

            var data = mConstructionDatas[index];

            // ConstructionData is a reference type (it is assigned null above), so changing this
            // local changes the stored record.
            data.PositionX = positionX;
            data.PositionY = positionY;

       

            TypeEventSystem.Global.Send(new ConstructionUpdateEvent()
            {
                ConstructionID =  constructionID
            });
        }

        public ConstructionData GetPetRevertConstruction()
        {
            // A candidate must have one of the three listed config IDs, be in State 2 and be
            // unoccupied. One is chosen uniformly because the int overload of Random.Range
            // excludes its upper bound.
            var dataList = mConstructionDatas.FindAll(data =>
                (data.ConfigID == 10006 || data.ConfigID == 10025 || data.ConfigID == 10026) && data.State == 2 &&
                !data.HasOccupied);

            if (dataList.Count > 0)
            {
                return dataList[UnityEngine.Random.Range(0, dataList.Count)];
            }

            return null;
        }

        //  获取储存器
        public ConstructionData GetWarehouseConstruction(Vector2 originPosition, List<(int, int)> items)
        {
            var warehouseList = mConstructionDatas.Where(data => data.ConfigID == 10004 && data.State == 2).ToList();

            if (!warehouseList.Any()) return null;

            
            // Warehouses are tried nearest first; squared distance keeps the same order as true
            // distance without a square root.
            var resultList = warehouseList.OrderBy(c => (new Vector2(c.PositionX, c.PositionY) - originPosition).sqrMagnitude)
                .ToList();
            

            foreach (var construction in resultList)
            {
                var freeSpace = Architecture<Game>.Interface.SendQuery(new Query_ContainerRemainingCount()
                    { ContainerID = construction.ID });

                
                // Slots needed for the whole list: stackable items take ceil(count / max stack),
                // so 25 of an item stacking to 10 need 3, and 4 non-stackable items need 4. The
                // first warehouse whose free count covers the total is returned.
                var needSpace = 0;

                for (int i = 0; i < items.Count; i++)
                {
                    cfg.item.Item mItemConfig = this.GetModel<ConfigModel>().GetTable().TbItem.DataMap[
                        items[i].Item1];

                    if (mItemConfig.StackAllowed)
                    {
                        needSpace += Mathf.CeilToInt(items[i].Item2 / (float)mItemConfig.MaxStackCount);
                    }
                    else
                    {
                        needSpace += items[i].Item2;
                    }

                }

                if (freeSpace >= needSpace)
                {
                    return construction;
                }
            }             

            return null;
        }


        //  获取一个投喂器或容器
        public List<ConstructionData> GetForageContainers(Vector2 originPosition)
        {
        
            // Feeders come first: if any feeder in State 2 exists, the sorted feeder list is
            // returned and containers are not considered.
            var resultList = mConstructionDatas.Where(data => data.State == 2 && data.GetInfoData().Tag.Contains(cfg.construction.ConstructionTag.tag_feeder)).OrderBy(c => (new Vector2(c.PositionX, c.PositionY) - originPosition).sqrMagnitude)
                .ToList();

            if (resultList.Any())
            {
                return resultList;
            }
        

     
            var containerList = mConstructionDatas.Where(data => data.State == 2 &&  data.GetInfoData().Tag.Contains(cfg.construction.ConstructionTag.tag_container))
                .OrderBy(c => (new Vector2(c.PositionX, c.PositionY) - originPosition).sqrMagnitude).ToList();;

            // Returns null rather than an empty list when neither kind exists.
            return containerList.Any() ? containerList : null;
        }
        
        
        
        public void UnLockConstruction(int constructionID)
        {
            var query = new Query_GetGameStateFlag<bool>()
            {
                Key = string.Format("{0}_{1}", ConfigModel.Flag_PlayerModel_ConstructionLock, constructionID)
            };

            bool isUnLock = Architecture<Game>.Interface.SendQuery(query);

            // Already unlocked: return before the flag command and the event, so the event fires
            // only once per construction ID.
            if (isUnLock) return;

            PlayerModel playerModel = this.GetModel<PlayerModel>();

            //  设置解锁
            Architecture<Game>.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
            {
                Flag = ConfigModel.Flag_PlayerModel_ConstructionLock,
                Key = string.Format("{0}_{1}", ConfigModel.Flag_PlayerModel_ConstructionLock, constructionID),
                DefaultValue = true
            });

            // Sent after the flag is set, so listeners that query the flag see the construction as
            // unlocked.
            TypeEventSystem.Global.Send(new UnLockConstructionEvent()
            {
                ConstructionID = constructionID
            });

        }
    }
}
