/*
 * Shows a yes/no dialog whose text and button visibility come from the data. Each button closes
 * the panel and then reports true or false to ConfirmAction, and the Exit input counts as a
 * cancel.
 */
using Spine.Unity;
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using System;
using Steamworks;
using DG.Tweening;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public partial class UICommonConfirmPanelData : UIPanelData
	{
		public string TipsText;
		public Action<bool> ConfirmAction;
		public bool ConfirmButtonShow = true;
		public bool CancelButtonShow = true;
	}
	public partial class UICommonConfirmPanel : UIPanel
	{
		private MainControls mControls;

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UICommonConfirmPanelData ?? new UICommonConfirmPanelData();
			text_Tips.text = mData.TipsText;
			// Captured in a local so the button handlers keep this callback even if mData is later
			// cleared or replaced.
			var confirmAction = mData.ConfirmAction;
			btn_Enter.gameObject.SetActive(mData.ConfirmButtonShow);
			btn_Enter.onClick.AddListener(() =>
			{
				CloseSelf();
				confirmAction?.Invoke(true);
			});
			btn_Cancel.gameObject.SetActive(mData.CancelButtonShow);
			btn_Cancel.onClick.AddListener(() => {
				CloseSelf();
				confirmAction?.Invoke(false);
			});

			mControls = new MainControls();
			mControls.Enable();
			mControls.GamePlay.Exit.performed += OnExitPerformed;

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
			// Releases the controls created in OnInit and drops the reference.
			mControls.Disable();
			mControls.Dispose();
			mControls = null;
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			// Reports false, the same as the cancel button.
			mData.ConfirmAction?.Invoke(false);
			CloseSelf();
		}
	}
}
