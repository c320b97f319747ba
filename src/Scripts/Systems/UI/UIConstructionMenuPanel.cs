/*
 * Construction menu: opening it locks and hides the player, pauses time and lists each
 * menu-enabled construction from the config table as an option button. Clicking an option
 * deselects all options and fills the name and cost rows, disabling Build when the option is
 * limited or a cost is unaffordable. Build closes the menu and hands control to ConstructionMgr's
 * edit mode, whose finish callback restores the player and reopens the Esc menu. Exit or the build
 * shortcut does that restoration directly.
 */
using System.Collections.Generic;
using cfg.construction;
using cfg.item;
using Newtonsoft.Json;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIConstructionMenuPanel : UIPanel
	{
		/// <summary>
		/// Owns the loaded prefabs and is recycled in OnClose.
		/// </summary>
		private ResLoader                      mResLoader;
		private GameObject                     mMenuOptionPrefab;
		private GameObject                     mExpendItemPrefab;
		private List<btn_ConstructionMenuOption> mConstructionMenuOptions;
		private MainControls                   mControls;

		public const string Name = "UIConstructionMenuPanel";

		[SerializeField]
		public RectTransform Slot;
		[SerializeField]
		public Text text_ConstructionName;
		[SerializeField]
		public RectTransform ExpendItemList;
		[SerializeField]
		public Button btn_Build;

		private UIConstructionMenuPanelData mPrivateData;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIConstructionMenuPanelData ?? new UIConstructionMenuPanelData();
			Player.Instance.LockPlayer(true);
			// Unlike the console panel, the player object is deactivated as well as locked.
			// Player.Instance and Pointer.Instance are dereferenced here without null checks.
			Player.Instance.gameObject.SetActive(false);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			this.SendCommand(new Command_SetTimeSwitch() {On = false});
			AudioManager.Instance.CheckAudioListener();

			mResLoader             = ResLoader.Allocate();
			mMenuOptionPrefab      = mResLoader.LoadSync<GameObject>("btn_ConstructionMenuOption");
			mExpendItemPrefab      = mResLoader.LoadSync<GameObject>("ExpendItem");
			mConstructionMenuOptions = new List<btn_ConstructionMenuOption>();
			
			foreach (Construction configInfo in this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList)
			{
				if (configInfo.OnMenu)
				{
					mMenuOptionPrefab.InstantiateWithParent(Slot.transform)
					                 .Self((s =>
					                 {
						                 var info = s.GetComponent<btn_ConstructionMenuOption>();
						                 info.Init(configInfo.Id);
						                 // The limit is checked once, when the option is created.
						                 // Each click sets Build's interactable from this captured
						                 // value, and UpdateConstructionInfo can then only disable
						                 // it further.
						                 bool isLimit = info.IsLimit();
						                 info.OnClick = id =>
						                 {
							                 btn_Build.interactable = !isLimit;
							                 ResetSelect();
							                 UpdateConstructionInfo(id);
						                 };
						                 mConstructionMenuOptions.Add(info);

						                 bool isUnlock = this.
							                 SendQuery(new Query_GetGameStateFlag<bool>() {Key = $"{ConfigModel.Flag_PlayerModel_ConstructionLock}_{configInfo.Id}"});
						                 // Each unlocked or lock-free option is moved to the
						                 // front, so these end up in reverse config order ahead of
						                 // locked ones. For example, configs A (open), B (locked),
						                 // C (open) give the order C, A, B.
						                 if (!configInfo.NeedLock || isUnlock)
						                 {
							                 s.transform.SetAsFirstSibling();
						                 }
					                 }));
				}
			}
			
			// Clicks the Button on the first child, which is the top option after reordering, so
			// an option is active when the menu opens. This throws if no construction is on the
			// menu.
			Slot.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();

			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			// Both Exit and the build shortcut close the menu through the same handler.
			mControls.GamePlay.Shortcut_Build.performed += OnExitPerformed;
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
			// Player and time are not restored here; the exit handler and the edit-mode finish
			// callback do that.
			mResLoader.Recycle2Cache();
			mResLoader = null;
			mConstructionMenuOptions = null;
			
			mControls.Disable();
			mControls.Dispose();
			mControls = null;
		}

		public void ResetSelect()
		{
			foreach (var optin in mConstructionMenuOptions)
			{
				optin.SwitchSelect(false);
			}
		}
		
		public void UpdateConstructionInfo(int configID)
		{
			// Cost rows are rebuilt from scratch on each selection.
			ExpendItemList.DestroyChildren();
			var Info = this.GetModel<ConfigModel>().GetTable()
				.TBConstruction.DataList.Find(d => d.Id == configID);
			text_ConstructionName.text = Info.Name.Localized();
			foreach (var expendItem in Info.ExpendItem)
			{
				mExpendItemPrefab.InstantiateWithParent(ExpendItemList.transform)
				                          .Self((s =>
				                          {
					                          s.GetComponent<ExpendItem>()
					                           .Init(expendItem.Id, expendItem.Num, this.GetSystem<InventorySystem>().GetInventoryCount(expendItem.Id));
					                          // This only ever disables Build and never re-enables
					                          // it, so the state set by the click handler is the
					                          // starting point.
					                          if (!s.GetComponent<ExpendItem>().IsEnough())
					                          {
						                          btn_Build.interactable = false;
					                          }
				                          }));
			}

			int coinCount = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin });
			// Gold cost gets its own row, checked against the coin flag rather than the inventory.
			if (Info.ExpendGold > 0)
			{
				mExpendItemPrefab.InstantiateWithParent(ExpendItemList.transform)
					.Self((s =>
					{
						s.GetComponent<ExpendItem>()
							.Init(10055, Info.ExpendGold, coinCount);
						if (!s.GetComponent<ExpendItem>().IsEnough())
						{
							btn_Build.interactable = false;
						}
					}));
			}
			
			// Cleared first so that only the handler for the current configID runs on Build.
			btn_Build.onClick.RemoveAllListeners();
			btn_Build.onClick.AddListener(() =>
			{
				CloseSelf();
				UIKit.OpenPanel<UIOperationTipPanel>();
				
				List<(int id, int num)> expendItemInfos = new List<(int id, int num)>();
				// Only item costs are passed to the tips panel; the gold cost is left out of this
				// list.
				var expendItems = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[configID].ExpendItem;
				foreach (var item in expendItems)
				{
					expendItemInfos.Add((item.Id, item.Num));
				}
				UIKit.OpenPanel<UIExpendItemTipsPanel>(new UIExpendItemTipsPanelData()
				{
					ItemExchanges = expendItemInfos
				});
				
				// The first callback confirms placement: when CheckBuild passes it plays one
				// sound, creates the construction at the preview's position and returns true,
				// otherwise it plays another sound and returns false. The second callback undoes
				// the menu's setup once edit mode ends.
				ConstructionMgr.Instance.EnterEditModel(configID, (PreviewConstruction) =>
				{
					if (PreviewConstruction.GetComponent<ICanBuiding>().CheckBuild())
					{
						AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10023].AudioName);
						ConstructionMgr.Instance.Create(configID, PreviewConstruction.transform.position);
						return true;
					}
					else
					{
						AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10026].AudioName);
						return false;
					}
				}, (PreviewConstruction) =>
				{
					UIKit.ClosePanel<UIOperationTipPanel>();
					UIKit.ClosePanel<UIExpendItemTipsPanel>();
					Player.Instance.LockPlayer(false);
					Player.Instance.gameObject.SetActive(true);
					UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
					Pointer.Instance.HideAllPop();
					this.SendCommand(new Command_SetTimeSwitch() {On = true});
					UIKit.OpenPanel<UIEscMenuPanel>();
				});
			});
		}
		
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Both subscriptions are removed first so the handler cannot run again before OnClose
			// disposes the actions.
			mControls.UI.Exit.performed -= OnExitPerformed;
			mControls.GamePlay.Shortcut_Build.performed -= OnExitPerformed;
			
			Player.Instance.LockPlayer(false);
			Player.Instance.gameObject.SetActive(true);
			
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			this.SendCommand(new Command_SetTimeSwitch() {On = true});
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}

		protected override void ClearUIComponents()
		{
			Slot                  = null;
			text_ConstructionName = null;
			ExpendItemList        = null;
			btn_Build             = null;
			mData                 = null;
		}

		public UIConstructionMenuPanelData Data
		{
			get
			{
				return mData;
			}
		}

		private UIConstructionMenuPanelData mData
		{
			get
			{
				// Created lazily. The setter also writes the base mUIData, so ClearUIComponents
				// clears both.
				return mPrivateData ?? (mPrivateData = new UIConstructionMenuPanelData());
			}
			set
			{
				mUIData      = value;
				mPrivateData = value;
			}
		}
	}
}
