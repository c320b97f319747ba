/*
 * Shows a scene title that fades in and out, then closes itself. OnInit sets the text from
 * ScenenName and starts the mask's CanvasGroup at alpha 0. It then builds a DOTween sequence: wait
 * 0.25 s, fade to 1 over 1 s, hold for 1 s, and fade to 0 over 1 s. That is 3.25 s in all, after
 * which OnComplete calls CloseSelf.
 */
using QFramework;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
namespace Torvibex
{
    public class UISceneStartTitlePanelData : UIPanelData
    {
		public string ScenenName;
    }
	public class UISceneStartTitlePanel : UIPanel
	{
		public const string Name = "UISceneStartTitlePanel";
		
		[SerializeField]
		public RectTransform cv_Mask;
		[SerializeField]
		public Text text_StartTitle;
		private Sequence mSeq;

		private UISceneStartTitlePanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UISceneStartTitlePanelData ?? new UISceneStartTitlePanelData();
			// Alpha starts at 0 so the title stays invisible until the first fade begins.
			cv_Mask.GetComponent<CanvasGroup>().alpha = 0;
			text_StartTitle.text = mData.ScenenName;

            mSeq = DOTween.Sequence();
            mSeq.AppendInterval(0.25f);
			mSeq.Append(cv_Mask.GetComponent<CanvasGroup>().DOFade(1f,1f));
			mSeq.AppendInterval(1f);
            mSeq.Append(cv_Mask.GetComponent<CanvasGroup>().DOFade(0f, 1f));
            mSeq.OnComplete(() =>
            {
                CloseSelf();
            });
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
			// Passing false kills the sequence without completing it, so OnComplete does not call
			// CloseSelf again when the panel is closed early.
			mSeq.Kill(false);
        }
		
		protected override void ClearUIComponents()
		{
			cv_Mask = null;
			text_StartTitle = null;
			
			mData = null;
		}
		
		public UISceneStartTitlePanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		UISceneStartTitlePanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISceneStartTitlePanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
