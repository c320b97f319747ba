/*
 * Restores stamina to its maximum, grants or refreshes the dining buff, may unlock a craft, and
 * charges coins. Craft IDs come from the item-effect rows whose function type is UnLockCraft.
 */
using QFramework;

namespace Torvibex
{
    public class Command_Dining : AbstractCommand
    {
        protected override void OnExecute()
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();
            this.SendCommand(new Command_SetPlayerCurSTM() { Value = playerModel.PlayerMaxSTM });
            GetEatDiningBuff(0.1f, 2400f);
             // The list holds the FunctionValue strings of every UnLockCraft effect row.
             System.Collections.Generic.List<string> craftIDs =  System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataList.FindAll(d => d.FunctionType == cfg.item.FunctionType.UnLockCraft), d => d.FunctionValue));
            // Random.value above 0.9 gives roughly a one-in-ten chance of unlocking a randomly
            // chosen craft.
            if (UnityEngine.Random.value > 0.9f)
            {
                // int.Parse throws if the chosen FunctionValue is not an integer string.
                this.SendCommand(new Command_UnLockCraft() { CraftID = int.Parse(craftIDs.GetRandomItem()) });
            }
            // The coin flag is incremented by -100, which takes 100 coins.
            this.SendCommand(new Command_IncrementStateFlag<int>() { Flag = ConfigModel.Flag_PlayerModel_Coin, Key = ConfigModel.Flag_PlayerModel_Coin, DefaultValue = -100 });
            TypeEventSystem.Global.Send(new CommonTipsEvent() { TipsText = "你获得了一项增益！".Localized() });
        }
        /// <summary>
        /// If an EatDiningBuff is already active, only its remaining time is reset to its own
        /// Duration and both arguments are ignored. Otherwise a new buff is created with
        /// effectValue as Correction and duration as both Duration and RemainingTime.
        /// </summary>
        public void GetEatDiningBuff(float effectValue,float duration)
        {
            foreach (BuffBase buff in this.GetSystem<BuffSystem>().Buffs)
            {
                if (buff is EatDiningBuff eatDiningBuff)
                {
                    eatDiningBuff.RemainingTime = eatDiningBuff.Duration;
                    return;
                }
            }
            var enlargeBuff = new EatDiningBuff();
            enlargeBuff.Correction = effectValue;
            enlargeBuff.Duration = duration;
            enlargeBuff.RemainingTime = duration;
            this.GetSystem<BuffSystem>().AddBuff(enlargeBuff);
        }
    }
}
