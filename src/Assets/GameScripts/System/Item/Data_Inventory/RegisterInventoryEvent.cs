namespace Torvibex
{
	/// <summary>
	/// 注入Inventory事件
	/// </summary>
	public class RegisterInventoryEvent
	{
		public InventoryItemData Data;
	}
}
