/*
 * Swaps the party slots of the pets at PrevIndex and NextIndex, returning early when the two
 * indexes are equal.
 */
using QFramework;

namespace Torvibex
{
    public class Command_ChangePetTeamIndex : AbstractCommand
    {
        public int PrevIndex;
        public int NextIndex;

        protected override void OnExecute()
        {
            if (PrevIndex == NextIndex)
            {
                return;
            }
            // Both pets are looked up before either one moves, so the second lookup still finds
            // the pet that was originally at NextIndex.
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", PrevIndex, out var prevData);
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", NextIndex, out var nextData);
            prevData.SetLocationStatus(LocationStatus.WithPlayer, "", "", NextIndex);
            nextData.SetLocationStatus(LocationStatus.WithPlayer, "", "", PrevIndex);
        }
    }
}
