/*
 * Drops Count units of ItemID into a scene container, as stacks of at most maxStack at one
 * position. A non-null SceneContainerID replaces the default per-map container, and the chosen
 * container is created if it does not exist. On each pass Count goes down by the stack size,
 * whatever TransferInventory reports.
 */
using QFramework;

namespace Torvibex
{
    public class Command_AddInventoryIntoScene : AbstractCommand
    {
        public int ItemID;
        public int Count;
        public float PositionX;
        public float PositionY;
        public string[] KeyValues;
        public string SceneContainerID;
        protected override void OnExecute()
        {
            InventorySystem inventorySystem = this.GetSystem<InventorySystem>();
            int maxStack = this.SendQuery(new Query_InventoryMaxStack() { ItemID = ItemID });
            int mapID = this.SendQuery(new Query_CurrentSceneMapID());
            string containerID = SceneContainerID == null ? $"{ConfigModel.ContainerDataID_Scene}_{mapID.ToString()}" : SceneContainerID;
            inventorySystem.GetContainer(containerID, out var container);
            if (container == null)
            {
                inventorySystem.CreateContainer(containerID, ContainerType.Wild, 99999, out var _container);
            }
            while (Count > 0)
            {
                // Example with Count 150 and maxStack 64: stacks of 64, 64 and 22.
                int addStackCount = UnityEngine.Mathf.Min(Count, maxStack);
                inventorySystem.RegisterInventory(ItemID, addStackCount, KeyValues, out var item);
                // Coordinates are rounded to the nearest integer here, whereas the bag and
                // warehouse commands truncate them with an int cast.
                inventorySystem.TransferInventory(containerID, 0, UnityEngine.Mathf.RoundToInt(PositionX), UnityEngine.Mathf.RoundToInt(PositionY), item);
                Count -= addStackCount;
            }
        }
    }
}
