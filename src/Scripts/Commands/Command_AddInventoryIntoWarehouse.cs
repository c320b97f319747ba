/*
 * Puts Count units of ItemID into the container ContainerID, in stacks of at most maxStack. When
 * the target rejects a stack, that stack is dropped into the current map's scene container at
 * (PositionX, PositionY). Only the scene container is created if missing; ContainerID is used as
 * given.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Command_AddInventoryIntoWarehouse : AbstractCommand
    {
        public int ItemID;
        public int Count;
        public string ContainerID;
        public float PositionX;
        public float PositionY;
        public string[] KeyValues;
        protected override void OnExecute()
        {
            InventorySystem inventorySystem = this.GetSystem<InventorySystem>();
            int maxStack = this.SendQuery(new Query_InventoryMaxStack() { ItemID = ItemID });
            int mapID = this.SendQuery(new Query_CurrentSceneMapID());
            string containerID = $"{ConfigModel.ContainerDataID_Scene}_{mapID.ToString()}";
            inventorySystem.GetContainer(containerID, out var container);
            if (container == null)
            {
                inventorySystem.CreateContainer(containerID, ContainerType.Wild, 99999, out var _container);
            }
            while (Count > 0)
            {
                int addStackCount = maxStack;
                if (Count < addStackCount)
                {
                    addStackCount = Count;
                }
                // Each pass registers a new item holding addStackCount units and hands it back
                // through item.
                inventorySystem.RegisterInventory(ItemID, addStackCount, KeyValues, out var item);
                if (inventorySystem.TransferInventory(ContainerID, item))
                {
                    Count -= addStackCount;
                }
                else if (item != null && item.Count != 0)
                {
                    // The int cast truncates toward zero, so 3.7 becomes 3 and -0.5 becomes 0.
                    inventorySystem.TransferInventory(containerID, 0, (int)PositionX, (int)PositionY, item);
                    Count -= addStackCount;
                    Debug.Log(string.Format("道具{0}溢出了{1}", item.ItemID, addStackCount));
                }
            }
        }
    }
}
