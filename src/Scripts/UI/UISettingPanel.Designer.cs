using System;

using QFramework;
using UnityEngine;
using UnityEngine.UI;
using cfg.common;
namespace Torvibex
{
	public class UISettingPanelData : UIPanelData
	{
		public System.Action CloseSelfAction;
		
		/// <summary>
		/// 显示"保存"选项
		/// </summary>
		public bool IsShowSaveOption = false;
		/// <summary>
		/// 显示"回到标题"选项
		/// </summary>
		public bool IsShowExitToMenuOption = false;
	}
}
