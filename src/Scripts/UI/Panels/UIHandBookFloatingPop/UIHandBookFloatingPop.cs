/*
 * Declares an empty data type for the handbook floating pop.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class UIHandBookFloatingPopData : UIPanelData
	{
	}
}
