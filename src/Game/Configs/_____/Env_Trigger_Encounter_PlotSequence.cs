/*
 * Starts a plot sequence when an object tagged "Player" enters the trigger. When TriggerOnce is
 * set, only the first such entry counts.
 */
using UnityEngine;
using UnityEngine.Playables;
using QFramework;

namespace Torvibex
{
	public class Env_Trigger_Encounter_PlotSequence : ViewController, IController
	{
		public PlotSequence PlotSequence;
		public bool TriggerOnce = true;
		private bool mHasTrigger;
		public BoxCollider2D SelfBoxCollider2D;
		private void Start()
		{
			SelfBoxCollider2D.OnTriggerEnter2DEvent(other =>
			{
				// With TriggerOnce off, every player entry starts the sequence again.
				if (TriggerOnce && mHasTrigger) return;
				if (other.tag == "Player")
				{
					mHasTrigger = true;
					PlotSequence.TriggerSequence();
				}
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
