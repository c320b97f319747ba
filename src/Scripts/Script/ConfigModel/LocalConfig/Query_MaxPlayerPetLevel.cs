/*
 * Returns the highest level among the pets carried by the player, or 0 when none are carried.
 */
using cfg.pet;
using QFramework;
using UnityEngine;
using System.Linq;

namespace Torvibex
{
    public class Query_MaxPlayerPetLevel : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var petDataList);
            return petDataList.Count > 0 ? petDataList.OrderByDescending(d => d.Level).FirstOrDefault().Level : 0;
        }
    }
}
