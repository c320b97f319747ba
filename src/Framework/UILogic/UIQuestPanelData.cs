/*
 * Empty data type used when opening the quest panel.
 */
using QFramework;

namespace Torvibex
{
	public class UIQuestPanelData : UIPanelData
	{
        
	}
}
