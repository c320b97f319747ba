/*
 * Console panel that pauses play while it is open. On init it locks the player, hides pointer
 * pop-ups, clears interact tips, switches time off and listens for the Exit action, and on close
 * it reverses those steps and disposes the input actions. Submitting text or pressing Exit both
 * reopen the Esc menu and close this panel.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class UIControlConsolePanelData : UIPanelData
	{
		
	}
	public class UIControlConsolePanel : UIPanel
	{
		private MainControls mControls; 

		public const string Name = "UIControlConsolePanel";

		[SerializeField]
		public InputField if_Input;

		private UIControlConsolePanelData mPrivateData;

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIControlConsolePanelData ?? new UIControlConsolePanelData();
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(true);
			}
			if (Pointer.Instance != null)
			{
				Pointer.Instance.HideAllPop();
			}

			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			this.SendCommand(new Command_SetTimeSwitch() {On = false});
			
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			
			// The submitted string reaches the help system one frame later, after CloseSelf has
			// run and the Esc menu is open. The delayed action is started globally rather than
			// tied to this closing panel.
			if_Input.onSubmit.AddListener((string str) =>
			{
				UIKit.OpenPanel<UIEscMenuPanel>();
				
				ActionKit.DelayFrame(1, () =>
				{
					this.GetSystem<HelpSystem>().ExecuteCommand(str);
				}).StartGlobal();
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
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(false);
			}

			if (Pointer.Instance != null)
			{
				Pointer.Instance.HideAllPop();
			}

			this.SendCommand(new Command_SetTimeSwitch() {On = true});

			if (mControls != null)
			{
				mControls.Disable();
				mControls.Dispose();
				mControls = null;
			}
		}
		
		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}

		protected override void ClearUIComponents()
		{
			if_Input = null;
			mData    = null;
		}

		public UIControlConsolePanelData Data
		{
			get
			{
				return mData;
			}
		}

		private UIControlConsolePanelData mData
		{
			get
			{
				// The getter creates data lazily, so a read after ClearUIComponents nulls it
				// yields a fresh empty object. The setter also writes the base mUIData.
				return mPrivateData ?? (mPrivateData = new UIControlConsolePanelData());
			}
			set
			{
				mUIData      = value;
				mPrivateData = value;
			}
		}
	}
}
