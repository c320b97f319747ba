/*
 * Computes a base level from the pets carried by the player, defaulting to 1 when none are
 * carried.
 */
using cfg.pet;
using QFramework;
using UnityEngine;
using System.Linq;

namespace Torvibex
{
    public class Query_BasePlayerPetLevel : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            //默认的等级是1
            int level = 1;
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var petDataList);
            if (petDataList != null && petDataList.Count > 0)
            {
                // Takes the larger of two values: the truncated average of the top three levels,
                // and the top level minus 10. For example, levels 30 and 5 average to 17 against
                // 20, giving 20.
                level = Mathf.Max(
                    //背包等级最高的(至多)三只宠物等级平均值
                    (int)petDataList.OrderByDescending(d => d.Level).Take(petDataList.Count > 3 ? 3 : petDataList.Count).Average(d => d.Level),
                    //背包等级最高宠物的等级 – 10
                    petDataList.OrderByDescending(d => d.Level).FirstOrDefault().Level - 10
                );
            }
            return level;
        }
    }
}
