/*
 * Empty panel data derived from UIPanelData; declares no fields of its own.
 */
using QFramework;
namespace Torvibex
{
	public class UIHandBookPanelData : UIPanelData
	{
	}
}
