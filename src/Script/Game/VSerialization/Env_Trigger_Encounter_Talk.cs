/*
 * When an object tagged Player enters the collider, the player says a localized line and this
 * object hides.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Talk : ViewController, IController
	{
		public string Text;
		public BoxCollider2D SelfBoxCollider2D;

		void Start()
		{
			SelfBoxCollider2D.OnTriggerEnter2DEvent(collider =>
			{
				if (collider.tag == "Player")
				{
					Player.Instance.PlayerAnimation.Talk(Text.Localized(), true);
					// Hiding stops later entries.
					gameObject.Hide();
				}
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
