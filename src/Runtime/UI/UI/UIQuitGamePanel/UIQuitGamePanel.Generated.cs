/*
 * Builds a quit confirmation panel. OnInit wires three buttons and an input action, then the panel
 * waits for the player to choose. The wishlist button opens the Steam overlay on the game's store
 * page and then quits, and the plain quit button quits at once. Clicking the mask or firing the UI
 * Exit action only closes the panel. The MainControls instance created in OnInit belongs to this
 * panel, so OnClose must disable and dispose it.
 */
using QFramework;
using UnityEngine.UI;
using UnityEngine;
using Steamworks;
using UnityEngine.InputSystem;
namespace Torvibex
{
    public class UIQuitGamePanelData : UIPanelData
    {
        public bool IsNeedSaveGame = false;
    }
	public class UIQuitGamePanel : UIPanel
	{
		public const string Name = "UIQuitGamePanel";
		
		[SerializeField]
		public Button btn_Mask;
		[SerializeField]
		public Button btn_QuitAndWishlist;
		[SerializeField]
		public Button btn_Quit;
		private MainControls mControls;
        /// <summary>
        /// Backing store for mData; it stays null until mData is first read or set.
        /// </summary>
        private UIQuitGamePanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIQuitGamePanelData ?? new UIQuitGamePanelData();

            btn_QuitAndWishlist.onClick.AddListener(() =>
            {
                SteamFriends.ActivateGameOverlayToWebPage($"https://store.steampowered.com/app/YOUR_APP_ID/Torvibex/", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
                Application.Quit();
            });

            btn_Quit.onClick.AddListener(() =>
            {
                Application.Quit();
            });

            btn_Mask.onClick.AddListener(() =>
            {
                CloseSelf();
            });

            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;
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
			mControls.Disable();
			mControls.Dispose();
        }

        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            // Detaches itself before closing, so each subscription leads to at most one CloseSelf
            // call.
            mControls.UI.Exit.performed -= OnExitPerformed;
            CloseSelf();
        }

        protected override void ClearUIComponents()
		{
			btn_Mask = null;
			btn_QuitAndWishlist = null;
			btn_Quit = null;
			
			mData = null;
		}
		
		public UIQuitGamePanelData Data
		{
			get
			{
				return mData;
			}
		}

		UIQuitGamePanelData mData
		{
			get
			{
				// Lazily creates an empty data object, so Data never returns null, even after
				// ClearUIComponents resets it.
				return mPrivateData ?? (mPrivateData = new UIQuitGamePanelData());
			}
			set
			{
				// Writes the base class's mUIData as well, so both references point at the same
				// object.
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
