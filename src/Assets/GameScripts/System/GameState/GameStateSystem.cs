/*
 * Stores the player's game state in four typed key/value tables on PlayerModel (bool, int, string
 * and float) and reports every write as a GameStateChangedEvent on the global event bus. OnInit
 * only caches the model. Init replaces all four dictionaries, so calling it discards any existing
 * state, and then writes the starting values for a new game. Each Set method adds a type default
 * for a missing key, keeps the old value, overwrites it and sends an event that fills only that
 * type's fields. The Get methods fall back to the same defaults, and the Increment methods read,
 * add and then set.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class GameStateSystem : AbstractSystem
    {

        /// <summary>
        /// Cached in OnInit. Every table read or written below lives on this model, so anything
        /// else holding PlayerModel shares the same state.
        /// </summary>
        private PlayerModel mPlayerModel;
        protected override void OnInit()
        {
            mPlayerModel = this.GetModel<PlayerModel>();
        }

        public void Init()
        {
            // Fresh dictionaries are assigned before any Set call below, so keys from earlier
            // state do not survive Init.
            mPlayerModel.BoolStates = new Dictionary<string, bool>();
            mPlayerModel.IntStates = new Dictionary<string, int>();
            mPlayerModel.StringStates = new Dictionary<string, string>();
            mPlayerModel.FloatStates = new Dictionary<string, float>();

            #region 背包
            // Each default below passes the same constant as flag and key. Each call raises its
            // own change event whose previous value is the type default, because the tables were
            // just emptied. Example: coin becomes 50 with IntValue_Prev 0.
            SetInt(ConfigModel.Flag_PlayerModel_Coin, ConfigModel.Flag_PlayerModel_Coin, 50);
            #endregion


            #region 地图位置
            SetString(ConfigModel.Flag_PlayerModel_LastSceneName, ConfigModel.Flag_PlayerModel_LastSceneName, "Room");
            SetString(ConfigModel.Flag_PlayerModel_LastRoomName, ConfigModel.Flag_PlayerModel_LastRoomName, "Station");
            SetFloat(ConfigModel.Flag_PlayerModel_CurrutScenePositionX, ConfigModel.Flag_PlayerModel_CurrutScenePositionX, 5f);
            SetFloat(ConfigModel.Flag_PlayerModel_CurrutScenePositionY, ConfigModel.Flag_PlayerModel_CurrutScenePositionY, -1.5f);
            #endregion

            #region 建筑内

            // Stored as an empty string rather than null, so GetString returns "" for this key
            // after Init, while an unknown key gives null.
            SetString(ConfigModel.Flag_PlayerModel_IntoConstructionID, ConfigModel.Flag_PlayerModel_IntoConstructionID, "");

            #endregion

            #region 体力
            // 初始化当前体力 
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerCurSTM, ConfigModel.Flag_PlayerModel_PlayerCurSTM, 100);
            // 体力
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerMaxSTM, ConfigModel.Flag_PlayerModel_PlayerMaxSTM, 100);
            #endregion

            #region 主宠物ID
            // 初始化主宠物ID
            SetInt(ConfigModel.Flag_PlayerModel_MainAdversaryPetID, ConfigModel.Flag_PlayerModel_MainAdversaryPetID, 0);
            #endregion

            #region 玩家宿舍等级
            SetInt(ConfigModel.Flag_PlayerModel_PlayerHouseLevel, ConfigModel.Flag_PlayerModel_PlayerHouseLevel, 0);
            #endregion

            #region 背包最大重量
            SetInt(ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, 100);
            #endregion

            #region 玩家学年
            // 初始化玩家学年
            SetInt(ConfigModel.Flag_PlayerModel_SchoolYear, ConfigModel.Flag_PlayerModel_SchoolYear, 1);
            // 是否可以升级学年
            SetBool(ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade, ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade, false);
            #endregion

            #region 升级加成体力恢复属性
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue, ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue, 0);
            #endregion

            #region 升级减免体力消耗属性
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue, ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue, 0);
            #endregion

            #region 升级减免寻宝自身遇敌率
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, 0);
            #endregion

            #region 升级移动速度提升百分比
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue, ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue, 0);
            #endregion

            #region 升级工作速度提升百分比
            SetFloat(ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue, ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue, 0);
            #endregion

            #region 升级宠物获得经验值提升百分比
            SetFloat(ConfigModel.Flag_PlayerModel_PetGetExpUpValue, ConfigModel.Flag_PlayerModel_PetGetExpUpValue, 0);
            #endregion

        }

        /// <summary>
        /// 布尔类型
        /// </summary>
        /// <returns></returns>
        public void SetBool(string flag, string stateKey, bool value)
        {
            // A missing key is first added as false so the previous value can be read with the
            // indexer. A first write therefore reports false as the previous value.
            if (!mPlayerModel.BoolStates.ContainsKey(stateKey))
            {
                mPlayerModel.BoolStates.Add(stateKey, false);
            }
            var prevValue = mPlayerModel.BoolStates[stateKey];
            mPlayerModel.BoolStates[stateKey] = value;

            // Sent on every call, even when the new value equals the old one. Only Flag, Key and
            // the bool fields are set; the int, string and float fields keep their defaults.
            TypeEventSystem.Global.Send(new GameStateChangedEvent()
            {
                Flag = flag,
                Key = stateKey,
                BoolValue = value,
                BoolValue_Prev = prevValue,
            });
        }

        public bool GetBool(string stateKey)
        {
            // Unknown keys read as false, the same value a first write reports as previous.
            if (!mPlayerModel.BoolStates.ContainsKey(stateKey)) return false;

            return mPlayerModel.BoolStates[stateKey];
        }

        /// <summary>
        /// 整数类型
        /// </summary>
        public void SetInt(string flag, string stateKey, int value)
        {
            // Same pattern as SetBool, with 0 as the starting value for a new key.
            if (!mPlayerModel.IntStates.ContainsKey(stateKey))
            {
                mPlayerModel.IntStates.Add(stateKey, 0);
            }
            var prevValue = mPlayerModel.IntStates[stateKey];
            mPlayerModel.IntStates[stateKey] = value;

            TypeEventSystem.Global.Send(new GameStateChangedEvent()
            {
                Flag = flag,
                Key = stateKey,
                IntValue = value,
                IntValue_Prev = prevValue,
            });
        }

        public int GetInt(string stateKey)
        {
            // Unknown keys read as 0.
            if (!mPlayerModel.IntStates.ContainsKey(stateKey)) return 0;

            return mPlayerModel.IntStates[stateKey];
        }

        public void IncrementInt(string flag, string stateKey, int amount)
        {
            // A missing key counts as 0, so on an unset key this acts like SetInt with the amount.
            // Example: coin 50 and amount 10 store 60 and send an event with IntValue 60 and
            // IntValue_Prev 50. A negative amount subtracts.
            var currentValue = GetInt(stateKey);
            SetInt(flag, stateKey, currentValue + amount);
        }

        /// <summary>
        /// 字符串类型
        /// </summary>
        /// <returns></returns>
        public void SetString(string flag, string stateKey, string value)
        {
            if (!mPlayerModel.StringStates.ContainsKey(stateKey))
            {
                // New string keys start as null, so a first write reports StringValue_Prev as
                // null.
                mPlayerModel.StringStates.Add(stateKey, null);
            }
            var prevValue = mPlayerModel.StringStates[stateKey];
            mPlayerModel.StringStates[stateKey] = value;

            TypeEventSystem.Global.Send(new GameStateChangedEvent()
            {
                Flag = flag,
                Key = stateKey,
                StringValue = value,
                StringValue_Prev = prevValue,
            });
        }

        public string GetString(string stateKey)
        {
            // Unknown keys return null, not an empty string.
            if (!mPlayerModel.StringStates.ContainsKey(stateKey)) return null;

            return mPlayerModel.StringStates[stateKey];
        }

        /// <summary>
        /// 浮点数类型
        /// </summary>
        public void SetFloat(string flag, string stateKey, float value)
        {
            if (!mPlayerModel.FloatStates.ContainsKey(stateKey))
            {
                // New float keys start at 0, which a first write reports as the previous value.
                mPlayerModel.FloatStates.Add(stateKey, 0);
            }
            var prevValue = mPlayerModel.FloatStates[stateKey];
            mPlayerModel.FloatStates[stateKey] = value;

            TypeEventSystem.Global.Send(new GameStateChangedEvent()
            {
                Flag = flag,
                Key = stateKey,
                FloatValue = value,
                FloatValue_Prev = prevValue,
            });
        }

        public float GetFloat(string stateKey)
        {
            // Unknown keys read as 0f.
            if (!mPlayerModel.FloatStates.ContainsKey(stateKey)) return 0.0f;

            return mPlayerModel.FloatStates[stateKey];
        }

        public void IncrementmFloat(string flag, string stateKey, float amount)
        {
            // Same read, add and set as IncrementInt, starting from 0f for an unset key. Example:
            // 100 with amount -12.5 stores 87.5 and reports FloatValue_Prev 100.
            var currentValue = GetFloat(stateKey);
            SetFloat(flag, stateKey, currentValue + amount);
        }
    }
}
