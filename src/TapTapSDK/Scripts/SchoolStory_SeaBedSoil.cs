/*
 * Wires a school story scene. Ending dialogue 10154 fires EventTrigger and hides Soil, and two
 * trigger colliders start PlotSequence_1 and PlotSequence_2 when a Player-tagged collider enters.
 * Both collider listeners are attached 2 s after Start, so entries before then are not seen.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
    public class SchoolStory_SeaBedSoil : MonoBehaviour
	{
		public PlotSequence PlotSequence_1;
		public PlotSequence PlotSequence_2;
		public SpecifiedBehaviorEventTrigger EventTrigger;
		public BoxCollider2D BattleTrigger;
		public BoxCollider2D DialogueTrigger;
		public GameObject Soil;
		private void Start()
		{
			TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(delegate(UIDialoguePanelEvent_EndDialogue eventData)
			{
				bool flag = eventData.DialogueID == 10154;
				if (flag)
				{
					this.EventTrigger.Send();
					this.Soil.SetActive(false);
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			// Start(this) binds the delay to this component instead of running it globally.
			ActionKit.Delay(2f, delegate
			{
				this.BattleTrigger.OnTriggerEnter2DEvent(delegate(Collider2D colloder)
				{
					bool flag = colloder.tag == "Player";
					if (flag)
					{
						this.PlotSequence_1.TriggerSequence();
					}
				}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			}).Start(this);
			ActionKit.Delay(2f, delegate
			{
				this.DialogueTrigger.OnTriggerEnter2DEvent(delegate(Collider2D colloder)
				{
					bool flag = colloder.tag == "Player";
					if (flag)
					{
						this.PlotSequence_2.TriggerSequence();
						// The dialogue trigger fires once: disabling its collider stops further
						// enter events, and the game state flag is recorded with DefaultValue
						// true.
						this.DialogueTrigger.enabled = false;
						Game.Interface.SendCommand<bool>(new Command_SetGameStateFlag<bool>
						{
							Flag = "SchoolStory_SeaBedSoil_DialogueTrigger_On",
							Key = "SchoolStory_SeaBedSoil_DialogueTrigger_On",
							DefaultValue = true
						});
					}
				}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
			}).Start(this);
		}
	}
}
