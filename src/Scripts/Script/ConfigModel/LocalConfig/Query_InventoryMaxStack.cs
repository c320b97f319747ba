/*
 * Looks up an item's MaxStackCount in the item table. An ID with no matching row yields 1, so an
 * unknown item stacks to one.
 */
using QFramework;

namespace Torvibex
{
    public class Query_InventoryMaxStack : AbstractQuery<int>
    {
        public int ItemID;

        protected override int OnDo()
        {
            var configItemData = this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == ItemID);
            if (configItemData != null)
            {
                return configItemData.MaxStackCount;
            }
            return 1;
        }
    }
}
