/*
 * Drives a pet-planting story through five global event listeners, each unregistered when this
 * GameObject is destroyed. Dialogue endings, dialogue exits, updates to quest 10046 and two
 * SpecifiedBehaviorEvent keys each start a PlotSequence. The watering key also grants a reward.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
	public class FarmStory_PlantPet : MonoBehaviour
	{
		public PlotSequence PlotSequence_1;
		public PlotSequence PlotSequence_2;
		public PlotSequence PlotSequence_3;
		public PlotSequence PlotSequence_4;
		public PlotSequence PlotSequence_5;
		private void Start()
		{
			TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(delegate(UIDialoguePanelEvent_EndDialogue eventData)
			{
				bool flag = eventData.DialogueID == 1010646;
				if (flag)
				{
					this.PlotSequence_1.TriggerSequence();
				}
				bool flag2 = eventData.DialogueID == 1010650;
				if (flag2)
				{
					// Dialogue 1010650 starts PlotSequence_5 both when it ends and when it is
					// exited, so either way out of that dialogue continues the story.
					this.PlotSequence_5.TriggerSequence();
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			TypeEventSystem.Global.Register<UIDialoguePanelEvent_ExitDialogue>(delegate(UIDialoguePanelEvent_ExitDialogue eventData)
			{
				bool flag = eventData.DialogueID == 1010650;
				if (flag)
				{
					this.PlotSequence_5.TriggerSequence();
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			TypeEventSystem.Global.Register<QuestUpdateEvent>(delegate(QuestUpdateEvent eventData)
			{
				// The event is used only to filter by quest ID. The status is queried again, and
				// PlotSequence_3 plays only when the record exists with status 2.
				bool flag = eventData.Data.ID == "10046";
				if (flag)
				{
					QuestData questData = Game.Interface.SendQuery<QuestData>(new Query_QuestData
					{
						QuestID = "10046"
					});
					if (questData != null && questData.Status == 2)
					{
						this.PlotSequence_3.TriggerSequence();
					}
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);

			TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(delegate(SpecifiedBehaviorEvent eventData)
			{
				bool flag = eventData.Key == "WaterTheTorvibex";
				if (flag)
				{
					// The player is forced back to Idle before the sequence plays, and reward
					// 10127 is granted each time this key arrives.
					Player.Instance.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
					this.PlotSequence_2.TriggerSequence();
					Game.Interface.SendCommand<Command_GetReward>(new Command_GetReward
					{
						RewardID = 10127
					});
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			// Feeding uses a separate listener on the same event type and reacts only to its own
			// key.
			TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(delegate(SpecifiedBehaviorEvent eventData)
			{
				bool flag = eventData.Key == "FeedTheTorvibex";
				if (flag)
				{
					this.PlotSequence_4.TriggerSequence();
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
		}
	}
}
