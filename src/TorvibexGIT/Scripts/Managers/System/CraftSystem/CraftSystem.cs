/*
 * Tracks crafting jobs, one per construction ID, and turns finished work into item lists.
 * UpProgress adds work to a job and completes one item each time the target work load is reached,
 * until the finished count equals the pending count. The Take methods turn finished items into
 * merged (item ID, count) pairs, roll once for a weighted extra product and lower the counters.
 * CraftSystem keeps the jobs in a dictionary and records craft unlocks as game-state flags, with
 * events for completion and unlock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    public class UnLockCraftEvent
    {
        public int CraftID;
    }

    public class ProductionCompletedEvent
    {
        public int ItemID;
        public int Count;
    }

    /// <summary>
    /// PendingCount includes finished items that have not been taken yet; UpProgress stops once
    /// FinishCount reaches it.
    /// </summary>
    public class ProductionData
    {
        public int CraftID;
        public int FinishCount;
        public int PendingCount;
        public float CurrentWorkLoad;
        public float TargetWorkLoad;
        public bool MovingAllowed;

        public List<(int, int)> TakeAllFinishItem()
        {
            cfg.craft.Craft info = GetInfoData();
                
            List<(int, int)> result = new List<(int, int)>();
        
            // 基础产物
            for (int i = 0; i < FinishCount; i++)
            {
                // Base products merge into one entry per item ID. With FinishCount 3 and a target
                // of 2 per craft, the result holds a single (TargetId, 6).
                int index = result.FindIndex(d => d.Item1 == info.CraftTarget.TargetId);
            
                if (index !=
                    -1)
                {
                    result[index] = new ValueTuple<int, int>(result[index].Item1, result[index].Item2 + info.CraftTarget.Num);
                }
                else
                {
                    result.Add(new ValueTuple<int, int>(info.CraftTarget.TargetId, info.CraftTarget.Num));
                }
            }

            // 额外产物
            if (UnityEngine.Random.Range(0f, 1f) < info.ExtraProbability)
            {
                // 计算总权重
                int totalWeight = 0;
                // There is one roll per call, not one per finished item. With ExtraProbability
                // 0.3, a call yields an extra product about three times in ten, however many items
                // are taken.
                foreach (var extra in info.ExtraCraftTarget)
                {
                    totalWeight += extra.Weight;
                }
            
                // 生成随机数
                int randomValue = UnityEngine.Random.Range(0, totalWeight);
            
                // 根据权重选择物品
                int accumulatedWeight = 0;
                // Weighted pick: weights 1 and 3 give a total of 4 and a random value from 0 to 3.
                // A value of 0 selects the first entry and 1 to 3 select the second. If every
                // weight is 0, the value is 0, no entry passes the check and no extra is added.
                foreach (var extra in info.ExtraCraftTarget)
                {
                    accumulatedWeight += extra.Weight;
                    if (randomValue < accumulatedWeight)
                    {
           
                        for (int i = 0; i < extra.Num; i++)
                        {
                            int index = result.FindIndex(d => d.Item1 == extra.TargetId);
            
                            if (index !=
                                -1)
                            {
                                result[index] = new ValueTuple<int, int>(result[index].Item1, result[index].Item2 + extra.Num);
                            }
                            else
                            {
                                result.Add(new ValueTuple<int, int>(extra.TargetId, extra.Num));
                            }
                        }

                        // Only the first entry whose running weight exceeds the roll is added.
                        break;
                    }
                }
            }
            

            // Taken items leave the pending total. CurrentWorkLoad is not touched, so partial work
            // on the next item carries over.
            PendingCount -= FinishCount;
            
            FinishCount = 0;
            
            
            
            return result;
        }
        
        
        
        
        
        /// <summary>
        /// Works like TakeAllFinishItem but for a given count. Both counters drop by count without
        /// a check, so callers must pass at most FinishCount.
        /// </summary>
        public List<(int, int)> TakeFinishItem(int count)
        {
            cfg.craft.Craft info = GetInfoData();
                
            List<(int, int)> result = new List<(int, int)>();
        
            // 基础产物
            for (int i = 0; i < count; i++)
            {
                int index = result.FindIndex(d => d.Item1 == info.CraftTarget.TargetId);
            
                if (index !=
                    -1)
                {
                    result[index] = new ValueTuple<int, int>(result[index].Item1, result[index].Item2 + info.CraftTarget.Num);
                }
                else
                {
                    result.Add(new ValueTuple<int, int>(info.CraftTarget.TargetId, info.CraftTarget.Num));
                }
            }

            // 额外产物
            if (UnityEngine.Random.Range(0f, 1f) < info.ExtraProbability)
            {
                // 计算总权重
                int totalWeight = 0;
                foreach (var extra in info.ExtraCraftTarget)
                {
                    totalWeight += extra.Weight;
                }
            
                // 生成随机数
                int randomValue = UnityEngine.Random.Range(0, totalWeight);
            
                // 根据权重选择物品
                int accumulatedWeight = 0;
                foreach (var extra in info.ExtraCraftTarget)
                {
                    accumulatedWeight += extra.Weight;
                    if (randomValue < accumulatedWeight)
                    {
           
                        for (int i = 0; i < extra.Num; i++)
                        {
                            int index = result.FindIndex(d => d.Item1 == extra.TargetId);
            
                            if (index !=
                                -1)
                            {
                                result[index] = new ValueTuple<int, int>(result[index].Item1, result[index].Item2 + extra.Num);
                            }
                            else
                            {
                                result.Add(new ValueTuple<int, int>(extra.TargetId, extra.Num));
                            }
                        }

                        break;
                    }
                }
            }
            

            FinishCount -= count;
            PendingCount -= count;
            
            return result;
        }

        /// <summary>
        /// Example with TargetWorkLoad 10 and value 4: the load goes 4, then 8, then 12, which
        /// completes one item and resets to 0, so the extra 2 is not kept. At most one item
        /// completes per call.
        /// </summary>
        public void UpProgress( float value)
        {
            
            // Returns at once when every pending item is finished, for example 2 of 2, or when
            // both counts are 0.
            if (FinishCount == PendingCount)
            {
                return;
            }

            CurrentWorkLoad += value;  

            if (CurrentWorkLoad >= TargetWorkLoad)
            {
                FinishCount++;
                CurrentWorkLoad = 0;
                
                
                // One event per completed item, carrying the base target ID with Count 1.
                TypeEventSystem.Global.Send(new ProductionCompletedEvent(){ItemID = GetInfoData().CraftTarget.TargetId, Count = 1});
            }

            
        }

        /// <summary>
        /// Looks up the craft config by CraftID on every call rather than caching it.
        /// </summary>
        public cfg.craft.Craft GetInfoData()
        {
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataMap[CraftID];
        }
        
        
        
    }
    
    
    
}

namespace Torvibex
{
    public partial class CraftSystem
    {
        /// <summary>
        /// Jobs are keyed by construction ID, so each construction holds at most one job.
        /// </summary>
        public Dictionary<string, ProductionData> mProductionDatas = new Dictionary<string, ProductionData>();

        
    }
    
    public partial class CraftSystem : AbstractSystem
    {
        protected override void OnInit()
        {
        }

        public void Init()
        {
            mProductionDatas.Clear();
        }

        public bool GetProductionData(string constructionID, out ProductionData productionData)
        {
            // Returns false with a null job when the construction has none.
            return mProductionDatas.TryGetValue(constructionID, out productionData);
        }

        public void AddProductionData(string constructionID, int craftID, int count, bool movingAllowed, out ProductionData data)
        {
            data = new ProductionData();
            data.CraftID = craftID;
            data.FinishCount = 0;
            data.PendingCount = count;
            data.CurrentWorkLoad = 0;
            // The target work load is copied from the craft config when the job is created.
            data.TargetWorkLoad = this.GetModel<ConfigModel>().GetTable().TBCraft.DataList.Find(d => d.Id == craftID)
                .Workload;

            data.MovingAllowed = movingAllowed;

            // An existing job for the construction is replaced, which discards its finished items
            // and progress.
            if (!mProductionDatas.ContainsKey(constructionID))
            {
                mProductionDatas.Add(constructionID, data);
            }
            else
            {
                mProductionDatas[constructionID] = data;
            }
        }
        
        public void RemoveProductionData(string constructionID)
        {
            if ( mProductionDatas.ContainsKey(constructionID))
            {
                mProductionDatas.Remove(constructionID);
            }
        }
        
        
        public void UnLockCraft(int craftID)
        {
            PlayerModel player = this.GetModel<PlayerModel>();
            
            var query = new Query_GetGameStateFlag<bool>()
            {
                Key = string.Format("{0}_{1}", ConfigModel.Flag_PlayerModel_CraftLock, craftID)
            };

            bool isUnLock = Architecture<Game>.Interface.SendQuery(query);
            
            // Repeat unlocks stop here, so the unlock counter only grows on the first unlock of
            // each craft ID.
            if (isUnLock) return;

          

            //  设置解锁
            Architecture<Game>.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
            {
                Flag = ConfigModel.Flag_PlayerModel_CraftLock,
                Key = string.Format("{0}_{1}", ConfigModel.Flag_PlayerModel_CraftLock, craftID),
                DefaultValue = true
            });

            //  增加计数
            Architecture<Game>.Interface.SendCommand(new Command_IncrementStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_CraftLock_Count,
                Key = ConfigModel.Flag_PlayerModel_CraftLock_Count,
                DefaultValue = 1
            });
            
            
            // Sent after both flag commands, so listeners see the updated state.
            TypeEventSystem.Global.Send(new UnLockCraftEvent()
            {
                CraftID = craftID
            });
            
        }
    }
}
