using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	// Generate Id:1dc4cc3b-9a98-460f-8993-cdcbda58b29a
	public partial class UIBattleSkillInfoPop
	{
		public const string Name = "UIBattleSkillInfoPop";
		
		[SerializeField]
		public Text text_Title;
		[SerializeField]
		public Text text_Level;
		[SerializeField]
		public Text text_Contont;

		private UIBattleSkillInfoPopData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			text_Title = null;
			text_Level = null;
			text_Contont = null;
			
			mData = null;
		}
		
		public UIBattleSkillInfoPopData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIBattleSkillInfoPopData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIBattleSkillInfoPopData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
