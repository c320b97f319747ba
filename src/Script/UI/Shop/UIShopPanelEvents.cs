/*
 * Event payloads reporting a changed count in the shop's buy or sell list.
 */
namespace Torvibex
{
	public class UIShopPanelEvent_ShopBuyListCountChange
	{
		public int ItemID;
		public int Count;
	}

	public class UIShopPanelEvent_ShopSellListCountChange
    {
		public InventoryItemData ItemData;
		public int Count;
	}
}
