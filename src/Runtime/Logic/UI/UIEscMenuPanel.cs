/*
 * Drives the in-game tablet menu panel, which sits either raised ("up", anchored at y 0) or
 * lowered ("down", y -320). OnInit loads sprites, sets which buttons are visible, builds the ten
 * item shortcut slots and the buff icons, and registers global events that refresh coins, stamina,
 * buffs and quest tips. OnOpen and SwitchIPadUpDown each build a fresh MainControls bound for the
 * current mode, and OnSwitchIPadUpDownPerformed disposes it before toggling. The Open* methods
 * open another panel and close this one. OnClose releases the loader and the controls.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public partial class UIEscMenuPanel : UIPanel
	{
		/// <summary>
		/// Allocated in OnInit and recycled in OnClose; every LoadSync in this panel goes through
		/// it.
		/// </summary>
		ResLoader mResLoader = null;

		private GameObject mItemSlotPrefab = null;
		private GameObject mPlayerBuffIconPrefab = null;

		/// <summary>
		/// Index 0, 1 and 2 hold the pairs for sprite suffixes 1, 2 and 3, which UpdateEnergyIcon
		/// picks by stamina tier.
		/// </summary>
		private List<(Sprite, Sprite)> mEnergyBallBGSprites = null;
		/// <summary>
		/// Kept in key order 1 to 9 then 0, matching the shortcut bar from left to right.
		/// </summary>
		private List<btn_ItemSlot> mItemSlots = null;

		/// <summary>
		/// True means raised: player locked, only the UI action map's toggle bound. False means
		/// lowered: GamePlay shortcuts bound and slot clicks hand items to the player.
		/// </summary>
		private bool mIsUp = true;
		private string mSlotKey = "1";

		private bool mHasEntrySchool = false;

		/// <summary>
		/// Rebuilt on every open and mode switch, and must be non-null when OnClose runs.
		/// </summary>
		private MainControls mControls;
		private void Update()
		{
			// Refreshes the clock every 12 frames rather than every frame. For example, a GameTime
			// of 777600 seconds is 9 days, giving "Day 9" and week index 9 % 7 = 2.
			if (Time.frameCount % 12 == 0)
			{
				var dayTime = System.TimeSpan.FromSeconds(this.GetSystem<DateSystem>().DayTime);
				var gameTime = System.TimeSpan.FromSeconds(this.GetSystem<DateSystem>().GameTime);
				text_Date_MD.text = $"Day {gameTime.Days}";
				// The escaped colon is required in TimeSpan custom formats; 30600 seconds shows as
				// "08:30".
				text_Date_Time.text = dayTime.ToString("hh\\:mm");
				text_Date_Week.text = ((WeekType)(gameTime.Days % 7)).ToString();
			}
		}

		protected override void OnInit(IUIData uiData = null)
		{
			// Falls back to default data when none or another type is passed, so later reads of
			// mData never hit null.
			mData = uiData as UIEscMenuPanelData ?? new UIEscMenuPanelData();
			mResLoader = ResLoader.Allocate();
			mIsUp = mData.IsUp;
			mSlotKey = mData.SlotKey;

			#region 体感U图标精灵图加载
			var mSpriteAtlas = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Pad);
			mEnergyBallBGSprites = new List<(Sprite, Sprite)>();
			for (int i = 1; i <= 3; i++)
			{
				var mSprite_BG = mSpriteAtlas.GetSprite("UI_Pad_TiLiDi_" + i);
				var mSprite_Bar = mSpriteAtlas.GetSprite("UI_Pad_TiLi_" + i);
				mEnergyBallBGSprites.Add((mSprite_BG, mSprite_Bar));
			}
			#endregion

			// Runs exactly once; the loop only gives the query result its own scope.
			do
			{
				var scoolQuestData = this.SendQuery(new Query_QuestData() { QuestID = "10023" });
				// The pet, score and handbook buttons stay visible only when this quest exists and
				// its status equals 4.
				mHasEntrySchool = scoolQuestData != null && scoolQuestData.Status == 4;
			} while (false);
			btn_Bag.onClick.AddListener(() => { OpenBagUI(); });
			if (!mHasEntrySchool) btn_Pet.Hide();
			btn_Pet.onClick.AddListener(() => { OpenPetTeamUI(); });

			// Construction, flooring and editor buttons show only in the "Zero" scene; their Open
			// methods recheck the scene for keyboard shortcuts.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero") btn_Construction.Hide();
			btn_Construction.onClick.AddListener(() => { OpenBuildUI(); });

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero") btn_Flooring.Hide();
			btn_Flooring.onClick.AddListener(() => { OpenFlooringUI(); });

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero") btn_Editor.Hide();
			btn_Editor.onClick.AddListener(() => { OpenEditorUI(); });

			btn_Quest.onClick.AddListener(() => { OpenQuestUI(); });
			btn_QuestQuick.onClick.AddListener(() => { OpenQuestUI(); });
			if (!mHasEntrySchool) btn_Score.Hide();
			btn_Score.onClick.AddListener(() => { OpenScoreUI(); });
			if (!mHasEntrySchool) btn_HandBook.Hide();
			btn_HandBook.onClick.AddListener(() => { OpenHandBookUI(); });

			btn_Map.onClick.AddListener(() => { OpenMapUI(); });

			TypeEventSystem.Global.Register<QuestUpdateEvent>((eventData) =>
			{
				UpdateQuestTips(eventData.IsNew);
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			btn_Setting.onClick.AddListener(() => { OpenSettingUI(); });

			// Must follow the sprite loading above because UpdateEnergyIcon indexes
			// mEnergyBallBGSprites. ItemSlotInit also resets mSlotKey to "1", replacing the value
			// read from the data.
			ItemSlotInit();
			PlayerBuffIconInit();
			UpdateEnergyIcon();
			EventRegister();
		}

		protected override void OnOpen(IUIData uiData = null)
		{
			if (mIsUp)
			{
				GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0f, 0f);
				this.mControls = new MainControls();
				this.mControls.Enable();
				// In up mode only the toggle is bound, so item and panel shortcuts do nothing
				// while raised.
				this.mControls.UI.SwitchIPadUpDown.performed += OnSwitchIPadUpDownPerformed;
			}
			else
			{
				GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -320f, 0f);
				this.mControls = new MainControls();
				this.mControls.Enable();
				this.mControls.GamePlay.SwitchIPadUpDown.performed += OnSwitchIPadUpDownPerformed;
				this.mControls.GamePlay.ItemShortcut_1.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_2.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_3.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_4.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_5.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_6.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_7.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_8.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_9.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_0.performed += OnItemShortcutPerformed;

				this.mControls.GamePlay.Shortcut_Bag.performed += OpenBagUI;
				this.mControls.GamePlay.Shortcut_Pet.performed += OpenPetTeamUI;
				this.mControls.GamePlay.Shortcut_Build.performed += OpenBuildUI;
				this.mControls.GamePlay.Shortcut_Editor.performed += OpenEditorUI;
				this.mControls.GamePlay.Shortcut_Quest.performed += OpenQuestUI;
				this.mControls.GamePlay.Shortcut_Map.performed += OpenMapUI;
				this.mControls.GamePlay.Shortcut_Setting.performed += OpenSettingUI;
			}
		}

		protected override void OnShow()
		{
		}

		protected override void OnHide()
		{
		}

		protected override void OnClose()
		{
			// OnClose assumes mControls exists; OnOpen always creates it.
			mResLoader.Recycle2Cache();
			mResLoader = null;

			this.mControls.Disable();
			this.mControls.Dispose();
			this.mControls = null;
		}

		/// <summary>
		/// Each buff add or remove destroys every icon and rebuilds them all from BuffSystem, so
		/// the icons always mirror the current buff list instead of being patched one by one.
		/// </summary>
		void PlayerBuffIconInit()
		{
			mPlayerBuffIconPrefab = mResLoader.LoadSync<GameObject>("PlayerBuffIcon");
			Buffs.DestroyChildren();
			foreach (var buff in this.GetSystem<BuffSystem>().Buffs)
			{
				GameObject.Instantiate(mPlayerBuffIconPrefab, Buffs).Self(s => { s.GetComponent<PlayerBuffIcon>().Init(buff); });
			}
			TypeEventSystem.Global.Register<AddBuffEvent>(eventData =>
			{
				Buffs.DestroyChildren();
				foreach (var buff in this.GetSystem<BuffSystem>().Buffs)
				{
					GameObject.Instantiate(mPlayerBuffIconPrefab, Buffs).Self(s => { s.GetComponent<PlayerBuffIcon>().Init(buff); });
				}
			}).UnRegisterWhenGameObjectDestroyed(this);

			TypeEventSystem.Global.Register<RemoveBuffEvent>(eventData =>
			{
				Buffs.DestroyChildren();
				foreach (var buff in this.GetSystem<BuffSystem>().Buffs)
				{
					GameObject.Instantiate(mPlayerBuffIconPrefab, Buffs).Self(s => { s.GetComponent<PlayerBuffIcon>().Init(buff); });
				}
			}).UnRegisterWhenGameObjectDestroyed(this);
		}

		void ItemSlotInit()
		{
			mItemSlots = new List<btn_ItemSlot>();
			mItemSlotPrefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot_s");// 道具栏使用小号格子
			// Keys 1 to 9 map to slot numbers 0 to 8; key 0 is built separately below as slot 9,
			// so the bar reads 1 through 0 like a keyboard row.
			for (int i = 1; i < 10; i++)
			{
				var itemShortcut = GameObject.Instantiate(mItemSlotPrefab, ItemShortcutBar).GetComponent<btn_ItemSlot>();
				itemShortcut.SetShortcutKetText(i.ToString());
				
				itemShortcut.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
				itemShortcut.SlotNumber = i - 1;
				itemShortcut.mIsShowNumber = true;
				itemShortcut.Refresh();
				// A click always moves the selection, but only in down mode does it send the item
				// to the player's hand.
				itemShortcut.OnClick = (itemData) =>
				{
					SelectItemShortcut(itemShortcut);
					if (!mIsUp)
					{
						this.SendCommand(new Command_HandHoldItem() { ItemData = itemData });
					}
				};
				mItemSlots.Add(itemShortcut);
			}
			var btn_ItemShortcut_0 = GameObject.Instantiate(mItemSlotPrefab, ItemShortcutBar).GetComponent<btn_ItemSlot>();
			btn_ItemShortcut_0.SetShortcutKetText("0");
			
			btn_ItemShortcut_0.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
			btn_ItemShortcut_0.SlotNumber = 9;
			btn_ItemShortcut_0.mIsShowNumber = true;
			btn_ItemShortcut_0.Refresh();
			btn_ItemShortcut_0.OnClick = (itemData) =>
			{
				SelectItemShortcut(btn_ItemShortcut_0);
				if (!mIsUp)
				{
					this.SendCommand(new Command_HandHoldItem() { ItemData = itemData });
				}
			};

			mItemSlots.Add(btn_ItemShortcut_0);

			mSlotKey = "1";
		}

		void EventRegister()
		{
			var coinText = img_Coin.GetComponentInChildren<Text>();
			// Sets the starting value once; later changes arrive only through
			// GameStateChangedEvent, which carries the new amount in IntValue.
			coinText.text = this.GetModel<PlayerModel>().Coin.ToString();

			TypeEventSystem.Global.Register<GameStateChangedEvent>(e =>
			{
				if (e.Flag == ConfigModel.Flag_PlayerModel_Coin)
				{
					img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);

			TypeEventSystem.Global.Register<GameStateChangedEvent>((eventData) =>
			{
				if (eventData.Flag == ConfigModel.Flag_PlayerModel_PlayerCurSTM)
				{
					UpdateEnergyIcon();
				}

			}).UnRegisterWhenGameObjectDestroyed(gameObject);

			TypeEventSystem.Global.Register<QuestUpdateEvent>((eventData) =>
			{
				if (eventData.Data.ID == "10012")
				{
					var questData = this.SendQuery(new Query_QuestData() { QuestID = "10012" });
					// Closes this panel, then reopens it one frame later without data so OnInit
					// runs again with defaults and recomputes the buttons and slots.
					if (questData == null || questData.Status == 4)
					{
						UIKit.ClosePanel<UIEscMenuPanel>();
						ActionKit.DelayFrame(1, () => UIKit.OpenPanel<UIEscMenuPanel>()).StartGlobal();
					}
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
		}

		/// <summary>
		/// Precondition: the previous mControls must already be disposed, as
		/// OnSwitchIPadUpDownPerformed does, because both branches overwrite it with a new
		/// instance.
		/// </summary>
		public void SwitchIPadUpDown()
		{
			mIsUp = !mIsUp;
			// Raised means the player is locked, so every Open* method unlocks when mIsUp is true.
			Player.Instance.LockPlayer(mIsUp);
			Pointer.Instance.HideAllPop();
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();

			// Time runs only while the tablet is lowered.
			this.SendCommand(new Command_SetTimeSwitch() { On = !mIsUp });

			if (mIsUp)
			{
				GetComponent<RectTransform>().DOAnchorPosY(0f, 0.25f);
				UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
				this.mControls = new MainControls();
				this.mControls.Enable();
				this.mControls.UI.SwitchIPadUpDown.performed += OnSwitchIPadUpDownPerformed;
				if (mHasEntrySchool)
				{
					// When the score record flag keyed with 100047 reads 0, one score entry is
					// sent on raising.
					var openiPadTimes = this.SendQuery(new Query_GetGameStateFlag<int>()
					{
						Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{100047}"
					});
					if (openiPadTimes == 0)
					{
						this.SendCommand(new Command_UpdateScoreData()
						{
							ScoreKey = "first_open_itap",
							ScoreValue = 1
						});
					}
				}
			}
			else
			{
				GetComponent<RectTransform>().DOAnchorPosY(-320f, 0.25f);

				this.mControls = new MainControls();
				this.mControls.Enable();
				this.mControls.GamePlay.SwitchIPadUpDown.performed += OnSwitchIPadUpDownPerformed;

				this.mControls.GamePlay.ItemShortcut_1.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_2.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_3.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_4.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_5.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_6.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_7.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_8.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_9.performed += OnItemShortcutPerformed;
				this.mControls.GamePlay.ItemShortcut_0.performed += OnItemShortcutPerformed;

				this.mControls.GamePlay.Shortcut_Bag.performed += OpenBagUI;
				this.mControls.GamePlay.Shortcut_Pet.performed += OpenPetTeamUI;
				this.mControls.GamePlay.Shortcut_Build.performed += OpenBuildUI;
				this.mControls.GamePlay.Shortcut_Editor.performed += OpenEditorUI;
				this.mControls.GamePlay.Shortcut_Quest.performed += OpenQuestUI;
				this.mControls.GamePlay.Shortcut_Map.performed += OpenMapUI;
				this.mControls.GamePlay.Shortcut_Setting.performed += OpenSettingUI;
			}
		}

		public void SelectItemShortcut(btn_ItemSlot itemSlot)
		{
			foreach (var itemShortcut in mItemSlots)
			{
				itemShortcut.SwitchSelect(false);
			}
			itemSlot.SwitchSelect(true);
			// Stores the slot's number label, so the tenth slot yields "0" rather than "10".
			mSlotKey = itemSlot.text_Number.text;
		}

		private void OnSwitchIPadUpDownPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribes from both maps because either one may hold the handler, depending on
			// the current mode.
			this.mControls.GamePlay.SwitchIPadUpDown.performed -= OnSwitchIPadUpDownPerformed;
			this.mControls.UI.SwitchIPadUpDown.performed -= OnSwitchIPadUpDownPerformed;
			this.mControls.Disable();
			this.mControls.Dispose();
			this.mControls = null;
			SwitchIPadUpDown();
		}

		private void OnItemShortcutPerformed(InputAction.CallbackContext context)
		{
			// Every shortcut is checked with no early exit, so if several fire in one frame the
			// last match wins, with 0 taking priority. The default "1" applies when none reports
			// this frame.
			string key = "1";
			if (mControls.GamePlay.ItemShortcut_1.WasPerformedThisFrame())
			{
				key = "1";
			}
			if (mControls.GamePlay.ItemShortcut_2.WasPerformedThisFrame())
			{
				key = "2";
			}
			if (mControls.GamePlay.ItemShortcut_3.WasPerformedThisFrame())
			{
				key = "3";
			}
			if (mControls.GamePlay.ItemShortcut_4.WasPerformedThisFrame())
			{
				key = "4";
			}
			if (mControls.GamePlay.ItemShortcut_5.WasPerformedThisFrame())
			{
				key = "5";
			}
			if (mControls.GamePlay.ItemShortcut_6.WasPerformedThisFrame())
			{
				key = "6";
			}
			if (mControls.GamePlay.ItemShortcut_7.WasPerformedThisFrame())
			{
				key = "7";
			}
			if (mControls.GamePlay.ItemShortcut_8.WasPerformedThisFrame())
			{
				key = "8";
			}
			if (mControls.GamePlay.ItemShortcut_9.WasPerformedThisFrame())
			{
				key = "9";
			}
			if (mControls.GamePlay.ItemShortcut_0.WasPerformedThisFrame())
			{
				key = "0";
			}
			// Matches on the slot's label text, which ItemSlotInit set to "1" to "9" and "0".
			mItemSlots.Find(d => d.text_Number.text == key).Select();
		}

		/// <summary>
		/// The optional context lets one method serve both as a button listener and as an input
		/// action handler.
		/// </summary>
		private void OpenBagUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIBagPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenQuestUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIQuestPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenScoreUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIScorePanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenHandBookUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIHandBookPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenPetTeamUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIPetTeamPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}

		private void OpenBuildUI(InputAction.CallbackContext context = default)
		{
			// Needed because Shortcut_Build and Shortcut_Editor stay bound outside the "Zero"
			// scene even though their buttons are hidden. Instead of opening anything, the player
			// says a localized line and this panel stays open.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero")
			{
				if (Player.Instance != null)
					Player.Instance.PlayerAnimation.Talk("I can't do that!".Localized(), true);
				return;
			}
			UIKit.OpenPanel<UIConstructionMenuPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenFlooringUI(InputAction.CallbackContext context = default)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero")
			{
				if (Player.Instance != null)
					Player.Instance.PlayerAnimation.Talk("I can't do that!".Localized(), true);
				return;
			}
			UIKit.OpenPanel<UIFlooringMenuPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenEditorUI(InputAction.CallbackContext context = default)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero")
			{
				if (Player.Instance != null)
					Player.Instance.PlayerAnimation.Talk("I can't do that!".Localized(), true);
				return;
			}
			UIKit.OpenPanel<UIBuildPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenMapUI(InputAction.CallbackContext context = default)
		{
			UIKit.OpenPanel<UIMapPanel>();
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}
		private void OpenSettingUI(InputAction.CallbackContext context = default)
		{
			// Closing the settings panel reopens this panel through CloseSelfAction.
			UIKit.OpenPanel<UISettingPanel>(new UISettingPanelData()
			{
				CloseSelfAction = () => UIKit.OpenPanel<UIEscMenuPanel>(),
				IsShowSaveOption = true,
				IsShowExitToMenuOption = true
			});
			if (mIsUp)
			{
				Player.Instance.LockPlayer(false);
			}
			CloseSelf();
		}

		void UpdateQuestTips(bool isNew = false)
		{
			var img_Icon = btn_QuestQuick.transform.Find("img_Icon");
			// Kills running tweens and resets rotation and scale first, so repeated calls never
			// stack animations.
			img_Icon.DOKill();
			img_Icon.rotation = Quaternion.identity;
			img_Icon.localScale = Vector3.one;

			var playerModel = this.GetModel<PlayerModel>();
			foreach (var questData in playerModel.QuestDatas)
			{
				// Any quest with status 3, or any new quest when the list is non-empty, starts
				// endless wobble loops. The return ensures only one pair of tweens starts.
				if (questData.Status == 3 || isNew)
				{
					img_Icon.DOPunchRotation(new Vector3(0, 0, 15), .5f, 5, 0.1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
					img_Icon.DOPunchScale(new Vector3(0.2f, 0.2f, 1f), .5f, 5, 0.1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
					return;
				}
			}
		}

		private void UpdateEnergyIcon()
		{
			var model = this.GetModel<PlayerModel>();
			// The fill ratio drives both color and sprite. For example, 30 of 100 gives 0.3.
			img_Energy.fillAmount = model.PlayerCurSTM / model.PlayerMaxSTM;

			Color barColor;
			if (img_Energy.fillAmount > 0.5f)
			{
				// Above half, fill 0.5 to 1 maps to t 0 to 1. For example, fill 0.75 gives t 0.5,
				// halfway from yellow to green.
				var t = (img_Energy.fillAmount - 0.5f) / 0.5f; // 标准化到[0, 1]
				barColor = Color.Lerp(Color.yellow, Color.green, t);
			}
			else
			{
				// At or below half, fill 0.25 gives t 0.5, halfway from red to yellow.
				var t = img_Energy.fillAmount / 0.5f; // 标准化到[0, 1]
				barColor = Color.Lerp(Color.red, Color.yellow, t);
			}
			img_Energy.color = barColor;

			string textColor = "#FFFFFF";
			// Tiers: above 0.5 uses pair 0, above 0.25 uses pair 1, and everything else, including
			// exactly 0.25, uses pair 2.
			if (img_Energy.fillAmount > 0.5f)
			{
				img_EnergyBallBG.sprite = mEnergyBallBGSprites[0].Item1;
				img_Energy.sprite = mEnergyBallBGSprites[0].Item2;
			}
			else if (img_Energy.fillAmount > 0.25f)
			{
				img_EnergyBallBG.sprite = mEnergyBallBGSprites[1].Item1;
				img_Energy.sprite = mEnergyBallBGSprites[1].Item2;
			}
			else
			{
				img_EnergyBallBG.sprite = mEnergyBallBGSprites[2].Item1;
				img_Energy.sprite = mEnergyBallBGSprites[2].Item2;
			}
			// Shows current stamina in large white text over the rounded maximum in smaller text
			// on the line below.
			img_Energy.GetComponentInChildren<Text>().text = $"<color={textColor}><size=24>{Mathf.RoundToInt(model.PlayerCurSTM)}</size></color>" + $"\n<color=#98b8dc><size=16>/{Mathf.RoundToInt(model.PlayerMaxSTM)}</size></color>";
		}
	}
}
