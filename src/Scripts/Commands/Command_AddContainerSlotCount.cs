/*
 * Increases the named container's slot count by Count through the inventory system, then sends a
 * localized tip event announcing the larger bag.
 */
using QFramework;

namespace Torvibex
{
    public class Command_AddContainerSlotCount : AbstractCommand
    {
        public string ContainerID;
        public int Count;
        protected override void OnExecute()
        {
            this.GetSystem<InventorySystem>().AddContainerSlotCount(ContainerID, Count);
            TypeEventSystem.Global.Send(new CommonTipsEvent(){TipsText = "你的背包容量增加了！".Localized()});
        }
    }
}
