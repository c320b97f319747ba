/*
 * Lets the player's choice in one of three dialogues pick the main pet for a follow-up scene.
 * Dialogues 1005822, 1005823 and 1005824 select MainPet_1, MainPet_2 and MainPet_3.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
	public class Story_GetMainPet : MonoBehaviour
	{
		private void Start()
		{
			TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(delegate(UIDialoguePanelEvent_EndDialogue eventData)
			{
				if (eventData.DialogueID == 1005822 || eventData.DialogueID == 1005823 || eventData.DialogueID == 1005824)
				{
					if (eventData.DialogueID == 1005822)
					{
						this.mPet = this.MainPet_1;
					}
					if (eventData.DialogueID == 1005823)
					{
						this.mPet = this.MainPet_2;
					}
					if (eventData.DialogueID == 1005824)
					{
						this.mPet = this.MainPet_3;
					}
					// Every action in PlotSequence_1 is rewritten before it plays, so each uses
					// the chosen pet and a line made of its localized name, a comma and a
					// localized question. The changes stay on the sequence.
					foreach (PlotActionData data in this.PlotSequence_1.PlotSequences)
					{
						data.Pet = this.mPet;
						data.SpeakText = StringExtensions.Localized(this.mPet.mPetData.GetInfoData().Name) + "," + StringExtensions.Localized("我们真的可以驱赶走它们吗？");
					}
					this.PlotSequence_1.TriggerSequence();
				}
			}).UnRegisterWhenGameObjectDestroyed(base.gameObject);
		}
		public Pet MainPet_1;
		public Pet MainPet_2;
		public Pet MainPet_3;
		/// <summary>
		/// Holds the last pet chosen; stays null until one of the three dialogues ends.
		/// </summary>
		private Pet mPet;
		public PlotSequence PlotSequence_1;
	}
}
