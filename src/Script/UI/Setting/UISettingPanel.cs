/*
 * A settings panel that, while open, locks the player and hides pointer pop-ups, then builds four
 * tabs: game, display, audio and gameplay. Turning a tab's toggle on hides every row under
 * Pin_OptionMenu and shows that tab's rows. Each control reads its starting value from ConfigModel
 * and writes changes back through ConfigModel setters or commands. Up and Down input actions step
 * mCurTagIndex through mToggles, and the Exit action closes the panel. OnClose unlocks the player,
 * disposes the input actions and then runs the caller's CloseSelfAction.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QFramework;
using cfg.local;

namespace Torvibex
{
	public class UISettingPanel : UIPanel
	{
		/// <summary>
		/// Created and enabled in OnInit, then disabled, disposed and nulled in OnClose.
		/// </summary>
		private MainControls mControls;
		/// <summary>
		/// Tab order for keyboard navigation, filled in OnInit as Game, Display, Audio, GamePlay
		/// (indices 0 to 3).
		/// </summary>
		private List<Toggle> mToggles = new List<Toggle> { };
		/// <summary>
		/// Index into mToggles of the current tab; the Up and Down handlers keep it within 0 to
		/// Count - 1.
		/// </summary>
		private int mCurTagIndex;
		public const string Name = "UISettingPanel";

		
		[SerializeField]
		public RectTransform ItemShortcutBar;
		[SerializeField]
		public Text text_BagTile;
		[SerializeField]
		public Toggle toggle_Game;
		[SerializeField]
		public Toggle toggle_Display;
		[SerializeField]
		public Toggle toggle_Audio;
		[SerializeField]
		public Toggle toggle_GamePlay;
		[SerializeField]
		public RectTransform Pin_OptionMenu;
		[SerializeField]
		public Button Option_Save;
		[SerializeField]
		public Button Option_ExitToMenu;
		[SerializeField]
		public Button Option_ExitToDeskTop;
		[SerializeField]
		public Button Option_Music;
		[SerializeField]
		public Slider Slider;
		[SerializeField]
		public Button Option_Sound;
		[SerializeField]
		public Button Option_Fullscreen;
		[SerializeField]
		public Button Option_Resolution;
		[SerializeField]
		public Button Option_Language;
		[SerializeField]
		public Button Option_EffectTipsStrength;
		[SerializeField]
		public Button Option_AutoRun;
		[SerializeField]
		public Button Option_AutoSave;
		[SerializeField]
		public Button Option_DayLength;
		[SerializeField]
		public Button Option_24HourClock;
		[SerializeField]
		public Button btn_Back;

        public UISettingPanelData Data => mData;

        private UISettingPanelData mPrivateData;
		/// <summary>
		/// The getter creates default data on first use, so it never returns null even after
		/// ClearUIComponents sets it to null; the setter also assigns the inherited mUIData so both
		/// refer to the same object.
		/// </summary>
		private UISettingPanelData mData
        {
            get => mPrivateData ?? (mPrivateData = new UISettingPanelData());
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void OnInit(IUIData uiData = null)
		{
			// Falls back to default data when no data, or data of another type, is passed.
			mData = uiData as UISettingPanelData ?? new UISettingPanelData();
			if (Player.Instance != null)
			{
				// The lock is released in OnClose.
				Player.Instance.LockPlayer(true);
			}
			if (Pointer.Instance != null)
			{
				Pointer.Instance.HideAllPop();
			}
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			btn_Back.onClick.AddListener(() => CloseSelf());
			toggle_Game.onValueChanged.AddListener((On) =>
			{
				// Ignores the off event so that only a toggle being turned on rebuilds the visible
				// rows.
				if (On == false)
				{
					return;
				}
				HideAllOption();
				if (mData.IsShowSaveOption)
				{
					Option_Save.Show();
				}
				if (mData.IsShowExitToMenuOption)
				{
					Option_ExitToMenu.Show();
				}
				Option_ExitToDeskTop.Show();
			});
			// Calling the event directly runs the Game tab listener on open without changing the
			// toggle's isOn.
			toggle_Game.onValueChanged?.Invoke(true);
			Option_Save.onClick.AddListener(() =>
			{
				
				// Before saving, records the current scene, room, construction ID and the player's
				// X and Y position so that Save writes them.
				Game.Interface.SendCommand(new Command_SetPlayerLastPosition() { LastSceneName = Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = ConfigModel.Flag_PlayerModel_LastSceneName }), LastRoomName = Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = ConfigModel.Flag_PlayerModel_LastRoomName }), CurrutScenePositionX = Player.Instance.PositionX(), CurrutScenePositionY = Player.Instance.PositionY(), IntoConstructionID = Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = ConfigModel.Flag_PlayerModel_IntoConstructionID }) });
				Game.Interface.GetSystem<SaveSystem>().Save();
				// Confirmation has no cancel button and its confirm action does nothing.
				UIKit.OpenPanel<UICommonConfirmPanel>(
						 new UICommonConfirmPanelData
						 {
							 TipsText = "Save succeed!".Localized(),
							 ConfirmAction = (b) => { },
							 CancelButtonShow = false
						 }
						 );
			});
			Option_ExitToMenu.onClick.AddListener(() =>
			{
				// Clearing the callback stops OnClose from running the caller's close action if
				// the panel closes during the scene change.
				mData.CloseSelfAction = null;
				Game.Interface.SendCommand(new Command_ChangeScene() { NextSceneName = "Home" });
			});
			Option_ExitToDeskTop.onClick.AddListener(() =>
			{
				UIKit.OpenPanel<UIQuitGamePanel>(new UIQuitGamePanelData());
			});
			toggle_Display.onValueChanged.AddListener((On) =>
			{
				if (On == false)
				{
					return;
				}
				HideAllOption();
				Option_Fullscreen.Show();
				Option_Resolution.Show();
				Option_Language.Show();
				Option_EffectTipsStrength.Show();
			});
			// Up and Down both flip the same two-state setting; the label is then reread from the
			// model.
			Option_Fullscreen.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				Game.Interface.GetModel<ConfigModel>().SwitchFullScreen();
				Option_Fullscreen.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().FullScreen == 1 ? "On" : "Off";
			});
			Option_Fullscreen.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				Game.Interface.GetModel<ConfigModel>().SwitchFullScreen();
				Option_Fullscreen.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().FullScreen == 1 ? "On" : "Off";
			});
			// Shows the saved state when the panel opens.
			Option_Fullscreen.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().FullScreen == 1 ? "On" : "Off";
			InitializeResolutions();
			InitializeLanguages();
			var effectTipsStrengthSlider = Option_EffectTipsStrength.transform.Find("Slider").GetComponent<Slider>();
			// The value is assigned before the listener is added, so this initial assignment does
			// not write back to the model.
			effectTipsStrengthSlider.value = Game.Interface.GetModel<ConfigModel>().EffectTipsStrength;
			effectTipsStrengthSlider.transform.Find("text_Value").GetComponent<Text>().text = effectTipsStrengthSlider.value.ToString();
			effectTipsStrengthSlider.onValueChanged.AddListener((v) =>
			{
				// Stores the slider value rounded to an integer, so 3.6 is saved and shown as 4.
				Game.Interface.GetModel<ConfigModel>().SetEffectTipsStrength(Mathf.RoundToInt(v));
				effectTipsStrengthSlider.transform.Find("text_Value").GetComponent<Text>().text = Mathf.RoundToInt(v).ToString();
			});
			Option_EffectTipsStrength.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				// Changing the value raises onValueChanged, which stores and displays it; the
				// slider clamps the value to its own range.
				effectTipsStrengthSlider.value += 1;
			});
			Option_EffectTipsStrength.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				effectTipsStrengthSlider.value -= 1;
			});
			toggle_Audio.onValueChanged.AddListener((On) =>
			{
				if (On == false)
				{
					return;
				}
				HideAllOption();
				Option_Music.Show();
				Option_Sound.Show();
			});
			var musicSlider = Option_Music.transform.Find("Slider").GetComponent<Slider>();
			// Set before the listener is added, so opening the panel does not call SetMusicValue.
			musicSlider.value = Game.Interface.GetModel<ConfigModel>().MusicValue;
			musicSlider.transform.Find("text_Value").GetComponent<Text>().text = musicSlider.value.ToString();
			musicSlider.onValueChanged.AddListener((v) =>
			{
				Game.Interface.GetModel<ConfigModel>().SetMusicValue(Mathf.RoundToInt(v));
				musicSlider.transform.Find("text_Value").GetComponent<Text>().text = Mathf.RoundToInt(v).ToString();
			});
			Option_Music.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				musicSlider.value += 1;
			});
			Option_Music.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				musicSlider.value -= 1;
			});
			var soundSlider = Option_Sound.transform.Find("Slider").GetComponent<Slider>();
			// Set before the listener is added, so opening the panel does not call SetSoundValue.
			soundSlider.value = Game.Interface.GetModel<ConfigModel>().SoundValue;
			soundSlider.transform.Find("text_Value").GetComponent<Text>().text = soundSlider.value.ToString();
			soundSlider.onValueChanged.AddListener((v) =>
			{
				Game.Interface.GetModel<ConfigModel>().SetSoundValue(Mathf.RoundToInt(v));
				soundSlider.transform.Find("text_Value").GetComponent<Text>().text = Mathf.RoundToInt(v).ToString();
			});
			Option_Sound.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				soundSlider.value += 1;
			});
			Option_Sound.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				soundSlider.value -= 1;
			});
			toggle_GamePlay.onValueChanged.AddListener((On) =>
			{
				if (On == false)
				{
					return;
				}
				HideAllOption();
				Option_AutoRun.Show();
				Option_24HourClock.Show();
				Option_AutoSave.Show();
			});
			Option_AutoRun.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				// Toggles AutoRun in the model and rereads it for the label.
				Game.Interface.GetModel<ConfigModel>().SwitchAutoRun();
				Option_AutoRun.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().AutoRun == 1 ? "On" : "Off";
			});
			Option_AutoRun.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().AutoRun == 1 ? "On" : "Off";
			Option_AutoSave.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				Game.Interface.GetModel<ConfigModel>().SwitchAutoSave();
				Option_AutoSave.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().AutoSave == 1 ? "On" : "Off";
			});
			Option_AutoSave.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>().AutoSave == 1 ? "On" : "Off";
			Option_24HourClock.transform.Find("btn_Up").GetComponent<Button>().onClick.AddListener(() =>
			{
				Game.Interface.GetModel<ConfigModel>().Switch24HourColck();
				Option_24HourClock.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>()._24HourColck == 1 ? "On" : "Off";
			});
			Option_24HourClock.transform.Find("btn_Down").GetComponent<Button>().onClick.AddListener(() =>
			{
				Game.Interface.GetModel<ConfigModel>().Switch24HourColck();
				Option_24HourClock.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>()._24HourColck == 1 ? "On" : "Off";
			});
			Option_24HourClock.transform.Find("text_Swich").GetComponent<Text>().text = Game.Interface.GetModel<ConfigModel>()._24HourColck == 1 ? "On" : "Off";
			// Matches the Game tab shown at open, so the first Down press moves to Display.
			mCurTagIndex = 0;
			mToggles.Add(toggle_Game);
			mToggles.Add(toggle_Display);
			mToggles.Add(toggle_Audio);
			mToggles.Add(toggle_GamePlay);
			mControls = new MainControls();
			mControls.Enable();
			// All three handlers run only while mControls is enabled; OnClose disables it.
			mControls.UI.Exit.performed += OnExitPerformed;
			mControls.UI.Up.performed += OnUpPerformed;
			mControls.UI.Down.performed += OnDownPerformed;
		}
		protected override void OnOpen(IUIData uiData = null) { }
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
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			// Guards against a second close after mControls has already been disposed and nulled.
			if (mControls != null)
			{
				mControls.Disable();
				mControls.Dispose();
				mControls = null;
			}
			mToggles = null;
			// Runs the caller's callback last, after the player is unlocked and input is released;
			// it stays null if Exit to Menu was chosen.
			mData.CloseSelfAction?.Invoke();
		}
		/// <summary>
		/// Hides every child of Pin_OptionMenu, not only the current tab's rows, so each tab
		/// listener can then show just its own rows.
		/// </summary>
		public void HideAllOption()
		{
			for (int i = 0; i < Pin_OptionMenu.childCount; i++)
			{
				Pin_OptionMenu.GetChild(i).Hide();
			}
		}
		public void InitializeResolutions()
		{
			// Rebuilds the resolution dropdown from the display modes the screen reports.
			var dropdown = Option_Resolution.transform.Find("Dropdown").GetComponent<Dropdown>();
			dropdown.ClearOptions();
			var resolutions = new List<Resolution>();
			foreach (var res in Screen.resolutions)
			{
				// Keeps only 16:9 sizes whose width is a multiple of 640 and height a multiple of
				// 360, and drops repeats of the same size, such as one size at several refresh
				// rates. For example, 1920x1080 passes (1920 % 640 = 0 and 1080 % 360 = 0), while
				// 1366x768 fails the aspect check.
				if (Mathf.Abs((float)res.width / res.height - 1.7777777f) < 0.00001f && res.width % 640 == 0 && res.height % 360 == 0 && !resolutions.Exists(r => r.width == res.width && r.height == res.height))
				{
					resolutions.Add(res);
				}
			}
			var configModel = Game.Interface.GetModel<ConfigModel>();
			// Stores each label with its width and height so that a dropdown index maps back to a
			// size.
			var options = new List<(string name, int width, int height)>();
			// Stays 0 when the saved size is not in the list, so the first entry is shown.
			var selectedIndex = 0;
			for (int i = 0; i < resolutions.Count; i++)
			{
				var name = string.Format("{0}x{1}", resolutions[i].width, resolutions[i].height);
				options.Add((name, resolutions[i].width, resolutions[i].height));
				if (resolutions[i].width == configModel.ResolutionsWidth)
				{
					if (resolutions[i].height == configModel.ResolutionsHeight)
					{
						selectedIndex = i;
					}
				}
			}
			dropdown.AddOptions(options.Select(d => d.name).ToList());
			// Set before the listener is added, so showing the saved choice does not call
			// SetResolutions.
			dropdown.value = selectedIndex;
			dropdown.RefreshShownValue();
			dropdown.onValueChanged.AddListener((v) =>
			{
				Game.Interface.GetModel<ConfigModel>().SetResolutions(options[v].width, options[v].height);
			});
		}
		public void InitializeLanguages()
		{
			var dropdown = Option_Language.transform.Find("Dropdown").GetComponent<Dropdown>();
			dropdown.ClearOptions();
			var options = new List<string>();
			var selectedIndex = 0;
			// The dropdown index is used as the LanguageType integer in both directions, which
			// holds while the enum values run 0, 1, 2 and so on in order.
			foreach (LanguageType value in Enum.GetValues(typeof(LanguageType)))
			{
				var name = value.ToString();
				options.Add(name);
				if (Game.Interface.GetModel<ConfigModel>().Language == (int)value)
				{
					selectedIndex = (int)value;
				}
			}
			dropdown.AddOptions(options);
			// Assigned before the listener is added, so opening the panel does not send
			// Command_ChangeLanguage.
			dropdown.value = selectedIndex;
			dropdown.RefreshShownValue();
			dropdown.onValueChanged.AddListener((v) =>
			{
				Game.Interface.SendCommand(new Command_ChangeLanguage() { LanguageType = v });
			});
		}
		public void SwitchTag()
		{
			// Setting isOn to true raises that toggle's onValueChanged, which runs the tab
			// listener and swaps the visible rows.
			mToggles[mCurTagIndex].isOn = true;
		}
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Unsubscribes first, so a second Exit press cannot call CloseSelf again.
			mControls.UI.Exit.performed -= OnExitPerformed;
			CloseSelf();
		}
		private void OnUpPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Stops at the first tab instead of wrapping around.
			if (mCurTagIndex <= 0)
			{
				return;
			}
			mCurTagIndex--;
			SwitchTag();
		}
		private void OnDownPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Stops at the last tab (index 3 with four toggles) instead of wrapping around.
			if (mCurTagIndex >= mToggles.Count - 1)
			{
				return;
			}
			mCurTagIndex++;
			SwitchTag();
		}
        /// <summary>
        /// Drops the references to serialized components; assigning mData = null also clears
        /// mUIData through the setter.
        /// </summary>
        protected override void ClearUIComponents()
        {
            
			ItemShortcutBar = null;
            text_BagTile = null;
            toggle_Game = null;
            toggle_Display = null;
            toggle_Audio = null;
            toggle_GamePlay = null;
            Pin_OptionMenu = null;
            Option_Save = null;
            Option_ExitToMenu = null;
            Option_ExitToDeskTop = null;
            Option_Music = null;
            Slider = null;
            Option_Sound = null;
            Option_Fullscreen = null;
            Option_Resolution = null;
            Option_Language = null;
            Option_EffectTipsStrength = null;
            Option_AutoRun = null;
            Option_AutoSave = null;
            Option_DayLength = null;
            Option_24HourClock = null;
            btn_Back = null;
            mData = null;
        }
    }
}
