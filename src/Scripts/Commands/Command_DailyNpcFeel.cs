/*
 * Gives an NPC one point of feel at most once per flag. It returns if the per-NPC flag is already
 * true or if the NPC has no gift-table entry. Otherwise it sets the flag first and then adds 1
 * through Command_ModifyNpcFeelValue.
 */
using QFramework;

namespace Torvibex
{
    public class Command_DailyNpcFeel : AbstractCommand
    {
        public int NpcID;
        protected override void OnExecute()
        {
            if (this.SendQuery(new Query_GetGameStateFlag<bool>(){ Key = $"{ConfigModel.Flag_PlayerModel_NpcFeel}_{NpcID}" }))
            {
                return;
            }
            if (!this.GetModel<ConfigModel>().GetTable().TBNpcGift.DataMap.ContainsKey(NpcID))
            {
                return;
            }
            this.SendCommand(new Command_SetGameStateFlag<bool>(){ Key = $"{ConfigModel.Flag_PlayerModel_NpcFeel}_{NpcID}", DefaultValue = true });
            this.SendCommand(new Command_ModifyNpcFeelValue() { NpcID = NpcID, Value = 1 });
        }
    }
}
