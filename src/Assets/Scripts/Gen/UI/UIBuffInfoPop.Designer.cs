using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	// Generate Id:6cbe493b-a75b-46e9-aea0-9b9dd2c0eb35
	public partial class UIBuffInfoPop
	{
		public const string Name = "UIBuffInfoPop";
		
		[SerializeField]
		public Text text_Title;
		[SerializeField]
		public Text text_Contont;

		private UIBuffInfoPopData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			text_Title = null;
			text_Contont = null;
			
			mData = null;
		}
		
		public UIBuffInfoPopData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIBuffInfoPopData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIBuffInfoPopData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
