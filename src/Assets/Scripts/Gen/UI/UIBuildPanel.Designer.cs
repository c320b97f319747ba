using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Torvibex;

namespace Torvibex
{
	// Generate Id:b6457026-5f94-42a6-807c-cfc8b01b466f
	public partial class UIBuildPanel
	{
		public const string Name = "UIBuildPanel";
		
		[SerializeField]
		public Button btn_UpTerrain;
		[SerializeField]
		public Button btn_DownTerrain;

		private UIBuildPanelData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			btn_UpTerrain = null;
			btn_DownTerrain = null;
			
			mData = null;
		}
		
		public UIBuildPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIBuildPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIBuildPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
