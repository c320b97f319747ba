/*
 * Empty panel data type with no fields of its own.
 */
using QFramework;

namespace Torvibex
{
	public class UIFlooringMenuPanelData : UIPanelData
	{
	}
}
