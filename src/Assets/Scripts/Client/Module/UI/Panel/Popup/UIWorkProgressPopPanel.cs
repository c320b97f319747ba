/*
 * Panel data holding an atlas name, an icon name and a title key.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Torvibex
{
	public class UIWorkProgressPanelData : UIPanelData
	{
		public string AtlasName;
		public string IconName;
		public string TitleKey;
	}
}
