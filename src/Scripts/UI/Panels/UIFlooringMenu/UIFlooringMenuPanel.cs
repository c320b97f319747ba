/*
 * Shows a menu of floor types read from the flooring config table, lists each type's material cost
 * against current inventory, and hands the chosen type to tilemap edit mode. Opening locks and
 * hides the player, clears tips and pointer pops, and sends a time-switch command with On false.
 * Exiting through either bound input undoes those changes and opens the escape menu. Applying
 * closes the panel but leaves the player locked until edit mode's exit callback reopens it.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class UIFlooringMenuPanel : UIPanel
	{
		/// <summary>
		/// Owns both prefab loads; it is recycled and dropped in OnClose.
		/// </summary>
		ResLoader mResLoader;
		GameObject mMenuOptionPrefab;
		GameObject mExpendItemPrefab;
		/// <summary>
		/// One option per flooring config row, in table order; ResetSelect walks it to clear every
		/// highlight before setting one.
		/// </summary>
		List<btn_FlooringMenuOption> mFlooringMenuOptionOptions;
		MainControls mControls;
		
		public const string Name = "UIFlooringMenuPanel";
		
		[SerializeField] public RectTransform Slot;
		[SerializeField] public UnityEngine.UI.Text  text_FlooringName;
		[SerializeField] public RectTransform  ExpendItemList;
		[SerializeField] public UnityEngine.UI.Button  btn_Apply;
		private UIFlooringMenuPanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			// A missing or wrongly typed argument falls back to an empty data object; the setter
			// also stores it in the base mUIData.
			mData = uiData as UIFlooringMenuPanelData ?? new UIFlooringMenuPanelData();
			Player.Instance.LockPlayer(true);
			Player.Instance.gameObject.SetActive(false);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			Game.Interface.SendCommand(new Command_SetTimeSwitch {  On = false });
			AudioManager.Instance.CheckAudioListener();
			
			mResLoader = ResLoader.Allocate();
			mMenuOptionPrefab = mResLoader.LoadSync<GameObject>("btn_FlooringMenuOption");
			mExpendItemPrefab = mResLoader.LoadSync<GameObject>("ExpendItem");
			mFlooringMenuOptionOptions = new List<btn_FlooringMenuOption>();
			// Each row's click handler captures its own option, so a click highlights only that
			// option and then rebuilds the cost list for its Id.
			foreach (var configInfo in this.GetModel<ConfigModel>().GetTable().TBFlooring.DataList)
				mMenuOptionPrefab.InstantiateWithParent(Slot.transform).Self(s =>
				{
					var o = s.GetComponent<btn_FlooringMenuOption>();
					o.Init(configInfo.Id);
					o.OnClick = id =>
					{
						ResetSelect(o);
						UpdateFlooringInfo(id);
					};
					mFlooringMenuOptionOptions.Add(o);
				});
			// Indexes element 0, so the table needs at least one row; this runs the first option's
			// Button click listeners before any input is bound.
			mFlooringMenuOptionOptions[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			mControls = new MainControls();
			mControls.Enable();
			// The exit action and the flooring shortcut both lead to the same close handler.
			mControls.UI.Exit.performed += OnExitPerformed;
			mControls.GamePlay.Shortcut_Flooring.performed += OnExitPerformed;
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
			// Releases the loaded assets, then disables and disposes the controls, which ends the
			// input subscriptions made in OnInit.
			mResLoader.Recycle2Cache();
			mResLoader = null;
			mFlooringMenuOptionOptions = null;
			mControls.Disable();
			mControls.Dispose();
		}
		
		public void ResetSelect(btn_FlooringMenuOption option)
		{
			foreach (var o in mFlooringMenuOptionOptions)
				o.SwitchSelect(false);
			option.SwitchSelect(true);
		}
		
		public void UpdateFlooringInfo(int configID)
		{
			// Clears the previous selection's rows and re-enables Apply; any row below whose
			// requirement is not met turns it off again. configID must exist in the table, since
			// Find returns null otherwise.
			ExpendItemList.DestroyChildren();
			btn_Apply.interactable = true;
			var configInfo = this.GetModel<ConfigModel>().GetTable().TBFlooring.DataList.Find(d => d.Id == configID);
			text_FlooringName.text = configInfo.Name.Localized();
			foreach (var expendItem in configInfo.ExpendItem)
				mExpendItemPrefab.InstantiateWithParent(ExpendItemList.transform).Self(s =>
				{
					s.GetComponent<ExpendItem>().Init(expendItem.Id, expendItem.Num, this.GetSystem<InventorySystem>().GetInventoryCount(expendItem.Id));
					if(!s.GetComponent<ExpendItem>().IsEnough())
						btn_Apply.interactable = false;
				});
			// Listeners are replaced on every selection, so Apply acts only on the most recent
			// configID.
			btn_Apply.onClick.RemoveAllListeners();
			btn_Apply.onClick.AddListener(() =>
			{
				CloseSelf();
				// Cost pairs are (item Id, amount); a row needing 3 of item 7 yields (7, 3).
				var expendItemExchanges = new List<(int, int)>();
				foreach (var i in this.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[configID].ExpendItem)
					expendItemExchanges.Add((i.Id, i.Num));
				UIKit.OpenPanel<UIExpendItemTipsPanel>(new UIExpendItemTipsPanelData
				{
					ItemExchanges = expendItemExchanges
				});
				UIKit.OpenPanel<UIOperationTipPanel>();
				
				
				// The first callback paves the cell under the cursor marker unless the marker
				// already has a target; the second closes the operation tip, unlocks the player
				// and reopens this panel.
				TilemapMgr.Instance.EnterEditModel(curTileSign =>
				{
					if (curTileSign.GetComponent<CurTileSign>().HasTarget())
						return;
					TilemapMgr.Instance.SetPavage(TilemapMgr.Instance.WorldToCell(curTileSign.transform.position), configID);
				}, curTileSign =>
				{
					UIKit.ClosePanel<UIOperationTipPanel>();
					Player.Instance.LockPlayer(false);
					UIKit.OpenPanel<UIFlooringMenuPanel>();
				});
			});
		}

		void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribes first so further presses of either action no longer reach this handler,
			// then reverses OnInit's player, tip and time changes.
			mControls.UI.Exit.performed -= OnExitPerformed;
			mControls.GamePlay.Shortcut_Flooring.performed -= OnExitPerformed;
			Player.Instance.LockPlayer(false);
			Player.Instance.gameObject.SetActive(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			Game.Interface.SendCommand(new Command_SetTimeSwitch {  On = true });
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}

		protected override void ClearUIComponents()
		{
			Slot = null;
			text_FlooringName = null;
			ExpendItemList = null;
			btn_Apply = null;
			
			mData = null;
		}
		
		public UIFlooringMenuPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		/// <summary>
		/// Reads create data lazily, so Data stays non-null even after ClearUIComponents sets it to
		/// null; writes also go to the base mUIData.
		/// </summary>
		UIFlooringMenuPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIFlooringMenuPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
