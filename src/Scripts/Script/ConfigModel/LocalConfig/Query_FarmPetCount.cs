/*
 * Returns FarmSystem's count of farm pets with the given PetID.
 */
using QFramework;

namespace Torvibex
{
    public class Query_FarmPetCount : AbstractQuery<int>
    {
        public int PetID;

        protected override int OnDo()
        {
            return this.GetSystem<FarmSystem>().GetFarmPetCount(PetID);
        }
    }
}
