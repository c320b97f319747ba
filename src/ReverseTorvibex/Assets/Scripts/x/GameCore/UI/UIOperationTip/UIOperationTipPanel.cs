/*
 * Panel that holds three serialized icon rectangles and its panel data. OnInit only stores the
 * passed data, or a new empty one if none of the right type is given. The open, show, hide and
 * close hooks do nothing, and ClearUIComponents drops the icon references and the data.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIOperationTipPanel : UIPanel
	{
		public const string Name = "UIOperationTipPanel";

		[field: SerializeField]
		public RectTransform ESCIconTips;

		[field: SerializeField]
		public RectTransform SpaceIconTips;

		[field: SerializeField]
		public RectTransform MoveIconTips;

		private UIOperationTipPanelData mPrivateData = null;

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIOperationTipPanelData ?? new UIOperationTipPanelData();
		}

		protected override void OnOpen(IUIData uiData = null)
		{
		}

		protected override void OnShow()
		{
		}

		protected override void OnHide()
		{
		}

		protected override void OnClose()
		{
		}

		protected override void ClearUIComponents()
		{
			ESCIconTips = null;

			SpaceIconTips = null;

			MoveIconTips = null;

			mData = null;
		}

		public UIOperationTipPanelData Data => mData;
		/// <summary>
		/// The setter also writes the base mUIData, so both refer to one object. The getter builds
		/// empty data on demand, so Data never returns null, even after ClearUIComponents.
		/// </summary>
		private UIOperationTipPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIOperationTipPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
