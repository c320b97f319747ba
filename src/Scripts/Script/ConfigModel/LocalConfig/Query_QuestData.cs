/*
 * Finds the player's quest record whose ID equals QuestID, and returns null when none matches.
 */
using QFramework;

namespace Torvibex
{
    public class Query_QuestData : AbstractQuery<QuestData>
    {
        public string QuestID;

        protected override QuestData OnDo()
        {
            return this.GetModel<PlayerModel>().QuestDatas.Find(d => d.ID == QuestID);
        }
    }
}
