/*
 * Broadcasts a SpecifiedBehaviorEvent carrying the inspector-set Key on the global event system
 * each time Send is called.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class SpecifiedBehaviorEventTrigger : MonoBehaviour
	{
		public string              Key;

		public void Send()
		{
			SpecifiedBehaviorEvent     eventInfo = new SpecifiedBehaviorEvent();
            eventInfo.Key = Key;
			TypeEventSystem.Global.Send(eventInfo);
		}
	}
}
