namespace Torvibex
{
    /// <summary>
    /// 手持物品事件
    /// </summary>
    public class HandHoldItemEvent
    {
        public InventoryItemData Data;
    }
}
