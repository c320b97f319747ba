/*
 * Holds the player's settings, the loaded config tables, and shared string keys and tuning
 * constants. OnInit builds the Tables from text assets loaded through ResLoader and parsed with
 * SimpleJSON. It then reads each setting from PlayerPrefs, falling back to a default when the key
 * is absent, and pushes the music and sound levels into AudioKit. Each Set or Switch method
 * updates its public field and applies it where it has a runtime effect (screen mode, resolution
 * or volume), then writes it to PlayerPrefs and saves at once. Writing the public fields directly
 * skips both the runtime effect and persistence.
 */
using cfg;
using Newtonsoft.Json;
using QFramework;
using UnityEngine;

public class ConfigModel : AbstractModel
{
    /// <summary>
    /// Assigned once in OnInit and handed out by GetTable; it stays null if GetTable is called
    /// before the model has initialized.
    /// </summary>
    private Tables mTables;

    /// <summary>
    /// Stored as 0 or 1 rather than bool because PlayerPrefs only holds int, float and string; with
    /// no saved key it starts from the window's current mode.
    /// </summary>
    public int FullScreen;
    /// <summary>
    /// The default of 1920x1080 is only stored here; OnInit does not call Screen.SetResolution, so
    /// it takes effect once SwitchFullScreen or SetResolutions runs.
    /// </summary>
    public int ResolutionsWidth;
    public int ResolutionsHeight;

    /// <summary>
    /// Plain index with default 0; SetLanguageValue only stores and saves it, and nothing in this
    /// class reloads text.
    /// </summary>
    public int Language;
    /// <summary>
    /// Whole-number levels out of 100, with 100 as default; they reach AudioKit divided by 100, so
    /// 75 becomes 0.75.
    /// </summary>
    public int MusicValue;
    public int SoundValue;

    /// <summary>
    /// 0/1 flag flipped by SwitchAutoRun, off by default.
    /// </summary>
    public int AutoRun;

    /// <summary>
    /// Float setting with a default of 45f*60 = 2700; it is read with GetFloat, so it must be
    /// written with SetFloat to round-trip.
    /// </summary>
    public float DayLength;

    /// <summary>
    /// 0/1 flag, on by default, flipped by Switch24HourColck; the spelling is part of the
    /// PlayerPrefs key, so renaming the key string would lose saved values.
    /// </summary>
    public int _24HourColck;

    /// <summary>
    /// Default 5; SetEffectTipsStrength stores any int with no range check.
    /// </summary>
    public int EffectTipsStrength;
    /// <summary>
    /// 0/1 flag, on by default, flipped by SwitchAutoSave.
    /// </summary>
    public int AutoSave;

    /// <summary>
    /// Identifier strings for item containers; each value matches its field suffix exactly.
    /// </summary>
    public static readonly string ContainerDataID_Bag="Bag";
    public static readonly string ContainerDataID_ShortcutBar="ShortcutBar";
    public static readonly string ContainerDataID_Pointer="Pointer";
    public static readonly string ContainerDataID_Simulate="Simulate";
    public static readonly string ContainerDataID_Scene="Scene";

    #region 引导标题
    /// <summary>
    /// Guide title keys, each equal to its field suffix.
    /// </summary>
    public static readonly string GuidTitle_Construction = "Construction";
    public static readonly string GuidTitle_Pet = "Pet";
    public static readonly string GuidTitle_Inventory = "Inventory";
    public static readonly string GuidTitle_Tile = "Tile";
    public static readonly string GuidTitle_Decoration = "Decoration";
    #endregion

    #region 基础图块名称

    /// <summary>
    /// Base tile names; note that BaseTileName_Tunnel holds the plural "Tunnels", so it does not
    /// follow the field name the way the others do.
    /// </summary>
    public static readonly string BaseTileName_SecondHighland = "SecondHighland";
    public static readonly string BaseTileName_Highland = "Highland";
    public static readonly string BaseTileName_Ground = "Ground";
    public static readonly string BaseTileName_Water = "Water";
    public static readonly string BaseTileName_Tunnel = "Tunnels";
    public static readonly string BaseTileName_Pavage = "Pavage";
    public static readonly string BaseTileName_Soil = "Soil";

    #endregion

    /// <summary>
    /// Level cap for pets, held as a static value alongside the other Pet_ limits further down.
    /// </summary>
    public static readonly int Pet_MaxLevel = 99;

    /// <summary>
    /// Order matters here: the volume fields must be read from PlayerPrefs before they are pushed
    /// into AudioKit at the end.
    /// </summary>
    protected override void OnInit()
    {
        // Tables receives a loader delegate that maps a file name to parsed JSON; each call
        // allocates a new ResLoader and synchronously loads a TextAsset of that name, then parses
        // its text.
        mTables = new Tables(file => SimpleJSON.JSON.Parse(ResLoader.Allocate().LoadSync<TextAsset>(file).text));

        // HasKey is checked because GetInt returns 0 for a missing key, and 0 is a valid stored
        // value; without the check, defaults such as 1920 or 100 could never apply.
        FullScreen = PlayerPrefs.HasKey("FullScreen") ? PlayerPrefs.GetInt("FullScreen") : (Screen.fullScreen ? 1 : 0);
        ResolutionsWidth = PlayerPrefs.HasKey("ResolutionsWidth") ? PlayerPrefs.GetInt("ResolutionsWidth") : 1920;
        ResolutionsHeight = PlayerPrefs.HasKey("ResolutionsHeight") ? PlayerPrefs.GetInt("ResolutionsHeight") : 1080;

        Language = PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetInt("Language") : 0;
        MusicValue = PlayerPrefs.HasKey("MusicValue") ? PlayerPrefs.GetInt("MusicValue") : 100;
        SoundValue = PlayerPrefs.HasKey("SoundValue") ? PlayerPrefs.GetInt("SoundValue") : 100;

        AutoRun = PlayerPrefs.HasKey("AutoRun") ? PlayerPrefs.GetInt("AutoRun") : 0;

        // DayLength is the only float setting, so it uses GetFloat; with no key it is 2700.
        DayLength = PlayerPrefs.HasKey("DayLength") ? PlayerPrefs.GetFloat("DayLength") : 45f*60;

        _24HourColck = PlayerPrefs.HasKey("_24HourColck") ? PlayerPrefs.GetInt("_24HourColck") : 1;

        EffectTipsStrength= PlayerPrefs.HasKey("EffectTipsStrength") ? PlayerPrefs.GetInt("EffectTipsStrength") : 5;

        AutoSave=PlayerPrefs.HasKey("AutoSave") ? PlayerPrefs.GetInt("AutoSave") : 1;

        // Division by 100f keeps the result a float; 80 gives 0.8, while integer division would
        // give 0 for anything under 100.
        AudioKit.Settings.MusicVolume.Value=MusicValue/100f;
        AudioKit.Settings.SoundVolume.Value=SoundValue/100f;
    }

    /// <summary>
    /// Returns the same instance every call, so callers share one set of tables.
    /// </summary>
    public Tables GetTable()
    {
        return mTables;
    }

    /// <summary>
    /// The new value is derived from the real Screen.fullScreen rather than the FullScreen field,
    /// so it always flips relative to the actual window; for example windowed gives 1. The stored
    /// width and height are reapplied along with the new mode.
    /// </summary>
    public void SwitchFullScreen()
    {
        FullScreen = Screen.fullScreen ? 0 : 1;
        Screen.SetResolution(ResolutionsWidth, ResolutionsHeight, FullScreen == 0 ? false : true);
        PlayerPrefs.SetInt("FullScreen", FullScreen);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// No validation is done on Width or Height; the current FullScreen flag is kept when the new
    /// size is applied and both dimensions are saved.
    /// </summary>
    public void SetResolutions(int Width,int Height)
    {
        ResolutionsWidth=Width;
        ResolutionsHeight=Height;
        Screen.SetResolution(ResolutionsWidth, ResolutionsHeight, FullScreen == 0 ? false : true);
        PlayerPrefs.SetInt("ResolutionsWidth", ResolutionsWidth);
        PlayerPrefs.SetInt("ResolutionsHeight", ResolutionsHeight);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Any stored value other than 1, including an unexpected 2, becomes 1; only 1 becomes 0.
    /// </summary>
    public void SwitchAutoRun()
    {
        AutoRun = AutoRun==1?0:1;
        PlayerPrefs.SetInt("AutoRun", AutoRun);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same flip rule as SwitchAutoRun: 1 becomes 0 and anything else becomes 1.
    /// </summary>
    public void Switch24HourColck()
    {
        _24HourColck=_24HourColck==1?0:1;
        PlayerPrefs.SetInt("_24HourColck", _24HourColck);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// AudioKit is updated before the field and prefs, so a value of 50 is heard at 0.5 immediately
    /// and stored as 50.
    /// </summary>
    public void SetMusicValue(int value)
    {
        AudioKit.Settings.MusicVolume.Value=value/100f;
        MusicValue = value;
        PlayerPrefs.SetInt("MusicValue", MusicValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Mirrors SetMusicValue for the sound channel; 30 becomes 0.3.
    /// </summary>
    public void SetSoundValue(int value)
    {
        AudioKit.Settings.SoundVolume.Value=value/100f;
        SoundValue=value;
        PlayerPrefs.SetInt("SoundValue", SoundValue);
        PlayerPrefs.Save();
    }

    public void SetLanguageValue(int value)
    {
        Language=value;
       
        PlayerPrefs.SetInt("Language", Language);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores the value as given, with no clamping, and saves immediately.
    /// </summary>
    public void SetEffectTipsStrength(int value)
    {
        EffectTipsStrength=value;
      
        PlayerPrefs.SetInt("EffectTipsStrength", EffectTipsStrength);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same flip rule as the other switches; it only records the preference and starts no saving
    /// itself.
    /// </summary>
    public void SwitchAutoSave()
    {
        AutoSave=AutoSave==1?0:1;
        PlayerPrefs.SetInt("AutoSave", AutoSave);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 精灵纹理
    /// </summary>

    public static readonly string SpriteAtlas_Effect = "Effect";
    /// <summary>
    /// Atlas name strings; each value equals its field suffix after SpriteAtlas_.
    /// </summary>
    public static readonly string SpriteAtlas_Icon = "Icon";
    public static readonly string SpriteAtlas_UI_BeiJing = "UI_BeiJing";
    public static readonly string SpriteAtlas_UI_ChangKu = "UI_ChangKu";
    public static readonly string SpriteAtlas_UI_ChongWu = "UI_ChongWu";
    public static readonly string SpriteAtlas_UI_Common = "UI_Common";
    public static readonly string SpriteAtlas_UI_JianZao = "UI_JianZao";
    public static readonly string SpriteAtlas_UI_KaiShi = "UI_KaiShi";
    public static readonly string SpriteAtlas_UI_Other = "UI_Other";
    public static readonly string SpriteAtlas_UI_Pad = "UI_Pad";
    public static readonly string SpriteAtlas_UI_RenWu = "UI_RenWu";
    public static readonly string SpriteAtlas_UI_HuanZhuang = "UI_HuanZhuang";
    public static readonly string SpriteAtlas_UI_DiTu = "UI_DiTu";
    public static readonly string SpriteAtlas_UI_ShangDian = "UI_ShangDian";
    public static readonly string SpriteAtlas_UI_TuJian = "UI_TuJian";
    public static readonly string SpriteAtlas_UI_XueFen = "UI_XueFen";
    public static readonly string SpriteAtlas_World = "World";

    /// <summary>
    /// 交互图标
    /// </summary>
    public static readonly string InteractTipsIcon_Interact = "UI_Common_ButtonTips_Space";

    /// <summary>
    /// Icon names follow the pattern UI_Common_ButtonTips_ plus a key label: C for cancel, E for
    /// details, Space for interact.
    /// </summary>
    public static readonly string InteractTipsIcon_Cancel = "UI_Common_ButtonTips_C";

    public static readonly string InteractTipsIcon_Details = "UI_Common_ButtonTips_E";

    /// <summary>
    /// 角色负重值阈值
    /// </summary>
    public static readonly float PlayerAttr_OverWeightThreshold = 0.9f;

    /// <summary>
    /// 角色行走速度
    /// </summary>
    public static readonly float PlayerAttr_WalkSpeed = 2.5f;

    /// <summary>
    /// 角色跑步速度
    /// </summary>
    public static readonly float PlayerAttr_SprintSpeed = 4.5f;

    /// <summary>
    /// 角色跑步需要体力最小阈值
    /// </summary>
    public static readonly float PlayerAttr_SprintSTMThreshold = 0.25f;

    /// <summary>
    /// 角色跑步时体力消耗量
    /// </summary>
    public static readonly float PlayerAttr_SprintSTMCost = 1f;
    /// <summary>
    /// 角色跑步时体力消耗间隔
    /// </summary>
    public static readonly float PlayerAttr_SprintSTMCostInterval = 3f;
    /// <summary>
    /// 角色静止时体力回复量
    /// </summary>
    public static readonly float PlayerAttr_IdleSTMRecover = 1f;
    /// <summary>
    /// 角色静止时体力回复间隔
    /// </summary>
    public static readonly float PlayerAttr_IdleSTMRecoverInterval = 10f;


    /// <summary>
    /// 最大宠物盒标签数
    /// </summary>
    public static readonly int Pet_MaxBoxTagCount = 6;

    /// <summary>
    /// 宠物队伍最大个数
    /// </summary>
    public static readonly int Pet_MaxTeamCount = 6;

    /// <summary>
    /// 宠物盒最大个数
    /// </summary>
   public static readonly int Pet_MaxBoxCount = 30;

    /// <summary>
    /// 基础工作数量
    /// </summary>
    public static readonly int Pet_BaseWorkingCount = 6;

    /// <summary>
    /// 淘汰赛入围分数
    /// </summary>
    public static readonly int EliminationScoreThreshold = 1000;

    #region 存档字典键值
    /// <summary>
    /// 玩家数据模型相关字段【玩家相关数据】
    /// </summary>
    public static readonly string Flag_PlayerModel_Coin = "PlayerModel_Coin";
    /// <summary>
    /// Save dictionary keys; every value equals its field name with the leading "Flag_" removed, so
    /// a new key should keep that pattern.
    /// </summary>
    public static readonly string Flag_PlayerModel_Name = "PlayerModel_Name";
    public static readonly string Flag_PlayerModel_CustomParameter = "PlayerModel_CustomParameter";

    public static readonly string Flag_PlayerModel_LastSceneName = "PlayerModel_LastSceneName";
    public static readonly string Flag_PlayerModel_LastRoomName = "PlayerModel_LastRoomName";
    /// <summary>
    /// The current position is saved as two separate keys, one per axis, so both must be written
    /// and read together.
    /// </summary>
    public static readonly string Flag_PlayerModel_CurrutScenePositionX = "PlayerModel_CurrutScenePositionX";
    public static readonly string Flag_PlayerModel_CurrutScenePositionY = "PlayerModel_CurrutScenePositionY";
    public static readonly string Flag_PlayerModel_IntoConstructionID = "PlayerModel_IntoConstructionID";

    public static readonly string Flag_PlayerModel_PlayerCurSTM = "PlayerModel_PlayerCurSTM";
    public static readonly string Flag_PlayerModel_PlayerMaxSTM = "PlayerModel_PlayerMaxSTM";
    public static readonly string Flag_PlayerModel_PlayerKeepRecoverSTMValue = "PlayerModel_PlayerKeepRecoverSTMValue";
    public static readonly string Flag_PlayerModel_PlayerSTMExpendDerateValue = "PlayerModel_PlayerSTMExpendDerateValue";
    public static readonly string Flag_PlayerModel_PlayerEncounterBattleChangeValue = "PlayerModel_PlayerEncounterBattleChangeValue";
    public static readonly string Flag_PlayerModel_PlayerMoveSpeedUpValue = "PlayerModel_PlayerMoveSpeedUpValue";
    public static readonly string Flag_PlayerModel_PlayerWorkSpeedUpValue = "PlayerModel_PlayerWorkSpeedUpValue";
    public static readonly string Flag_PlayerModel_PetGetExpUpValue = "PlayerModel_PetGetExpUpValue";
    public static readonly string Flag_PlayerModel_MainAdversaryPetID = "PlayerModel_MainAdversaryPetID";

    public static readonly string Flag_PlayerModel_PlayerHouseLevel = "PlayerModel_PlayerHouseLevel";
    public static readonly string Flag_PlayerModel_PlayerBagMaxWeight = "PlayerModel_PlayerBagMaxWeight";

    public static readonly string Flag_PlayerModel_PlayerPointRaceScore = "PlayerModel_PlayerPointRaceScore";
    public static readonly string Flag_PlayerModel_PlayerDailyPointRaceCount = "PlayerModel_PlayerDailyPointRaceCount";
    public static readonly string Flag_PlayerModel_PlayerLastPointRaceNPCID = "PlayerModel_PlayerLastPointRaceNPCID";
    public static readonly string Flag_PlayerModel_EliminationRaceRank = "PlayerModel_EliminationRaceRank";

    public static readonly string Flag_PlayerModel_RaceStatus = "PlayerModel_RaceStatus";

    public static readonly string Flag_PlayerModel_EnemyEncounterRecord = "PlayerModel_EnemyEncounterRecord";
    public static readonly string Flag_PlayerModel_NpcFeel = "PlayerModel_NpcFeel";

    public static readonly string Flag_PlayerModel_ConstructionLock = "PlayerModel_ConstructionLock";

    /// <summary>
    /// The lock keys come in pairs, a record key and a matching _Count key, for crafts, items, pets
    /// and skills.
    /// </summary>
    public static readonly string Flag_PlayerModel_CraftLock = "PlayerModel_CraftLock";
    public static readonly string Flag_PlayerModel_CraftLock_Count = "PlayerModel_CraftLock_Count";

    public static readonly string Flag_PlayerModel_ItemLock = "PlayerModel_ItemLock";
    public static readonly string Flag_PlayerModel_ItemLock_Count = "PlayerModel_ItemLock_Count";

    public static readonly string Flag_PlayerModel_PetLock = "PlayerModel_PetLock";
    public static readonly string Flag_PlayerModel_PetLock_Count = "PlayerModel_PetLock_Count";
    /// <summary>
    /// Pets alone carry a third lock key for element type next to the record and count keys.
    /// </summary>
    public static readonly string Flag_PlayerModel_PetLock_ElementType = "PlayerModel_PetLock_ElementType";

    public static readonly string Flag_PlayerModel_SkillLock = "PlayerModel_SkillLock";
    public static readonly string Flag_PlayerModel_SkillLock_Count = "PlayerModel_SkillLock_Count";
    public static readonly string Flag_PlayerModel_RewardRecord="PlayerModel_RewardRecord";

    public static readonly string Flag_PlayerModel_InteractDeviceRecord="PlayerModel_InteractDeviceRecord";

    public static readonly string Flag_PlayerModel_ScoreRecord = "PlayerModel_ScoreRecord"; 
    public static readonly string Flag_PlayerModel_ScoreRecord_Unlock= "PlayerModel_ScoreRecord_Unlock";

    public static readonly string Flag_PlayerModel_Dialogue_End= "PlayerModel_Dialogue_End";

    /// <summary>
    /// This key is a const rather than static readonly, so it can be used in switch case labels and
    /// attribute arguments; its value is compiled into each assembly that uses it.
    /// </summary>
    public const string Flag_PlayerModel_PlotSequenceRecord = "PlayerModel_PlotSequenceRecord";

    /// <summary>
    /// The school year value and the flag for whether it can be upgraded are stored under separate
    /// keys.
    /// </summary>
    public static readonly string Flag_PlayerModel_SchoolYear = "PlayerModel_SchoolYear";
    public static readonly string Flag_PlayerModel_SchoolYearCanUpgrade = "PlayerModel_SchoolYearCanUpgrade";

    /// <summary>
    /// Keys prefixed Temp_ are kept apart from the PlayerModel_ keys; the comments below describe
    /// them as per-encounter or daily records.
    /// </summary>
    public static readonly string Flag_Temp_CGName= "Temp_CGName";

    /// <summary>
    /// 暗色大战累计十胜次数
    /// </summary>
    public static readonly string Flag_Temp_Battle_Ten_Count= "Temp_Battle_Ten_Count";

    /// <summary>
    /// 构造体种类索引
    /// </summary>
    public static readonly string Flag_Temp_VariantIndex= "Temp_VariantIndex";

    /// <summary>
    /// 当前偶遇构造体配置ID
    /// </summary>
    public static readonly string Flag_Temp_EnemyEncounterConfigID="Temp_EnemyEncounterConfigID";

    /// <summary>
    /// 与NPC每日好感度增量记录
    /// </summary>
    public static readonly string Flag_Temp_DailyNpcFeel="Temp_DailyNpcFeel";

    #endregion

    #region 常量数据

    /// <summary>
    /// Number of daily quests, fixed at 3.
    /// </summary>
    public static readonly int DailyQuest_Count=3;


    /// <summary>
    /// Stored as a float so it can be combined with GameTime_TimeScale without casts.
    /// </summary>
    public static readonly float GameTime_AvailableTime = 86400f;

    /// <summary>
    /// 游戏时间流速
    /// </summary>
    public static readonly float GameTime_TimeScale = 4f;

    #endregion
}
