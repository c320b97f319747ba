/*
 * Holds the player's saved progress as plain public collections: quests, the daily quest pool,
 * containers, inventory lists grouped under string keys, farms, decorations, gift and quest-unlock
 * records, and four generic state dictionaries keyed by flag name. The typed properties read fixed
 * ConfigModel flag keys out of IntStates or FloatStates and fall back to 0 when the key is absent.
 * OnInit is empty, so every collection starts empty until something writes to it.
 */
using QFramework;
using System.Collections.Generic;

namespace Torvibex
{
    /// <summary>
    /// 角色数据
    /// </summary>
    public class PlayerModel : AbstractModel
    {
        // 任务
        public List<QuestData> QuestDatas = new List<QuestData>();

        // NPC 今/每日任务 列表
        public List<DailyQuestData> DailyQuestPool = new List<DailyQuestData>();

        // 容器
        public List<ContainerData> ContainerDataList = new List<ContainerData>();

        // 背包
        public Dictionary<string, List<InventoryItemData>> InventoryItemDataDic = new Dictionary<string, List<InventoryItemData>>();

        // 农场
        public Dictionary<string, FarmData> FarmDatas = new Dictionary<string, FarmData>();

        // 装饰
        public List<DecorationData> mDecorationDatas = new List<DecorationData>();



        /// <summary>
        /// The coin total is read-only here and changes only when IntStates is written under
        /// Flag_PlayerModel_Coin. A save without that key reads as 0 rather than throwing.
        /// </summary>
        public int Coin
        {
            get
            {
                if (!IntStates.ContainsKey(ConfigModel.Flag_PlayerModel_Coin))
                {
                    return 0;
                }
                return IntStates[ConfigModel.Flag_PlayerModel_Coin];
            }
        }
        /// <summary>
        /// Each float stat below follows the same pattern as Coin, but against FloatStates. A
        /// missing key reads as 0, so an unset maximum STM also reads 0.
        /// </summary>
        public float PlayerCurSTM
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerCurSTM))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerCurSTM];
            }
        }
        public float PlayerMaxSTM
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerMaxSTM))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerMaxSTM];
            }
        }
        public float PlayerEncounterBattleChangeValue
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue];
            }
        }
        public float PlayerKeepRecoverSTMValue
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue];
            }
        }
        public float PlayerWorkSpeedUpValue
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue];
            }
        }
        public float PlayerMoveSpeedUpValue
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue];
            }
        }
        public float PlayerSTMExpendDerateValue
        {
            get
            {
                if (!FloatStates.ContainsKey(ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue))
                {
                    return 0;
                }
                return FloatStates[ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue];
            }
        }

        // 档案
        public Dictionary<string, bool> BoolStates = new Dictionary<string, bool>();
        public Dictionary<string, int> IntStates = new Dictionary<string, int>();
        public Dictionary<string, string> StringStates = new Dictionary<string, string>();
        public Dictionary<string, float> FloatStates = new Dictionary<string, float>();

        // 每日好礼

        public List<int> DailyGiftRecord = new List<int>();

        // 已经领取过解锁任务接取
        public List<int> QuestAcceptLockRecord = new List<int>();

        /// <summary>
        /// Left empty because the field initializers already create every collection.
        /// </summary>
        protected override void OnInit()
        {

        }

    }
}
