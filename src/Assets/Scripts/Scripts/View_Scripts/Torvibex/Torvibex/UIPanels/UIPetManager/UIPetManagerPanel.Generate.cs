/*
 * Empty data holder for UIPetManagerPanel that adds nothing to UIPanelData.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
namespace Torvibex
{
	public class UIPetManagerPanelData : UIPanelData
	{
	}
}
