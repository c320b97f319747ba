/*
 * Opening data for UIPetFastMenuPop: a target RectTransform and the pet's ID.
 */
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class UIPetFastMenuPopData : UIPanelData
	{
		public RectTransform TargetUI;
		public string PetID;
	}
}
