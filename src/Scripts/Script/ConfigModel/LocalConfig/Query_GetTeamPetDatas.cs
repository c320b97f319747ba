/*
 * Returns the pets carried by the player as a new list sorted by SlotIndex in ascending order, so
 * index 0 holds the lowest slot.
 */
using System.Collections.Generic;
using cfg.pet;
using QFramework;
using System.Linq;

namespace Torvibex
{
    public class Query_GetTeamPetDatas : AbstractQuery<List<PetData>>
    {
        protected override List<PetData> OnDo()
        {
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var teampets);
            teampets = teampets.OrderBy(d => d.SlotIndex).ToList();
            return teampets;
        }
    }
}
