/*
 * Holds the data for the Esc menu panel: an IsUp flag and a SlotKey.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIEscMenuPanelData : UIPanelData
	{
		public bool IsUp;
		public string SlotKey;
	}
}
