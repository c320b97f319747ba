/*
 * Has no fields; it only gives the bag panel a UIPanelData type of its own.
 */
using QFramework;

namespace Torvibex
{
	public class UIBagPanelData : UIPanelData
	{
	}
}
