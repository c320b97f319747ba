/*
 * Declares the contract for timed buffs, which apply and remove an effect, count down their
 * remaining time, and supply icon, title, description and value text. EatDiningBuff is one such
 * buff; it adjusts a player stamina-recovery flag through a command.
 */
using Newtonsoft.Json;
using UnityEngine;
namespace Torvibex
{
    /// <summary>
    /// The JsonObject attribute sets TypeNameHandling.Auto for items. Newtonsoft.Json then writes
    /// type names when a runtime type differs from the declared one, so derived buffs can be read
    /// back as their own classes.
    /// </summary>
    [System.Serializable]
    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Auto)]
    public abstract class  BuffBase 
    {
        /// <summary>
        /// Returns true once the buff has run out, as EatDiningBuff shows.
        /// </summary>
        public abstract bool UpDateRemainingTime(float value);

        public abstract void ApplyEffect();

        public abstract void RemoveEffect();
        public abstract string GetBuffIconName();
        public abstract string GetBuffTitle();
        public abstract string GetBuffDesc();
        public abstract string GetBuffFunctionValue();
        public abstract string GetPetID();

    }


    public class EatDiningBuff : BuffBase
    {
        public float Correction;
        public float Duration;
        public float RemainingTime;
        public override void ApplyEffect()
        {
            // Sends Command_IncrementStateFlag for the stamina-recovery flag with Correction as
            // the value. RemoveEffect sends the same command with -Correction, so the two calls
            // are a pair.
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>
            {
                Flag = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                DefaultValue = Correction
            });
        }

        public override string GetBuffDesc()
        {
            return "每秒恢复玩家<color=#6BBAFF>{0}</color>点的体力，持续{1}秒的时间";
        }

        public override string GetBuffFunctionValue()
        {
            // Returns two comma-separated numbers in the order of the {0} and {1} placeholders in
            // GetBuffDesc. For example, Correction 2 and Duration 30 give "2,30".
            return $"{Correction},{Duration}";
        }

        public override string GetBuffIconName()
        {
            return "Icon_ZhuangTa_1";
        }

        public override string GetBuffTitle()
        {
            return "恢复体力";
        }



        public override string GetPetID()
        {
            return "";
        }

        public override void RemoveEffect()
        {
            Game.Interface.SendCommand<float>(new Command_IncrementStateFlag<float>
            {
                Flag = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                Key = ConfigModel.Flag_PlayerModel_PlayerKeepRecoverSTMValue,
                DefaultValue = - Correction
            });
        }

        public override bool UpDateRemainingTime(float value)
        {
            // Subtracts the elapsed amount and reports expiry at zero or below. For example, 1.5
            // remaining minus 1 gives 0.5 and false, and a further 1 gives -0.5 and true.
            RemainingTime -= value;
            if (RemainingTime <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
