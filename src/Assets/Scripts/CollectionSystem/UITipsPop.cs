/*
 * Declares a tips event carrying text, and an empty panel-data type.
 */
#region Namespace
using QFramework;
#endregion
namespace Torvibex
{
	public class CommonTipsEvent
	{
		public string TipsText;
	}
	public class UITipsPopData : UIPanelData
	{

	}
}
