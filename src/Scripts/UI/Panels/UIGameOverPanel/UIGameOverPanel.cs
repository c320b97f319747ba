/*
 * Ends play with a titled screen: it locks the player if one exists, clears tips and pointer pops,
 * stops music, sends a time-switch command with On false, and animates the screen in. Continue
 * sends the player to the safe scene through SceneSystem.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class UIGameOverPanelData : UIPanelData
	{
		public string TitleText;
	}
	
	public class UIGameOverPanel : UIPanel
	{
		public const string Name = "UIGameOverPanel";
		
		[SerializeField] public UnityEngine.UI.Image bg;
		[SerializeField] public UnityEngine.UI.Text text_Title;
		[SerializeField] public UnityEngine.UI.Button btn_Continue;
		[SerializeField] public UnityEngine.UI.Button  btn_ExitToMenu;
		private UIGameOverPanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			if (Player.Instance != null)
				Player.Instance.LockPlayer(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Game.Interface.SendCommand(new Command_SetTimeSwitch {  On = false });
			Pointer.Instance.HideAllPop();
			
			// With no suitable argument the fallback data leaves TitleText null.
			mData = uiData as UIGameOverPanelData ?? new UIGameOverPanelData();
			AudioKit.StopMusic();
			text_Title.text = mData.TitleText;
			// The background starts as fully transparent black, and the title and Continue button
			// start at zero scale so the sequence can grow them in.
			var color = Color.black;
			color.a = 0;
			bg.color = color;
			text_Title.transform.localScale = Vector3.zero;
			btn_Continue.transform.localScale = Vector3.zero;
			btn_Continue.onClick.AddListener(() =>
			{
				this.GetSystem<SceneSystem>().TeleportToSafeScene();
			});
			// Steps run one after another: a 1 s fade to opaque, then three 0.25 s scale-ups, 1.75
			// s in total.
			var seq = DOTween.Sequence();
			seq.Append(bg.DOFade(1, 1f));
			seq.Append(text_Title.transform.DOScale(Vector3.one, 0.25f));
			seq.Append(btn_Continue.transform.DOScale(Vector3.one, 0.25f));
			seq.Append(btn_ExitToMenu.transform.DOScale(Vector3.one, 0.25f));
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
			bg = null;
			text_Title = null;
			btn_Continue = null;
			btn_ExitToMenu = null;
			
			mData = null;
		}
		
		public UIGameOverPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		/// <summary>
		/// Lazy getter keeps Data non-null; the setter mirrors the value into the base mUIData.
		/// </summary>
		UIGameOverPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIGameOverPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
