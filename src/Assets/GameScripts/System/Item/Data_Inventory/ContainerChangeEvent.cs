/*
 * Event payload naming a container, an inventory item and a count.
 */
namespace Torvibex
{
    public class ContainerChangeEvent
    {
        public string ContainerID;
        public InventoryItemData ItemData;
        public int Count;
    }
}
