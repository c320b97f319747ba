/*
 * Returns PetSystem's count for the given PetID, reading it fresh on each send.
 */
using QFramework;

namespace Torvibex
{
    public class Query_PetCount : AbstractQuery<int>
    {
        public int PetID;

        protected override int OnDo()
        {
            return this.GetSystem<PetSystem>().GetPetCount(PetID);
        }
    }
}
