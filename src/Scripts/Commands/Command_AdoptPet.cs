/*
 * Adopts a random pet from the pet table and places it in the first free slot it can find. Party
 * slots 0 to 5 are checked first. If all six are taken, boxes box1 to box5 are searched in order
 * for the lowest slot index below Pet_MaxBoxCount that is not in use. If every slot is full, the
 * method returns without setting a location.
 */
using QFramework;
using cfg.pet;

namespace Torvibex
{
    public class Command_AdoptPet : AbstractCommand
    {
        protected override void OnExecute()
        {
            TBPet petSaveTables = this.GetModel<ConfigModel>().GetTable().TBPet;
            PetSystem petSystem = this.GetSystem<PetSystem>();
            int petID = petSaveTables.DataList.GetRandomItem().Id;
            petSystem.AddPetData(petID, out var petData);
            petData.ResetData(petID, 1);
            petSystem.GetAllPetData(LocationStatus.WithPlayer, "", "", out var petDatas);
            for (int i = 0; i < 6; i++)
            {
                if(petDatas.FindIndex(t => t.SlotIndex == i) == -1)
                {
                    petData.SetLocationStatus(LocationStatus.WithPlayer, "", "", i);
                    return;
                }
            }
            // Box numbering starts at 1, so a box named box0 is never searched.
            for (int i = 1; i < 6; i++)
            {
                petSystem.GetAllPetData(LocationStatus.Stored, $"box{i}","", out var boxData);
                for (int j = 0; j < ConfigModel.Pet_MaxBoxCount; j++)
                {
                    if (boxData.FindIndex(t => t.SlotIndex == j) == -1)
                    {
                        petData.SetLocationStatus(LocationStatus.Stored, $"box{i}", "", j);
                        return;
                    }
                }
            }
            //不判断背包已满的情况，雇佣过多种子期待不会
        }
    }
}
