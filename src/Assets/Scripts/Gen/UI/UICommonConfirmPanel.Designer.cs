using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Torvibex;

namespace Torvibex
{
	// Generate Id:01509b80-9d9a-47c4-b17e-d19bd8c6653b
	public partial class UICommonConfirmPanel
	{
		public const string Name = "UICommonConfirmPanel";
		
		[SerializeField]
		public Text text_Tips;
		[SerializeField]
		public Button btn_Enter;
		[SerializeField]
		public Button btn_Cancel;

		private UICommonConfirmPanelData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			text_Tips = null;
			btn_Enter = null;
			btn_Cancel = null;
			
			mData = null;
		}
		
		public UICommonConfirmPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		UICommonConfirmPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UICommonConfirmPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
