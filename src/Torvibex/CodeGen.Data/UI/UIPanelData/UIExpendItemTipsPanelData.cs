/*
 * Holds the item ID and needed-count pairs a tips panel lists.
 */
using QFramework;

namespace Torvibex
{
	public class UIExpendItemTipsPanelData : UIPanelData
	{
		public System.Collections.Generic.List<(int itemID, int needCount)> ItemExchanges;
	}
}
