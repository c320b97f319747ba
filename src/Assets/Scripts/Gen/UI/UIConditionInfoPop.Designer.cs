using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	// Generate Id:95fcca99-2357-42cf-8e61-3a461863a715
	public partial class UIConditionInfoPop
	{
		public const string Name = "UIConditionInfoPop";
		
		[SerializeField]
		public Text text_Title;
		[SerializeField]
		public Text text_Round;
		[SerializeField]
		public Text text_Contont;

		private UIConditionInfoPopData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			text_Title = null;
			text_Round = null;
			text_Contont = null;
			
			mData = null;
		}
		
		public UIConditionInfoPopData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIConditionInfoPopData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIConditionInfoPopData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
