/*
 * Empty data type for the battle panel; it carries no fields.
 */
using QFramework;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace Torvibex
{
	public class UIBattlePanelData : UIPanelData
	{
		public UIBattlePanelData()
		{
		}
	}
}
