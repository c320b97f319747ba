namespace Torvibex
{
	/// <summary>
	/// 注销Inventory事件
	/// </summary>
	public class UnRegisterInventoryEvent
	{
		public InventoryItemData Data;
	}
}
