/*
 * Adds Count units of ItemID to the player's carried inventory and drops whatever does not fit
 * into the current map's scene container. It first makes sure that scene container exists. Next it
 * tops up partial stacks in the shortcut bar and then the bag. Finally it registers new stacks of
 * at most maxStack, trying the shortcut bar, then the bag, then the ground at the player's
 * position.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Command_AddInventoryIntoBag : AbstractCommand
    {
        public int ItemID;
        public int Count;
        public string[] KeyValues;
        protected override void OnExecute()
        {
            InventorySystem inventorySystem = this.GetSystem<InventorySystem>();
            int maxStack = this.SendQuery(new Query_InventoryMaxStack() { ItemID = ItemID });
            int mapID = this.SendQuery(new Query_CurrentSceneMapID());
            // The scene container ID joins the scene prefix and the current map ID, giving one
            // container per map.
            string containerID = $"{ConfigModel.ContainerDataID_Scene}_{mapID.ToString()}";
            inventorySystem.GetContainer(containerID, out var container);
            if (container == null)
            {
                // The container is created on first use so that the overflow transfer at the end
                // has a target.
                inventorySystem.CreateContainer(containerID, ContainerType.Wild, 99999, out var _container);
            }//先创建容器
            System.Collections.Generic.List<string> containerIDs = new System.Collections.Generic.List<string>() { ConfigModel.ContainerDataID_ShortcutBar, ConfigModel.ContainerDataID_Bag };
            System.Collections.Generic.List<InventoryItemData> backpackItems = new System.Collections.Generic.List<InventoryItemData>();
            foreach (var item in containerIDs)
            {
                inventorySystem.GetContainerInventory(item, out var items);
                foreach (var i in items)
                {
                    // Only stacks of the same item that still have room qualify, and full stacks
                    // are skipped.
                    if (i.ItemID == ItemID && i.Count < maxStack)
                    {
                        backpackItems.Add(i);
                    }
                }
            }
            foreach (var item in backpackItems)
            {
                // Example with maxStack 99, a stack at 95 and Count 10: remainSpace is 4, that
                // stack becomes 99, and the remaining Count of 6 moves on to the next partial
                // stack.
                int remainSpace = maxStack - item.Count;
                if (Count >= remainSpace)
                {
                    inventorySystem.ChangeItemCount(item, remainSpace);
                    Count -= remainSpace;
                }
                else
                {
                    inventorySystem.ChangeItemCount(item, Count);
                    Count = 0;
                }
                // Returning here means everything fit into existing stacks, so no new item is
                // registered.
                if (Count == 0)
                {
                    return;
                }
            }
            // 如果还有剩余的需要处理，那么尝试添加新物品
            while (Count > 0)
            {
                // Example with Count 250 and maxStack 99: new stacks of 99, 99 and 52 are
                // registered.
                int addStackCount = maxStack;//设置添加数量为最大堆叠
                if (Count < addStackCount)//如果添加数量小于最大堆叠，则修改添加数量为添加数量
                {
                    addStackCount = Count;
                }
                inventorySystem.RegisterInventory(ItemID, addStackCount, KeyValues, out var item);
                if (inventorySystem.TransferInventory(containerIDs[0], item))
                {
                    Count -= addStackCount;
                }
                else if (inventorySystem.TransferInventory(containerIDs[1], item))
                {
                    Count -= addStackCount;
                }
                else if (item != null && item.Count != 0)
                {
                    // The player's position is cast to int, so fractional coordinates are
                    // truncated toward zero.
                    inventorySystem.TransferInventory(containerID, 0, (int)Player.Instance.gameObject.transform.position.x, (int)Player.Instance.gameObject.transform.position.y, item);
                    Count -= addStackCount;
                    Debug.Log(string.Format("道具{0}溢出了{1}", item.ItemID, addStackCount));
                }
            }
        }
    }
}
