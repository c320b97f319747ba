/*
 * Timed buffs: each one applies a correction in ApplyEffect, undoes it in RemoveEffect, counts
 * down its own RemainingTime in UpDateRemainingTime, and supplies the title, description, icon and
 * display values. Player-wide buffs send Command_IncrementStateFlag on a ConfigModel flag, with
 * +Correction on apply and -Correction on removal. Pet buffs instead adjust a correction field on
 * the pet data that PetSystem returns for PetID. Two buffs use fixed text and icons, and the rest
 * read them from the TbItemEffect row for ItemID. The two adjustments cancel only if Correction is
 * unchanged between apply and removal.
 */
using System;
using QFramework;

namespace Torvibex
{
    /// <summary>
    /// Player buff whose text, icon and display values are fixed in code rather than read from the
    /// item-effect table, so it has no ItemID.
    /// </summary>
    public class EncounterBattleUpBuff : BuffBase
    {
        /// <summary>
        /// Fractional amount sent to the flag as is; GetBuffFunctionValue shows it multiplied by
        /// 100 as a percentage.
        /// </summary>
        public float Correction;
        /// <summary>
        /// Used only in the displayed values; it does not drive the countdown.
        /// </summary>
        public float Duration;

        /// <summary>
        /// Countdown in the same units as the value passed to UpDateRemainingTime; nothing here
        /// sets it from Duration, so whoever creates the buff must set it.
        /// </summary>
        public float RemainingTime;

        public override void ApplyEffect()
        {
            // Flag and Key both name the same ConfigModel constant, and DefaultValue carries the
            // amount being added.
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, DefaultValue = Correction });
        }

        public override string GetBuffDesc()
        {
            // In an interpolated string the doubled braces become literal {0} and {1}, so this
            // returns a template with placeholders; the values come separately from
            // GetBuffFunctionValue.
            return $"提升玩家遭遇战斗的概率<color=#6BBAFF>{{0}}</color>%，持续{{1}}秒的时间";
        }

        public override string GetBuffFunctionValue()
        {
            // Values for {0} and {1}, separated by a comma and in that order; for example,
            // Correction 0.5 and Duration 60 give "50,60".
            return $"{Correction * 100},{Duration}";
        }

        public override string GetBuffIconName()
        {
            return "Icon_ZhuangTa_5";
        }

        public override string GetBuffTitle()
        {
            return "遭遇战斗概率提升";
        }

        public override string GetPetID()
        {
            // An empty ID marks a buff that is not tied to any pet.
            return "";
        }

        public override void RemoveEffect()
        {
            // Sends the negated amount to the same flag, reversing what ApplyEffect added.
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            // Subtracts the elapsed amount and reports expiry once the time reaches zero; for
            // example, 5 minus 2 leaves 3 and returns false, then 3 minus 3 leaves 0 and returns
            // true. A buff that starts at 0 expires on its first update.
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }

    /// <summary>
    /// Pet buff that raises one pet's ProductCountCorrection; its text comes from the item-effect
    /// row for ItemID.
    /// </summary>
    public class PetOutPutUpBuff : BuffBase
    {
        public string PetID;
        public int ItemID;
        public float Correction;

        public float RemainingTime;
        public override void ApplyEffect()
        {
            // petData is used without a check, so PetID must resolve to pet data known to
            // PetSystem when the buff is applied.
            Game.Interface.GetSystem<PetSystem>().GetPetData(PetID, out var petData);
            petData.ProductCountCorrection += Correction;
        }

        public override string GetPetID()
        {
            return PetID;
        }

        public override string GetBuffDesc()
        {
            // ItemID must be a key of TbItemEffect.DataMap; the title, icon and value getters
            // below index the same row.
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override void RemoveEffect()
        {
            Game.Interface.GetSystem<PetSystem>().GetPetData(PetID, out var petData);
            // If the pet data can no longer be found, removal does nothing and the correction is
            // not taken back from anything.
            if (petData != null)
            {
                petData.ProductCountCorrection -= Correction;
            }
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }

    [Serializable]
    public class PetWorkSpeedUpBuff : BuffBase
    {
        public string PetID;
        public int ItemID;
        public float Correction;

        public float RemainingTime;

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
        public override void ApplyEffect()
        {
            Game.Interface.GetSystem<PetSystem>().GetPetData(PetID, out var petData);
            // PetID must resolve when applying, since petData is dereferenced directly.
            petData.WorkSpeedCorrection += Correction;
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override void RemoveEffect()
        {
            Game.Interface.GetSystem<PetSystem>().GetPetData(PetID, out var petData);
            if (petData != null)
            {
                petData.WorkSpeedCorrection -= Correction;
            }
        }

        public override string GetPetID()
        {
            return PetID;
        }
    }

    /// <summary>
    /// Table-driven counterpart of EncounterBattleUpBuff that targets the same flag, so active
    /// instances of both add their corrections into one value.
    /// </summary>
    public class PlayerEncounterBattleChangeBuff : BuffBase
    {
        public int ItemID;
        public float Correction;

        public float RemainingTime;
        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, DefaultValue = Correction });
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override string GetPetID()
        {
            return "";
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerEncounterBattleChangeValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }

    /// <summary>
    /// Table-driven player buff that adds Correction to the PlayerKeepRecoverSTMValue flag and
    /// subtracts it on removal.
    /// </summary>
    public class PlayerKeepRecoverSTMBuff : BuffBase
    {
        public int ItemID;
        public float Correction;

        public float RemainingTime;
        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue, DefaultValue = Correction });
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override string GetPetID()
        {
            return "";
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }

    /// <summary>
    /// Table-driven player buff that works on the PlayerMoveSpeedUpValue flag.
    /// </summary>
    public class PlayerMoveSpeedUpValueBuff : BuffBase
    {
        public int ItemID;
        public float Correction;
        public float RemainingTime;
        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue, DefaultValue = Correction });
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override string GetPetID()
        {
            return "";
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerMoveSpeedUpValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }
    /// <summary>
    /// Table-driven player buff that works on the PlayerSTMExpendDerateValue flag, adding
    /// Correction when applied.
    /// </summary>
    public class PlayerSTMExpendDerateBuff : BuffBase
    {
        public int ItemID;
        public float Correction;
        public float RemainingTime;
        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue, DefaultValue = Correction });
        }

        public override string GetPetID()
        {
            return "";
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerSTMExpendDerateValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }
    /// <summary>
    /// Table-driven player buff that works on the PlayerWorkSpeedUpValue flag.
    /// </summary>
    public class PlayerWorkSpeedUpBuff : BuffBase
    {
        public int ItemID;
        public float Correction;
        public float RemainingTime;
        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue, DefaultValue = Correction });
        }

        public override string GetPetID()
        {
            return "";
        }

        public override string GetBuffDesc()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Desc;
        }

        public override string GetBuffFunctionValue()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].FunctionValue;
        }

        public override string GetBuffIconName()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].BuffIcon;
        }

        public override string GetBuffTitle()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemID].Title;
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerWorkSpeedUpValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }
    
    /// <summary>
    /// Fixed-text buff like EncounterBattleUpBuff that adds Correction to the PetGetExpUpValue
    /// flag; Duration again serves only for display.
    /// </summary>
    public class ReadingBuff : BuffBase
    {
        public float Correction;
        public float Duration;

        public float RemainingTime;

        public override void ApplyEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PetGetExpUpValue,
                Key = ConfigModel.Flag_PlayerModel_PetGetExpUpValue, DefaultValue = Correction });
        }

        public override string GetBuffDesc()
        {
            // Here the % sign sits inside the color tag with {0}, so the percentage is coloured as
            // well.
            return $"在Torvibex对战中获得的经验值提升<color=#6BBAFF>{{0}}%</color>，持续{{1}}秒的时间";
        }

        public override string GetBuffFunctionValue()
        {
            // Correction 0.25 and Duration 30 give "25,30" for the {0} and {1} placeholders.
            return $"{Correction * 100},{Duration}";
        }

        public override string GetBuffIconName()
        {
            return "Icon_ZhuangTa_8";
        }

        public override string GetBuffTitle()
        {
            return "经验提升";
        }

        public override string GetPetID()
        {
            return "";
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>() { Flag = ConfigModel.Flag_PlayerModel_PetGetExpUpValue,
                Key = ConfigModel.Flag_PlayerModel_PetGetExpUpValue, DefaultValue = -Correction });
        }

        public override bool UpDateRemainingTime(float value)
        {
            RemainingTime -= value;
            return RemainingTime <= 0;
        }
    }
}
