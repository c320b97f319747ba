/*
 * Swaps two entries of a pet's ManageSkills by index. Equal indexes or a null pet leave it
 * unchanged.
 */
using QFramework;

namespace Torvibex
{
    public class Command_ChangePetManageSkillSort : AbstractCommand
    {
        public PetData PetData;
        public int PrevIndex;
        public int NextIndex;
        protected override void OnExecute()
        {
            if (PrevIndex == NextIndex)
            {
                return;
            }
            if (PetData == null)
            {
                return;
            }
            // Neither index is range-checked here, so both must be valid positions in
            // ManageSkills.
            var temp = PetData.ManageSkills[NextIndex];
            PetData.ManageSkills[NextIndex] = PetData.ManageSkills[PrevIndex];
            PetData.ManageSkills[PrevIndex] = temp;
        }
    }
}
