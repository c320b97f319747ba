/*
 * Empty panel data type for a pet team panel; declares no members.
 */
using QFramework;

namespace Torvibex
{
	public class UIPetTeamPanelData : UIPanelData
	{
	}
}
