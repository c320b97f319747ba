/*
 * Inspector data holder for an NPC, tip text, emoji and event key. Its Start does no work.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class StopPlayerLeaveStation : MonoBehaviour
	{
		public             NPC                      Npc;
		public             string                   TipsText;
		public             string                   Emoji;
		public             string                   EventKey;
		
		void Start()
		{
		}
	}
}
