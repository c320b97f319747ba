/*
 * Runs the title screen. A title text pulses until any input arrives; the main content then fades
 * in, and its buttons open other panels, the store overlay, or links from the common config table.
 * The load menu lists saves from SaveSystem, and picking a slot shows its details with Enter and
 * Delete. Each state creates its own MainControls: one in OnInit for the first input, and another
 * each time the load menu opens, for Exit.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DG.Tweening;

namespace Torvibex
{
    public class UIHomePanelData : UIPanelData
    {
    }
    public class UIHomePanel : UIPanel
    {
        public const string Name = "UIHomePanel";

        [SerializeField] public RectTransform cg_All;
        [SerializeField] public Button btn_BattleTest;
        [SerializeField] public Button btn_Bluesky;
        [SerializeField] public Button btn_Discord;
        [SerializeField] public Button btn_Twitter;
        [SerializeField] public RectTransform MainMenu;
        [SerializeField] public Button btn_Steam;
        [SerializeField] public Button btn_NewGame;
        [SerializeField] public Button btn_LoadGame;
        [SerializeField] public Button btn_Settings;
        [SerializeField] public Button btn_Feedback;
        [SerializeField] public Button btn_Exit;
        [SerializeField] public Image LoadMenu;
        [SerializeField] public Button btn_Back;
        [SerializeField] public Text text_NoData;
        [SerializeField] public ScrollRect sv_Load;
        [SerializeField] public RectTransform Pin_SaveDataInfo;
        [SerializeField] public Text text_StartTitle;
        
        private MainControls mControls;
        
        protected override void OnInit(IUIData uiData = null)
        {
            // Loops forever, fading between visible and transparent with Yoyo; OnAnyPerformed
            // kills this tween.
            text_StartTitle.DOFade(0, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            mControls = new MainControls();
            mControls.Enable();
            // The first input of any kind reveals the menu through OnAnyPerformed.
            mControls.UI.Any.performed += OnAnyPerformed;
            mData = uiData as UIHomePanelData ?? new UIHomePanelData();
            btn_Steam.onClick.AddListener(() =>
            {
                Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/STEAM_APP_ID/Torvibex/");
            });

            btn_NewGame.onClick.AddListener(() =>
            {
                UIKit.OpenPanel<UINewCharacterPanel>();
            });
            
            btn_LoadGame.onClick.AddListener(() =>
            {
                ShowLoadMenu();
            });

            btn_Back.onClick.AddListener(() =>
            {
                ShowMainMenu();
            });
            btn_Settings.onClick.AddListener(() =>
            {
                // Settings opened from here hide the save and exit-to-menu options.
                UIKit.OpenPanel<UISettingPanel>(new UISettingPanelData
                {
                    IsShowSaveOption = false,
                    IsShowExitToMenuOption = false,
                });
            });

            // Each link is read from the table's DataMap by key when its button is clicked.
            var configCommon = Game.Interface.GetModel<ConfigModel>().GetTable().TBCommon;
            btn_Bluesky.onClick.AddListener(() =>
            {
                Application.OpenURL(configCommon.DataMap["URL_Bluesky"].Value);
            });
            btn_Discord.onClick.AddListener(() =>
            {
                Application.OpenURL(configCommon.DataMap["URL_Discord"].Value);
            });
            btn_Twitter.onClick.AddListener(() =>
            {
                Application.OpenURL(configCommon.DataMap["URL_Twitter"].Value);
            });
            btn_Feedback.onClick.AddListener(() =>
            {
                Application.OpenURL(configCommon.DataMap["URL_Feedback"].Value);
            });
            btn_Exit.onClick.AddListener(() =>
            {
                // Quitting from the title screen does not ask to save.
                UIKit.OpenPanel<UIQuitGamePanel>(new UIQuitGamePanelData
                {
                    IsNeedSaveGame = false,
                });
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
            // Disposes whichever controls instance was created last.
            if (mControls != null)
            {
                mControls.Disable();
                mControls.Dispose();
            }
        }

        /// <summary>
        /// Disables and disposes the current controls, then swaps the menus.
        /// </summary>
        public void ShowMainMenu()
        {
            mControls.Disable();
            mControls.Dispose();
            MainMenu.Show();
            LoadMenu.Hide();
        }
        
        /// <summary>
        /// Resets the view each time: the slot list and details pane are cleared, and the empty
        /// text stays shown unless saves exist. A new controls instance is created, so Exit returns
        /// to the main menu.
        /// </summary>
        public void ShowLoadMenu()
        {
            MainMenu.Hide();
            LoadMenu.Show();
            text_NoData.Show();
            sv_Load.content.DestroyChildren();
            Pin_SaveDataInfo.DestroyChildren();
            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;
            Game.Interface.GetSystem<SaveSystem>().GetSaveDatas(out List<SaveData> data);
            // With no saves, the method returns here and the empty text stays shown.
            if (data == null || data.Count <= 0)
            {
                return;
            }
            
            text_NoData.Hide();
            ResLoader resLoader = ResLoader.Allocate();
            GameObject saveSlotPrefab = resLoader.LoadSync<GameObject>("btn_SaveSlot");
            GameObject saveDataInfoPrefab = resLoader.LoadSync<GameObject>("SaveDataInfo");
            foreach (SaveData saveData in data)
            {
                // Each slot captures its own saveData, so clicks and deletes act on that slot's
                // save.
                saveSlotPrefab.InstantiateWithParent(sv_Load.content).Self(s =>
                {
                    s.GetComponent<btn_SaveSlot>().Init(saveData);
                    s.GetComponent<btn_SaveSlot>().SelfButton.onClick.AddListener(() =>
                    {
                        // Only one details view exists at a time; choosing another slot replaces
                        // it.
                        Pin_SaveDataInfo.DestroyChildren();
                        saveDataInfoPrefab.InstantiateWithParent(Pin_SaveDataInfo).Self(self =>
                        {
                            SaveDataInfo saveDataInfo = self.GetComponent<SaveDataInfo>();
                            saveDataInfo.Init(saveData);
                            saveDataInfo.btn_Enter.onClick.AddListener(() =>
                            {
                                Game.Interface.GetSystem<SaveSystem>().ApplySaveData(saveData);
                                // The save is applied before the scene is loaded from it.
                                Game.Interface.GetSystem<SceneSystem>().LoadLastSceneFromSave();
                            });
                            saveDataInfo.btn_Delete.onClick.AddListener(() =>
                            {
                                UIKit.OpenPanel<UICommonConfirmPanel>(new UICommonConfirmPanelData
                                {
                                    TipsText = "Are you sure to delete save file?".Localized(),
                                    ConfirmAction = b =>
                                    {
                                        // A false answer leaves the save and both views untouched.
                                        if (b)
                                        {
                                            Game.Interface.GetSystem<SaveSystem>().DeleteSaveData(saveData);
                                            self.DestroySelfGracefully();
                                            s.DestroySelfGracefully();
                                            // A count of one or less shows the empty text. This
                                            // also covers the removed slot still being counted if
                                            // its destruction has not taken effect yet.
                                            if (sv_Load.content.childCount <= 1)
                                            {
                                                text_NoData.Show();
                                            }
                                        }
                                    }
                                });
                            });
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Does the same as ShowMainMenu and also removes its handler first.
        /// </summary>
        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            mControls.UI.Exit.performed -= OnExitPerformed;
            mControls.Disable();
            mControls.Dispose();
            MainMenu.Show();
            LoadMenu.Hide();
        }
        
        /// <summary>
        /// Runs once: the handler removes itself and the controls are disposed.
        /// </summary>
        private void OnAnyPerformed(InputAction.CallbackContext context)
        {
            mControls.UI.Any.performed -= OnAnyPerformed;
            mControls.Disable();
            mControls.Dispose();
            // The sequence stops the pulse and shows cg_All, fades the title out over 0.25 s, then
            // raises cg_All's CanvasGroup alpha to 1 over 1 s, for 1.25 s in total.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                text_StartTitle.DOKill();
                cg_All.Show();
            });
            mySequence.Append(text_StartTitle.DOFade(0, 0.25f));
            mySequence.Append(cg_All.GetComponent<CanvasGroup>().DOFade(1, 1f));
        }

        protected override void ClearUIComponents()
        {
            cg_All = null;
            btn_BattleTest = null;
            btn_Bluesky = null;
            btn_Discord = null;
            btn_Twitter = null;
            MainMenu = null;
            btn_Steam = null;
            btn_NewGame = null;
            btn_LoadGame = null;
            btn_Settings = null;
            btn_Feedback = null;
            btn_Exit = null;
            LoadMenu = null;
            btn_Back = null;
            text_NoData = null;
            sv_Load = null;
            Pin_SaveDataInfo = null;
            text_StartTitle = null;
            
            mData = null;
        }
        
        public UIHomePanelData Data => mData;

        private UIHomePanelData mPrivateData = null;
        private UIHomePanelData mData
        {
            get => mPrivateData ?? (mPrivateData = new UIHomePanelData());
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
