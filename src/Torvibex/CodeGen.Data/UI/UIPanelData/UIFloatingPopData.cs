/*
 * Carries no fields; it only serves as the floating pop panel's data type.
 */
using QFramework;
using UnityEngine.InputSystem;
using static UnityEngine.EventSystems.EventTrigger;

namespace Torvibex
{
	public class UIFloatingPopData : UIPanelData
	{
	}
}
