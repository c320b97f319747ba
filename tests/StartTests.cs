/*
 * Drives the title screen, the new-character screen, the load list, settings and the quit flow
 * with clicks and simulated key presses, then checks panels, save files, game-state flags and the
 * config model. Each test begins with StartGame or NewGame from the GameTest base. Restart tears
 * down the engine, the architecture and the global event registrations and starts again, so a test
 * can check what was kept on disk or in player prefs. The helpers share no state: Key presses and
 * releases one key, Flag and FlagF read game-state flags through a query, and ShowFirstSave walks
 * from the title to the info of the first save slot.
 */
using System;
using System.IO;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Torvibex.Tests
{
    public class StartTests : GameTest
    {
        /// <summary>
        /// Holds the key for one Dt step, releases it, then runs 0.2 more of frames, so the press
        /// and the release each get frames of their own before the caller's next step.
        /// </summary>
        static void Key(string name)
        {
            HostInput.SetKey(name, true);
            Frames(Dt);
            HostInput.SetKey(name, false);
            Frames(0.2f);
        }

        /// <summary>The program started again on the same save folder.</summary>
        static void Restart()
        {
            // The order matters: the engine and architecture are torn down, then the global event
            // system is cleared, and StartGame runs last so its registrations are the only ones
            // left. Without the Clear, handlers registered in the first run would still receive
            // events.
            Engine.Reset();
            Game.ResetArchitecture();
            TypeEventSystem.Global.Clear();
            StartGame();
        }

        /// <summary>
        /// Needs a running game, where the Esc menu panel is open; the settings panel returned is
        /// the one the Setting button opened.
        /// </summary>
        static UISettingPanel OpenSettingsInGame()
        {
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Setting);
            return UIKit.GetPanel<UISettingPanel>();
        }

        /// <summary>
        /// Both read a game-state flag by key through a query; the type argument picks how the flag
        /// is read, string for names and scene names, float for the saved position.
        /// </summary>
        static string Flag(string key) => Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = key });
        static float FlagF(string key) => Game.Interface.SendQuery(new Query_GetGameStateFlag<float> { Key = key });

        /// <summary>Any key, then the load list and the info of its first slot.</summary>
        static SaveDataInfo ShowFirstSave(UIHomePanel home)
        {
            Key("space");
            Click(home.btn_LoadGame);
            // The slot is child 0 of the scroll view content, so with several saves this shows
            // whichever slot the list put first.
            Click(home.sv_Load.content.GetChild(0).GetComponent<btn_SaveSlot>().SelfButton);
            return home.Pin_SaveDataInfo.GetComponentInChildren<SaveDataInfo>();
        }

        [Fact]
        public void AnyKeyOnTheTitleFadesInTheMenu()
        {
            StartGame();
            var home = UIKit.GetPanel<UIHomePanel>();
            var menu = home.cg_All.GetComponent<CanvasGroup>();
            // Before any key the menu's canvas group is fully transparent; after the key and 1.5
            // of frames it is fully opaque and the title text has faded to zero alpha.
            Assert.Equal(0, menu.alpha);
            Key("space");
            Frames(1.5f);
            Assert.Equal(1, menu.alpha);
            Assert.Equal(0, home.text_StartTitle.color.a);
        }

        [Fact]
        public void NewGameWritesASaveAndWakesInTheRoom()
        {
            StartGame();
            Click(UIKit.GetPanel<UIHomePanel>().btn_NewGame);
            var panel = UIKit.GetPanel<UINewCharacterPanel>();
            Click(panel.toggle_Hair);
            var hair = panel.Pin_OptionMenu.GetComponentInChildren<SkinMenu>();
            // Picks the second hair option and the third colour. Config row 10001, read next,
            // lists each menu's options as a comma-separated string, so indexes 1 and 2 of those
            // strings are the values the saved look must hold.
            Click(hair.sv_Skin.content.GetChild(1).GetComponent<Button>());
            Click(panel.Pin_OptionMenu.GetComponentInChildren<ColorMenu>().sv_Color.content.GetChild(2).GetComponent<Button>());
            var picked = Game.Interface.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu.DataMap[10001].CharacterCustom;
            panel.if_PlayerName.text = "Alice";
            Click(panel.btn_Start);
            Frames(8f);

            // The checks run only after 8 of frames, by which time exactly one save file must
            // exist and the room must be the last scene.
            Assert.Single(SaveFiles());
            Assert.Equal("Room", Flag(ConfigModel.Flag_PlayerModel_LastSceneName));
            Assert.Equal("Alice", Flag(ConfigModel.Flag_PlayerModel_Name));
            var looks = Game.Interface.SendQuery(new Query_GetCharacterCustomData());
            // Example: if the hair options were "a,b,c", child 1 was clicked, so the look stored
            // under the hair path must be "b"; the colour row's path holds two comma-separated
            // keys and only the second is the key looked up.
            Assert.Equal(picked[0].Options.Split(',')[1], looks[picked[0].Path]);
            Assert.Equal(picked[1].Options.Split(',')[2], looks[picked[1].Path.Split(',')[1]]);
            Assert.NotNull(Player.Instance);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
            Assert.NotNull(UIKit.GetPanel<UITipsPop>());
            // Time must be switched on once the room is entered, and DayTime must grow over one
            // more of frames.
            var date = System<DateSystem>();
            float before = date.DayTime;
            Frames(1f);
            Assert.True(date.TimeSwitch && date.DayTime > before);
        }

        [Fact]
        public void NewGameRefusesAnEmptyNameAndTrimsTheName()
        {
            StartGame();
            Click(UIKit.GetPanel<UIHomePanel>().btn_NewGame);
            var panel = UIKit.GetPanel<UINewCharacterPanel>();
            // Start with an empty name keeps the panel open and creates no Saves folder.
            Click(panel.btn_Start);
            Frames(1f);
            Assert.NotNull(UIKit.GetPanel<UINewCharacterPanel>());
            Assert.False(Directory.Exists(Path.Combine(SaveFolder, "Saves")));

            // The name field drops digits and punctuation, so "Al1ce_!" becomes "Alce", and caps
            // the length: 30 Latin letters keep 20, while 12 copies of a Chinese character keep
            // 10.
            panel.if_PlayerName.text = "Al1ce_!";
            Assert.Equal("Alce", panel.if_PlayerName.text);
            panel.if_PlayerName.text = new string('a', 30);
            Assert.Equal(20, panel.if_PlayerName.text.Length);
            panel.if_PlayerName.text = new string('测', 12);
            Assert.Equal(10, panel.if_PlayerName.text.Length);
            Key("escape");
            Assert.Null(UIKit.GetPanel<UINewCharacterPanel>());
        }

        [Fact]
        public void LoadGameEntersTheSavedSceneAtTheSavedPosition()
        {
            NewGame("Alice");
            SaveFiles();
            Restart();
            var info = ShowFirstSave(UIKit.GetPanel<UIHomePanel>());
            Assert.Equal("Alice", info.text_PlayerName.text);
            Click(info.btn_Enter);
            Frames(3f);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
            // Entering the slot puts the player back at the position stored in the save, (5, -1.5,
            // 0) here.
            Assert.Equal(new Vector3(5f, -1.5f, 0), Player.Instance.transform.position);
            Assert.Equal("Alice", Flag(ConfigModel.Flag_PlayerModel_Name));
        }

        [Fact]
        public void LoadMenuWithoutSavesShowsNoDataAndEscapeReturns()
        {
            StartGame();
            var home = UIKit.GetPanel<UIHomePanel>();
            Key("space");
            Click(home.btn_LoadGame);
            Assert.True(home.text_NoData.gameObject.activeInHierarchy);
            Assert.Equal(0, home.sv_Load.content.childCount);
            Key("escape");
            Assert.True(home.MainMenu.gameObject.activeInHierarchy);
            Assert.False(home.LoadMenu.gameObject.activeSelf);
        }

        [Fact]
        public void DeleteSaveAsksThenRemovesTheFile()
        {
            NewGame("Alice");
            var file = SaveFiles().Single();
            Restart();
            var home = UIKit.GetPanel<UIHomePanel>();
            // Delete opens a confirm panel; Cancel must leave the file in place.
            Click(ShowFirstSave(home).btn_Delete);
            Click(UIKit.GetPanel<UICommonConfirmPanel>().btn_Cancel);
            Assert.True(File.Exists(file));

            Click(home.Pin_SaveDataInfo.GetComponentInChildren<SaveDataInfo>().btn_Delete);
            // Only Enter removes the file, after which the list is empty and the no-data text
            // shows again.
            Click(UIKit.GetPanel<UICommonConfirmPanel>().btn_Enter);
            Assert.False(File.Exists(file));
            Assert.Equal(0, home.sv_Load.content.childCount);
            Assert.True(home.text_NoData.gameObject.activeInHierarchy);
        }

        [Fact]
        public void SaveFromTheInGameSettingsKeepsThePosition()
        {
            NewGame("Alice");
            var first = SaveFiles().Single();
            // The position is set directly before saving, so a saved X and Y of 2 and 3 can only
            // have come from this save.
            Player.Instance.transform.position = new Vector3(2f, 3f, 0);
            var settings = OpenSettingsInGame();
            Assert.True(settings.Option_Save.gameObject.activeInHierarchy);
            Click(settings.Option_Save);
            Assert.Equal("Save succeed!", UIKit.GetPanel<UICommonConfirmPanel>().text_Tips.text);
            // A save writes a file of a new name and removes the old one, so the wait ends once
            // the first file is gone and exactly one remains, or after ten seconds.
            global::System.Threading.SpinWait.SpinUntil(() => !File.Exists(first) && SaveFiles().Length == 1, 10000);

            Restart();
            // After Restart the save is applied through SaveSystem instead of the load menu, and
            // the position flags must hold the saved values.
            System<SaveSystem>().GetSaveDatas(out var saves);
            System<SaveSystem>().ApplySaveData(saves.Single());
            Assert.Equal(2f, FlagF(ConfigModel.Flag_PlayerModel_CurrutScenePositionX));
            Assert.Equal(3f, FlagF(ConfigModel.Flag_PlayerModel_CurrutScenePositionY));
        }

        [Fact]
        public void SettingsAreKeptInPlayerPrefs()
        {
            StartGame();
            Click(UIKit.GetPanel<UIHomePanel>().btn_Settings);
            var settings = UIKit.GetPanel<UISettingPanel>();
            // Opened from the title, the Save and Exit-to-menu options are hidden and only
            // Exit-to-desktop shows.
            Assert.False(settings.Option_Save.gameObject.activeInHierarchy);
            Assert.False(settings.Option_ExitToMenu.gameObject.activeInHierarchy);
            Assert.True(settings.Option_ExitToDeskTop.gameObject.activeInHierarchy);

            Click(settings.toggle_Audio);
            // Each Down button lowers its option by one step; music ends at 99 and auto-save at 0,
            // as checked after Restart.
            Click(settings.Option_Music.transform.Find("btn_Down").GetComponent<Button>());
            Click(settings.toggle_GamePlay);
            Click(settings.Option_AutoSave.transform.Find("btn_Down").GetComponent<Button>());
            Click(settings.toggle_Display);
            var resolutions = settings.Option_Resolution.GetComponentInChildren<Dropdown>();
            Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, resolutions.options.Select(o => o.text));
            // Dropdown List is the child the dropdown shows once clicked; resolution item 0 is
            // 1280x720, and language item 1 is stored as Language 1.
            Click(resolutions);
            Click(resolutions.transform.Find("Dropdown List").GetChild(0).GetComponent<Button>());
            var language = settings.Option_Language.GetComponentInChildren<Dropdown>();
            Click(language);
            Click(language.transform.Find("Dropdown List").GetChild(1).GetComponent<Button>());
            Key("escape");
            Assert.Null(UIKit.GetPanel<UISettingPanel>());

            // Restart builds the ConfigModel again, so the values read back must have been kept in
            // player prefs, and the screen width shows the resolution was applied again at start.
            Restart();
            var config = Model<ConfigModel>();
            Assert.Equal((99, 0, 1280, 720, 1), (config.MusicValue, config.AutoSave, config.ResolutionsWidth, config.ResolutionsHeight, config.Language));
            Assert.Equal(1280, Screen.width);
        }

        [Fact]
        public void ExitToTitleLeavesTheRoom()
        {
            NewGame("Alice");
            // Exiting to the title must remove the player, so Player.Instance is null afterward.
            Click(OpenSettingsInGame().Option_ExitToMenu);
            Frames(2f);
            Assert.NotNull(UIKit.GetPanel<UIHomePanel>());
            Assert.Null(UIKit.GetPanel<UIEscMenuPanel>());
            Assert.Null(Player.Instance);
        }

        [Fact]
        public void QuitAsksThenEndsTheGame()
        {
            StartGame();
            var home = UIKit.GetPanel<UIHomePanel>();
            Click(home.btn_Exit);
            // Escape closes the quit dialog without quitting; only the dialog's Quit button sets
            // Engine.QuitRequested.
            Key("escape");
            Assert.Null(UIKit.GetPanel<UIQuitGamePanel>());
            Assert.False(Engine.QuitRequested);
            Click(home.btn_Exit);
            Click(UIKit.GetPanel<UIQuitGamePanel>().btn_Quit);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void LinkButtonsOpenTheirUrls()
        {
            StartGame();
            var home = UIKit.GetPanel<UIHomePanel>();
            var urls = Model<ConfigModel>().GetTable().TBCommon.DataMap;
            // Console output is captured while the four link buttons are clicked and restored in
            // finally even if a click throws; each button must log OpenURL followed by the URL of
            // its TBCommon row.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                Click(home.btn_Bluesky);
                Click(home.btn_Discord);
                Click(home.btn_Twitter);
                Click(home.btn_Feedback);
            }
            finally { Console.SetOut(console); }
            foreach (var key in new[] { "URL_Bluesky", "URL_Discord", "URL_Twitter", "URL_Feedback" })
                Assert.Contains("OpenURL: " + urls[key].Value, log.ToString());
        }
    }
}
