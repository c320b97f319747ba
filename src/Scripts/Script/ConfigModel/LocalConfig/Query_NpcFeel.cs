/*
 * Returns an NPC's feel level and raw feel value, using the int flag
 * Flag_PlayerModel_NpcFeel_<NpcID> and that NPC's thresholds in the gift table.
 */
using cfg.npc;
using QFramework;

namespace Torvibex
{
    public class Query_NpcFeel : AbstractQuery<(int, int)>
    {
        public int NpcID;

        protected override (int, int) OnDo()
        {
            int feel = this.SendQuery(new Query_GetGameStateFlag<int>()
            {
                Key = ConfigModel.Flag_PlayerModel_NpcFeel + "_" + NpcID.ToString()
            });

            int feelLevel = 0;
            var configModel = this.GetModel<ConfigModel>();
            int dataIndex = configModel.GetTable().TBNpcGift.DataList.FindIndex(d => d.Id == NpcID);
            // An NPC with no gift-table row keeps level 0 but still returns its raw feel.
            if (dataIndex != -1)
            {
                feelLevel = GetNpcFeelLevel(configModel.GetTable().TBNpcGift.DataList[dataIndex].FeelThreshold.Split(','), feel);
            }

            return (feelLevel, feel);
        }

        public int GetNpcFeelLevel(string[] feelThreshold, int curFeel)
        {
            int feelLevel = 0;

            // Sets the level to the last index whose threshold is at or below curFeel. With
            // "0,100,300" and a feel of 150, the result is 1. A feel below every threshold stays
            // at 0.
            for (int i = 0; i < feelThreshold.Length; i++)
            {
                if (curFeel >= int.Parse(feelThreshold[i]))
                {
                    feelLevel = i;
                }
            }

            return feelLevel;
        }
    }
}
