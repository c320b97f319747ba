/*
 * Carries the Craft that a craft panel is opened with.
 */
using QFramework;

namespace Torvibex
{
	public class UICraftPanelData : UIPanelData
	{
		public Craft Craft;
	}
}
