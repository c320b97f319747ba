/*
 * Advances a farm story by mapping finished dialogues to plot sequences. Dialogue 1010633 plays
 * PlotSequence_1, 1010640 plays PlotSequence_3 and 1005913 plays PlotSequence_4. The listener is
 * removed when this GameObject is destroyed.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
    public class FarmStory_FarmDefenseBattle : MonoBehaviour
	{
		public PlotSequence PlotSequence_2;
		public PlotSequence PlotSequence_3;
		public PlotSequence PlotSequence_4;
		public PlotSequence PlotSequence_1;
		public NPC Npc_xueba_changjing;
		public NPC Npc_xueba_changjing_2;
		public SpecifiedBehaviorEventTrigger EventTrigger_BattleAgainstNanXi;
		private void Start()
		{
			TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(delegate(UIDialoguePanelEvent_EndDialogue eventData)
			{
				bool flag = eventData.DialogueID == 1010633;
				if (flag)
				{
					this.PlotSequence_1.TriggerSequence();
				}
				bool flag2 = eventData.DialogueID == 1010640;
				if (flag2)
				{
					this.PlotSequence_3.TriggerSequence();
				}
				bool flag3 = eventData.DialogueID == 1005913;
				if (flag3)
				{
					this.PlotSequence_4.TriggerSequence();
        				}
				bool flag4 = eventData.DialogueID == 100599;
				if (flag4)
				{
					// After dialogue 100599 the battle start waits 0.5 s on a global action, so it
					// still runs if this object is destroyed in the meantime. It enters battle
					// 10013 only when BattleSystem allows a repeat.
					ActionKit.Delay(0.5f, delegate
					{
						bool canBattleRepeat = Game.Interface.GetSystem<BattleSystem>().CanBattleRepeat(10013);
						if (canBattleRepeat)
						{
							Game.Interface.SendCommand<Command_EnterBattle>(new Command_EnterBattle
							{
								BattleID = 10013
							});
						}
					}).StartGlobal();
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
		}
	}
}
