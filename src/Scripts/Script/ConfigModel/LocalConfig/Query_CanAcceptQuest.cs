/*
 * Asks QuestSystem whether the quest with QuestID can currently be accepted.
 */
using QFramework;

namespace Torvibex
{
    public class Query_CanAcceptQuest : AbstractQuery<bool>
    {
        public int QuestID;

        protected override bool OnDo()
        {
            return this.GetSystem<QuestSystem>().CanAcceptQuest(QuestID);
        }
    }
}
