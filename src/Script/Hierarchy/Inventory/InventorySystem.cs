/*
 * Tracks the player's containers and the items inside them, and keeps two pieces of PlayerModel
 * state in step: ContainerDataList describes each container, and InventoryItemDataDic maps a
 * container ID to its item list. RegisterInventory creates items in the simulate container.
 * TransferInventory moves them, either to a given slot or by first stacking them and then taking
 * the lowest free slot. ChangeItemCount adjusts stacks and unregisters any item whose count
 * reaches zero. Each move and count change sends a ContainerChangeEvent, and entering the bag or
 * shortcut bar unlocks the item once. Buying and selling change the coin flag through commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.item;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class InventorySystem : AbstractSystem
    {
        /// <summary>
        /// This is recomputed on every read from the bag, shortcut bar and pointer containers;
        /// nothing is cached.
        /// </summary>
        public float PlayerCurWeight { get => GetPlayerCurWeight(); }

        protected override void OnInit()
        {
           
        }

        /// <summary>
        /// Builds a new item's counterfoil from GuidUtility under the inventory title; items are
        /// later looked up and sold by this value.
        /// </summary>
        private string GetCounterfoil()
        {
           return this.GetUtility<GuidUtility>().GetGuid(ConfigModel.GuidTitle_Inventory);
        }

        /// <summary>
        /// Returns false and leaves containerData null when no container has this ID; if IDs
        /// repeat, the first match wins.
        /// </summary>
        public bool GetContainer(string containerID,out ContainerData containerData)
        {
            var playerModel = this.GetModel<PlayerModel>();
            containerData = null;
            int containerIndex = playerModel.ContainerDataList.FindIndex(d=>d.ContainerID == containerID);
            
            if (containerIndex == -1)
            {
                return false;
            }
             
            containerData = playerModel.ContainerDataList[containerIndex];
            return true;
        }
        
        /// <summary>
        /// The result is a new list, which is empty when no container has the type.
        /// </summary>
        public void GetContainer(ContainerType type, out List<ContainerData> containerDatas)
        {
            var playerModel = this.GetModel<PlayerModel>();
            containerDatas = playerModel.ContainerDataList.FindAll(d=>d.ContainerType == (int)type);
        }

        /// <summary>
        /// Adds config weight times count over the container's items. For example, stacks of 3 and
        /// 4 of an item weighing 0.5 give 0.5*3 + 0.5*4 = 3.5. A container with no item list weighs
        /// 0.
        /// </summary>
        public float GetContainerWeight(string containerID)
        {
            var playerModel = this.GetModel<PlayerModel>();
            float weight = 0f;
            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                return weight;
            }

            foreach (var item in playerModel.InventoryItemDataDic[containerID])
            {
                // Finds the item's config row by ItemID with a linear search of the item table,
                // once for each item.
                var config =this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == item.ItemID);
                weight += config.Weight * item.Count;
            }

            return weight;
        }

        private float GetPlayerCurWeight()
        {
            float bagWeight = GetContainerWeight(ConfigModel.ContainerDataID_Bag);
            float loopWeight = GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
            float pointWeight = GetContainerWeight(ConfigModel.ContainerDataID_Pointer);
            return bagWeight + loopWeight + pointWeight;
        }
        
        /// <summary>
        /// If the ID already exists, nothing changes and containerData stays null, so a null out
        /// value tells the caller no container was created. The item list is added only when
        /// absent, so a list already stored under this ID is kept.
        /// </summary>
        public void CreateContainer(string containerID,ContainerType containerType,int slotCount,out ContainerData containerData)
        {
            var playerModel = this.GetModel<PlayerModel>();
            containerData = null;
            int containerIndex = playerModel.ContainerDataList.FindIndex(d=>d.ContainerID == containerID);
            
            if (containerIndex != -1)
            {
                return;
            }

            containerData = new ContainerData
            {
                ContainerID = containerID,
                ContainerType = (int)containerType,
                SlotCount = slotCount
            };
            
            playerModel.ContainerDataList.Add(containerData);

            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                playerModel.InventoryItemDataDic.Add(containerID, new List<InventoryItemData>());
            }
        }

        /// <summary>
        /// A negative count shrinks the container, and unknown IDs are ignored; items already in
        /// slots past the new count are not moved.
        /// </summary>
        public void AddContainerSlotCount(string containerID,int count)
        {
            GetContainer(containerID ,out var containerData);
            if (containerData != null)
            {
                containerData.SlotCount += count; 
            }
        }

        /// <summary>
        /// Drops both the container record and its item list; the items in that list get no
        /// ContainerChangeEvent and no unregister event.
        /// </summary>
        public void DestroyContainer(string containerID)
        {
            var playerModel = this.GetModel<PlayerModel>();
            int containerIndex = playerModel.ContainerDataList.FindIndex(d=>d.ContainerID == containerID);

            if (containerIndex == -1)
            {
                return;
            }
            playerModel.ContainerDataList.RemoveAt(containerIndex);

            if (playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                playerModel.InventoryItemDataDic.Remove(containerID);
            }
        }

        /// <summary>
        /// Gives the first item in the given slot, or null when the container has no list or the
        /// slot is empty.
        /// </summary>
        public void GetInventory(string containerID,int slotNumber,out InventoryItemData data)
        {
            var playerModel = this.GetModel<PlayerModel>();
            data = null;
            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                return;
            }

            int index = playerModel.InventoryItemDataDic[containerID].FindIndex(d => d.SlotNumber == slotNumber);
            if (index == -1)
            {
                return;
            }

            data = playerModel.InventoryItemDataDic[containerID][index];
        }

        /// <summary>
        /// The same lookup, keyed by the item's counterfoil instead of its slot.
        /// </summary>
        public void GetInventory(string containerID,string counterfoil , out InventoryItemData data)
        {
            var playerModel = this.GetModel<PlayerModel>();
            data = null;
            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                return;
            }

            int index = playerModel.InventoryItemDataDic[containerID].FindIndex(d => d.Counterfoil == counterfoil);
            if (index == -1)
            {
                return;
            }

            data = playerModel.InventoryItemDataDic[containerID][index];
        }

        /// <summary>
        /// Hands back the model's own list, not a copy, so a caller that edits it changes the
        /// inventory. It is null when the container has no list.
        /// </summary>
        public void GetContainerInventory(string containerID, out List<InventoryItemData> datas)
        {
            var playerModel = this.GetModel<PlayerModel>();
            datas = null;
            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                return;
            }

            datas = playerModel.InventoryItemDataDic[containerID];
        }
        
        /// <summary>
        /// Flattens the items of every container of this type into one new list, and skips
        /// containers that have no item list.
        /// </summary>
        public void GetContainerByTypeInventory(ContainerType type, out List<InventoryItemData> datas)
        {
            var playerModel = this.GetModel<PlayerModel>();
            datas = new List<InventoryItemData>();
            
            var containerInfos = playerModel.ContainerDataList.FindAll(d => d.ContainerType == (int)type);
            foreach (var info in containerInfos)
            {
                if (!playerModel.InventoryItemDataDic.ContainsKey(info.ContainerID))
                {
                    continue;
                }

                foreach (var item in playerModel.InventoryItemDataDic[info.ContainerID])
                {
                    datas.Add(item);
                }
            }
        }


        /// <summary>
        /// Sums the counts across all item lists. A list whose key has no container record is
        /// skipped, and so is any container of type EDGE.
        /// </summary>
        public int GetInventoryCount(int itemID)
        {
            var playerModel = this.GetModel<PlayerModel>();
            int count = 0;
            foreach (var pair in playerModel.InventoryItemDataDic)
            {
                GetContainer(pair.Key , out var container);

                if (container == null || container.ContainerType == (int)ContainerType.EDGE)
                {
                    continue;
                }
                foreach (var item in pair.Value.FindAll(d=>d.ItemID == itemID))
                {
                    count += item.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns 0 for an unknown container or an EDGE one. Once the record is found, the item
        /// list is indexed directly by containerID.
        /// </summary>
        public int GetInventoryCount(int itemID, string containerID)
        {
            var playerModel = this.GetModel<PlayerModel>();
            int count = 0;
            
            GetContainer(containerID, out var container);
            if (container == null || container.ContainerType == (int)ContainerType.EDGE)
            {
                return 0;
            }
            foreach (var item in playerModel.InventoryItemDataDic[containerID].FindAll(d=>d.ItemID == itemID))
            {
                count += item.Count;
            }
            return count;
        }
        
        /// <summary>
        /// 解析ItemExchange的KeyValues为字符串数组
        /// </summary>
        public static string[] ParseItemExchangeKeyValues(ItemExchange itemExchange)
        {
            // Passes the exchange's raw KeyValues string straight through.
            return ParseKeyValuesString(itemExchange.KeyValues);
        }

        /// <summary>
        /// 解析KeyValues字符串为字符串数组
        /// </summary>
        public static string[] ParseKeyValuesString(string keyValues)
        {
            // Null, empty or "/" mean that there are no parameters, and the result is null rather
            // than an empty array; RegisterInventory skips null.
            if (string.IsNullOrEmpty(keyValues) || keyValues == "/")
            {
                return null;
            }
            
            // 按|分割成数组
            var keyValuesArray = keyValues.Split('|');
            
            // For example, "SkillID=12|Level=3" becomes ["SkillID,12", "Level,3"], which is the
            // comma form that RegisterInventory splits back into key and value.
            var result = new string[keyValuesArray.Length];
            for (int i = 0; i < keyValuesArray.Length; i++)
            {
                // 将=替换为逗号
                result[i] = keyValuesArray[i].Replace('=', ',');
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns the first item whose config subtype is FORAGE, or null for a null list, an empty
        /// list or a list with no forage.
        /// </summary>
        public InventoryItemData FindForageItem(List<InventoryItemData> containerDatas)
        {
            if (containerDatas == null || containerDatas.Count == 0)
            {
                return null;
            }
            return containerDatas.Find(d => d.GetInfoData().ItemSubType == ItemSubType.FORAGE);
        }
        
        public void RegisterInventory(int configID,int count, string[] keyValues, out InventoryItemData newItem)
        {
            // A new item starts in the simulate container at slot 0 and position 0,0, with a fresh
            // counterfoil. This method adds it to no item list.
            newItem = new InventoryItemData
            {
                Counterfoil = GetCounterfoil(),
                ItemID = configID,
                Count = count,
                ContainerID = ConfigModel.ContainerDataID_Simulate, 
                SlotNumber = 0,
                PositionX = 0,
                PositionY = 0
            };
            
            // Each entry must split on commas into exactly two parts; any other entry is skipped,
            // so a value that contains a comma is lost.
            if (keyValues != null && keyValues.Length > 0)
            {
                foreach (var keyValue in keyValues)
                {
                    string[] kvParts = keyValue.Split(',');
                    if (kvParts.Length == 2)
                    {
                        newItem.SetParam(kvParts[0], kvParts[1]);
                    }
                }
            }
            // This runs after the explicit parameters, so a SkillID given in keyValues is kept and
            // not replaced by a random one.
            CheckAndFillKeyParams(newItem);
            // Tools start at full durability, taken from their tool config.
            if (newItem.GetInfoData().ItemType == ItemType.TOOL)
            {
                newItem.MaxDurability = newItem.GetToolInfoData().Durability;
                newItem.CurDurability = newItem.MaxDurability;
            }
            
            TypeEventSystem.Global.Send(new RegisterInventoryEvent
            {
                Data = newItem
            });
        }

        public void UnRegisterInventory(InventoryItemData inventoryItemData)
        {
            // 注销物品时 先把这个物品从容器中移除 再解除注册
            TransferInventory(ConfigModel.ContainerDataID_Simulate, 0, 0, 0, inventoryItemData);
            
            // At this point the item has been moved into the simulate list, and the move has
            // already sent the ContainerChangeEvent that removes it from its old container.
            TypeEventSystem.Global.Send(new UnRegisterInventoryEvent
            {
                Data = inventoryItemData
            });
            
            // The item is removed only after the event, so listeners still find it in the simulate
            // list.
            this.GetModel<PlayerModel>().InventoryItemDataDic[ConfigModel.ContainerDataID_Simulate].Remove(inventoryItemData);
        }

        /// <summary>
        /// Places the item at an exact slot and position. There is no stacking and no check that
        /// the slot is free, and nothing changes when the target has no container record.
        /// </summary>
        public void TransferInventory(string targetContainerID, int slotNumber, int positionX, int positionY,
            InventoryItemData data)
        {
            var playerModel = this.GetModel<PlayerModel>();
            
            //判断目标容器是否存在
            int containerIndex = playerModel.ContainerDataList.FindIndex(d => d.ContainerID == targetContainerID);
            if (containerIndex == -1)
            {
                return;
            }

            // The target's list is created on demand so that the Add below always has a list to
            // use.
            if (!playerModel.InventoryItemDataDic.ContainsKey(targetContainerID))
            {
                playerModel.InventoryItemDataDic.Add(targetContainerID ,new List<InventoryItemData>());
            }
            
     
            //移除原容器中数据
            playerModel.InventoryItemDataDic[data.ContainerID].Remove(data);
            // This is sent with the old ContainerID and a negative count before the fields are
            // rewritten, so listeners learn which container lost the item.
            TypeEventSystem.Global.Send(new ContainerChangeEvent
            {
                ContainerID = data.ContainerID,
                ItemData = data,
                Count = -data.Count
            });
            
            //修改物品属性
            data.ContainerID = targetContainerID;
            data.SlotNumber = slotNumber;
            data.PositionX = positionX;
            data.PositionY = positionY;
            
            
            //存入新容器
            playerModel.InventoryItemDataDic[targetContainerID].Add(data);
            // The matching event, with a positive count, for the receiving container.
            TypeEventSystem.Global.Send(new ContainerChangeEvent
            {
                ContainerID = targetContainerID,
                ItemData = data,
                Count = data.Count
            });
          
            // Reaching the bag or the shortcut bar unlocks the item; UnLockItem returns at once
            // for an item that is already unlocked.
            if (targetContainerID == ConfigModel.ContainerDataID_Bag|| targetContainerID==ConfigModel.ContainerDataID_ShortcutBar)
            {
                UnLockItem(data.ItemID);
            }
        }
        
        /// <summary>
        /// Stacking is tried first, and if it absorbs the whole count, the incoming item has
        /// already been unregistered. Otherwise the item goes to the lowest empty slot. For
        /// example, with SlotCount 4 and slots 0, 1 and 3 used, 3 items are fewer than 4, so slot 2
        /// is chosen.
        /// </summary>
        public bool TransferInventory(string containerID,InventoryItemData itemData)
        {
            var playerModel = this.GetModel<PlayerModel>();
            if (MergeItemCount(containerID ,itemData))
            {
                return true;
            }
            int count = 0;
            var containerData = playerModel.ContainerDataList.Find(d=>d.ContainerID == containerID);
            // Fullness counts items, not free slot numbers. After a partial merge, itemData still
            // holds the leftover and can be refused here with false.
            if (playerModel.InventoryItemDataDic[containerID].Count >= containerData.SlotCount)
            {
                return false;
            }

            for (int i = 0; i < containerData.SlotCount; i++)
            {
                if (playerModel.InventoryItemDataDic[containerID].Find(d=>d.SlotNumber == i) == null)
                {
                    count = i;
                    break;
                }
            }
            
            TransferInventory(containerID,count,0,0,itemData);
            return true;
        }
        
        /// <summary>
        /// 堆叠物品
        /// </summary>
        /// <returns>true 合并成功  false 需要转移物品</returns>
        private bool MergeItemCount(string containerID,InventoryItemData itemData)
        {
            // Fills matching stacks that are below MaxStackCount, in list order. With a max of 20,
            // stacks of 18 and 15 and an incoming 10, the first takes 2 and the second takes 5,
            // and false is returned with 3 left. With an incoming 4, the first takes 2 and the
            // second takes 2, and true is returned.
            var playerModel = this.GetModel<PlayerModel>();
            
            var info = itemData.GetInfoData();
            if (!info.StackAllowed)
            {
                return false;
            }
            
            var itemDatas = playerModel.InventoryItemDataDic[containerID].FindAll(d=>d.ItemID == itemData.ItemID);
            if (itemDatas.Count <= 0)
            {
                return false;
            }
            
            int stackSize = info.MaxStackCount;
            foreach (var packageItem in itemDatas)
            {
                if (packageItem.Count < stackSize)
                {
                    int canAdd = Mathf.Min(stackSize - packageItem.Count, itemData.Count);
                    ChangeItemCount(packageItem, canAdd);
                    ChangeItemCount(itemData, -canAdd);

                    // A count of 0 means that ChangeItemCount has already unregistered the
                    // incoming item.
                    if (itemData == null || itemData.Count == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void SplitItemCount(InventoryItemData itemData,int count , out InventoryItemData splitItem)
        {
            // Only these fields are set on the split copy, which is not placed in any item list.
            splitItem = new InventoryItemData
            {
                Counterfoil = GetCounterfoil(),
                ItemID = itemData.ItemID,
                Count = count,
                ContainerID = ConfigModel.ContainerDataID_Simulate, 
            };

            // count is not checked against the source. Splitting off the whole stack brings the
            // source to 0, and that unregisters it.
            ChangeItemCount(itemData, -count);
        }

        public void ChangeItemCount(InventoryItemData itemData , int value)
        {
            // The signed change is applied first, then sent in the event.
            itemData.Count += value;
          
            TypeEventSystem.Global.Send(new ContainerChangeEvent
            {
                ContainerID = itemData.ContainerID,
                ItemData = itemData,
                Count = value
            });

            // A stack at zero or below is unregistered: it moves to simulate with a removal event,
            // and is then deleted.
            if (itemData.Count <= 0)
            {
                UnRegisterInventory(itemData);
            }
        }
        
        
        private void CheckAndFillKeyParams(InventoryItemData item)
        {
            // Only skill books without a SkillID get one.
            if (item.GetInfoData().ItemType == ItemType.SKILLBOOK && string.IsNullOrEmpty(item.GetParam<string>("SkillID")))
            {
                var skillList = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataList;
                if (skillList != null && skillList.Count > 0)
                {
                    // The int Range excludes its upper bound, so any index from 0 to Count-1 can
                    // be picked.
                    var randomSkill = skillList[UnityEngine.Random.Range(0, skillList.Count)];
                    item.SetParam("SkillID", randomSkill.Id);
                }
            }
        }

        public void UnLockItem(int ItemID)
        {
            // The flag key is one per item; for example, ItemID 1001 gives the lock flag name
            // followed by "_1001". Once the flag is set, the rest of this method is skipped, so
            // the counter and the events happen once per item.
            bool flag = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<bool>
            {
                Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{ItemID}"
            });

            if (flag is true)
            {
                return;
            }

            var itemTable = this.GetModel<ConfigModel>().GetTable().TbItem;
            
            Architecture<Game>.Interface.SendCommand<bool>(new Command_SetGameStateFlag<bool>
            {
                Flag =      ConfigModel.Flag_PlayerModel_ItemLock,
                Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{ItemID}",
                DefaultValue = true
            });

            // Sends the increment command for the unlocked-items counter, with 1 as the value.
            Architecture<Game>.Interface.SendCommand<int>(new Command_IncrementStateFlag<int>
            {
                Flag = ConfigModel.Flag_PlayerModel_ItemLock_Count,
                Key = ConfigModel.Flag_PlayerModel_ItemLock_Count,
                DefaultValue = 1
            });

            // The collection tip is shown only for food that is not fruit, and for fish.
            if ((itemTable.DataMap[ItemID].ItemType == ItemType.FOOD &&
                 itemTable.DataMap[ItemID].ItemSubType != ItemSubType.FRUIT) ||
                itemTable.DataMap[ItemID].ItemType == ItemType.FISH)
            {
                TypeEventSystem.Global.Send(new CommonTipsEvent
                {
                    TipsText = "图鉴解锁：".Localized() + itemTable.DataMap[ItemID].Name.Localized()
                });
            }
            
            // This is sent for every first-time unlock, whatever the item type.
            TypeEventSystem.Global.Send(new UnlockItemEvent
            {
                ItemID = ItemID
            });
            
        }
        
        public void BuyItem(int itemId, int quantity)
        {
            Item item = this.GetModel<ConfigModel>().GetTable().TbItem.DataMap[itemId];
            // The item is added through the bag command, and the coin flag is then changed by
            // -PriceBuy*quantity; for example, a price of 15 and a quantity of 3 give -45.
            Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoBag
            {
                ItemID = itemId,
                Count = quantity
            });
            
            Architecture<Game>.Interface.SendCommand<int>(new Command_IncrementStateFlag<int>
            {
                Flag =      ConfigModel.Flag_PlayerModel_Coin,
                Key =      ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = -item.PriceBuy*quantity
            });
            
            // Type 1 marks a purchase and 0 a sale.
            TypeEventSystem.Global.Send(new SellOrBuyItmeEvent()
            {
                Type=1
            });
        }
        
        /// <summary>
        /// A count of -1 sells the whole stack. The coin gain is Price times sellCount; for
        /// example, a price of 8 and 5 sold give 40.
        /// </summary>
        public void SellItem(string containerID,string counterfoil , int count = -1)
        {
            var playerModel = this.GetModel<PlayerModel>();
            if (!playerModel.InventoryItemDataDic.ContainsKey(containerID))
            {
                return;
            }

            int index = playerModel.InventoryItemDataDic[containerID].FindIndex(d => d.Counterfoil == counterfoil);
            if (index == -1)
            {
                return;
            }

            int sellCount = playerModel.InventoryItemDataDic[containerID][index].Count;
            if (count != -1)
            {
                sellCount = count;
            }
            
            Architecture<Game>.Interface.SendCommand<int>(new Command_IncrementStateFlag<int>
            {
                Flag =      ConfigModel.Flag_PlayerModel_Coin,
                Key =      ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = playerModel.InventoryItemDataDic[containerID][index].GetInfoData().Price * sellCount
            });
            
            // The stack shrinks after the coins are paid; selling all of it unregisters the item.
            ChangeItemCount(playerModel.InventoryItemDataDic[containerID][index] , -sellCount);
            
            TypeEventSystem.Global.Send(new SellOrBuyItmeEvent()
            {
                Type=0
            });

        }

        public void SellAllItemsInSellBox()
        {
            var playerModel = this.GetModel<PlayerModel>();
            // Pairs are collected first because SellItem can unregister items and so remove them
            // from the list that would be iterated, and changing a List during foreach throws.
            var list = new List<(string containerID , string counterfoil)>();
            var containerList = playerModel.ContainerDataList.FindAll(d => d.ContainerType == (int)ContainerType.BARREL);
            foreach (var container in containerList)
            {
                if (!playerModel.InventoryItemDataDic.ContainsKey(container.ContainerID))
                {
                    continue;
                }

                foreach (var itemData in playerModel.InventoryItemDataDic[container.ContainerID])
                {
                    list.Add((container.ContainerID , itemData.Counterfoil));
                }
            }
            
            foreach (var temple in list)
            {
                SellItem(temple.containerID, temple.counterfoil);
            }
        }
    }


    /// <summary>
    /// Sent by Work.PetJoin with the joining pet and the work's manage skill type.
    /// </summary>
    public class PetJoinWorkEvent
    {
        public string PetID;
        public cfg.pet.ManageSkillType Type;
    }
}
