/*
 * Returns how many pets PetSystem lists as carried by the player, using the WithPlayer location
 * filter.
 */
using cfg.pet;
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class Query_WithPlayerPetCount : AbstractQuery<int>
    {
        protected override int OnDo()
        {     
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var petDataList);
            return petDataList.Count;
        }
    }
}
