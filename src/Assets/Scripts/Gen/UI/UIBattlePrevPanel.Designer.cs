using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
namespace Torvibex
{
	// Generate Id:9f91c5fc-477c-4906-8eeb-bf501d81d0f4
	public partial class UIBattlePrevPanel
	{
		public const string Name = "UIBattlePrevPanel";
		
		[SerializeField]
		public RectTransform Enemy;
		[SerializeField]
		public SkeletonGraphic sg_Enemy;
		[SerializeField]
		public Image img_EnemyGourds;
		[SerializeField]
		public Text text_EnemyTitle;
		[SerializeField]
		public RectTransform Player;
		[SerializeField]
		public SkeletonGraphic sg_Player;
		[SerializeField]
		public Image img_PlayerGourds;
		[SerializeField]
		public Text text_PlayerTitle;

		private UIBattlePrevPanelData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			Enemy = null;
			sg_Enemy = null;
			img_EnemyGourds = null;
			text_EnemyTitle = null;
			Player = null;
			sg_Player = null;
			img_PlayerGourds = null;
			text_PlayerTitle = null;
			
			mData = null;
		}
		
		public UIBattlePrevPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIBattlePrevPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIBattlePrevPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
