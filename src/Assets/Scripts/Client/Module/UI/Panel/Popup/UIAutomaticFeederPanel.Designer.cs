using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public partial class UIAutomaticFeederPanel
	{
		[SerializeField]
		public RectTransform ItemShortcutBar;
		[SerializeField]
		public RectTransform BagSlot;
		[SerializeField]
		public RectTransform FeederSlot;
		[SerializeField]
		public Slider ForageBarSlider;
		[SerializeField]
		public Text text_ForageTips;

		private UIAutomaticFeederPanelData mPrivateData = null;

		protected override void ClearUIComponents()
		{
			ItemShortcutBar = null;
			BagSlot = null;
			FeederSlot = null;
			ForageBarSlider = null;
			text_ForageTips = null;

			mData = null;
		}

		UIAutomaticFeederPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIAutomaticFeederPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
