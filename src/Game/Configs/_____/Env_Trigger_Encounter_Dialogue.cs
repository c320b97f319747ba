/*
 * Opens the configured dialogue the first time an object tagged "Player" enters the trigger, then
 * hides the trigger so it does not fire again while hidden.
 */
using UnityEngine;
using UnityEngine.Playables;
using QFramework;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Dialogue : ViewController, IController
	{
		public int DialogueID = 0;
		public bool IsShowDaily;
		public BoxCollider2D SelfBoxCollider2D;
		void Start()
		{
			SelfBoxCollider2D.OnTriggerEnter2DEvent(collider =>
			{
				if (collider.tag == "Player")
				{
					UIKit.ClosePanel<UIEscMenuPanel>();
					UIKit.OpenPanel<UIDialoguePanel>(new UIDialoguePanelData() { DialogueID = DialogueID ,IsShowDaily = IsShowDaily});	 
					// Hiding the object ends further triggering for this dialogue.
					this.Hide();
				}
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
