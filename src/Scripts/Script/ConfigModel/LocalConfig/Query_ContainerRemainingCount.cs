/*
 * Returns a container's free slots: its SlotCount minus the number of entries in its inventory
 * list, with each entry using one slot.
 */
using QFramework;

namespace Torvibex
{
    public class Query_ContainerRemainingCount : AbstractQuery<int>
    {
        public string ContainerID;

        protected override int OnDo()
        {
            this.GetSystem<InventorySystem>().GetContainer(ContainerID, out ContainerData containerData);
            this.GetSystem<InventorySystem>().GetContainerInventory(ContainerID, out var inventoryItemDataList);
            return containerData.SlotCount - inventoryItemDataList.Count;
        }
    }
}
