/*
 * Command that asks the quest system to abandon the quest identified by Config.
 */
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class Command_AbandonQuest : AbstractCommand
    {
        public int Config;
        protected override void OnExecute()
        {
            this.GetSystem<QuestSystem>().AbandonQuest(Config);
        }
    }
}
