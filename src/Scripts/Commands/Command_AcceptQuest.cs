/*
 * Plays a fixed sound from the audio table, then asks the quest system to accept QuestID for
 * NpcID, passing ForceActivation through, and logs the ID.
 */
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class Command_AcceptQuest : AbstractCommand
    {
        public int QuestID;
        public bool ForceActivation;
        public int NpcID;

        QuestSystem mQuestSystem;

        protected override void OnExecute()
        {
            AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10043].AudioName);
            mQuestSystem = this.GetSystem<QuestSystem>();
            mQuestSystem.AcceptQuest(QuestID, NpcID, ForceActivation);
            Debug.Log($"接受任务ID：{QuestID}");
        }
    }
}
