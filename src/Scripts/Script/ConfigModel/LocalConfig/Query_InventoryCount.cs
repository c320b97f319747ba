/*
 * Counts an item across the listed containers, or uses the single-argument InventorySystem
 * overload when ContainerIDs is null or empty.
 */
using QFramework;
using System.Collections.Generic;
using System.Linq;

namespace Torvibex
{
    public class Query_InventoryCount : AbstractQuery<int>
    {
        public List<string> ContainerIDs;
        public int ItemID;

        protected override int OnDo()
        {
            if (ContainerIDs != null && ContainerIDs.Count > 0)
            {
                // Per-container counts are added together. For example, 3 in one container and 4
                // in another give 7.
                return ContainerIDs.Sum(containerID => Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(ItemID, containerID));
            }
            return Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(ItemID);
        }
    }
}
