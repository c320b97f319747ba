/*
 * Applies an inventory item in battle. The item's effect row is looked up by ItemID, its
 * comma-separated FunctionValue is split into arguments, and the FunctionType picks one handler.
 * Each handler parses its own arguments, checks whether the item applies, updates the target,
 * removes one item through InventorySystem and plays the presentation. A missing effect row, an
 * unhandled type, or a handler that refuses before consuming only shows a "not working" message
 * and leaves the item in the inventory.
 */
using System;
using System.Collections;
using System.Linq;

namespace Torvibex
{
    /// <summary>
    /// 使用物品行为
    /// </summary>
    public class UseItemBattleAction : IBattleAction
    {
        public InventoryItemData Item;

        public int Priority => 400000;

        public BattlePetData Target { get; set; }
        public BattlePetData User { get; set; }

        public TeamType Team { get; set; }

        private BattleSceneMgr SceneMgr => BattleSceneMgr.Instance;

        public IEnumerator Execute()
        {
            // Without an effect row, only the message is shown and the item is kept.
            if (!Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap.ContainsKey(Item.ItemID))
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{"But it doesn't seem to be working".Localized()}");
                yield break;
            }

            cfg.item.ItemEffect itemEffect = Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[Item.ItemID];

            cfg.item.FunctionType functionType = itemEffect.FunctionType;
            // Empty pieces are dropped, so "a,,b" yields two arguments and later indexes shift.
            var args = itemEffect.FunctionValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            switch (functionType)
            {
                case cfg.item.FunctionType.PetRecoverHP:
                    yield return PetRecoverHP(args);
                    break;
                case cfg.item.FunctionType.PetRecoverSTM:
                    yield return PetRecoverSTM(args);
                    break;
                case cfg.item.FunctionType.PetAbilityLevelChange:
                    yield return PetAbilityLevelChange(args);
                    break;
                case cfg.item.FunctionType.PetConditionChange:
                    yield return PetConditionChange(args);
                    break;
                case cfg.item.FunctionType.PetBackToLife:
                    yield return PetBackToLife(args);
                    break;
                case cfg.item.FunctionType.PetCapture:
                    yield return PetCapture(args);
                    break;
                default:
                    yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{"But it doesn't seem to be working".Localized()}");
                    break;
            }
        }

        /// <summary>
        /// 宠物恢复HP
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetRecoverHP(string[] args)
        {
            // Arguments are a ValueSourceComposeType name and a number divided by 100. Enum.Parse
            // and float.Parse throw on malformed values before anything changes.
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;

            var valueSourceComposeType = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            // For example, DefaultValue with 2000 heals 20 HP, and SelfHpPercentValue with 50
            // heals half of max HP, which is 40 for HP 80.
            float value = float.Parse(args[1]) / 100.0f;

            // A pet that cannot battle is refused and keeps the item; reviving is handled by
            // PetBackToLife.
            if (!Target.CanBattle())
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{"But it doesn't seem to be working".Localized()}");
                yield break;
            }

            // Effect animations play only for the two pets on the field; a benched target is
            // healed without them.
            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_UseSkill");
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_AbilityChange_Up");
            }

            float actualValue = 0;

            // Any other source type leaves actualValue at 0, so the item is consumed for 0 HP.
            switch (valueSourceComposeType)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    actualValue += value;
                    break;
                case cfg.pet.ValueSourceComposeType.SelfHpPercentValue:
                    actualValue += value * Target.HP;
                    break;
            }


            // Clamped to the missing HP: at 75/80, a 40 heal becomes 5.
            int temp = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(actualValue), 0, Target.HP - Target.CurrentHP);
            Target.CurrentHP += temp;

            // Consumed after the heal is applied and before the HP bar and message.
            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetHpUpdate(Target, temp);
            }
            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} BackUp {1} point HP.".Localized(), targetNickName, temp));
        }

        /// <summary>
        /// 宠物恢复STM
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetRecoverSTM(string[] args)
        {
            // Uses the same argument format as PetRecoverHP, with SelfStmPercentValue scaling max
            // STM. There is no CanBattle check here, so a target that cannot battle still gains
            // STM.
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;

            var valueSourceComposeType = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float value = float.Parse(args[1]) / 100.0f;

            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_UseSkill");
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_AbilityChange_Up");
            }

            float actualValue = 0;

            switch (valueSourceComposeType)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    actualValue += value;
                    break;
                case cfg.pet.ValueSourceComposeType.SelfStmPercentValue:
                    actualValue += value * Target.STM;
                    break;
            }



            // Clamped to the missing STM, the same way HP healing is clamped to missing HP.
            int temp = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(actualValue), 0, Target.STM - Target.CurrentSTM);
            Target.CurrentSTM += temp;

            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetStaminaUpdate(Target, temp);
            }
            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} Backup {1} point STM.".Localized(), targetNickName, temp));
        }

        /// <summary>
        /// 宠物改变属性等级
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetAbilityLevelChange(string[] args)
        {
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;

            // Arguments are a BattleAbilityType name and a signed amount passed to
            // IncrementAbilityLevels.
            var battleAbilityType = Enum.Parse<cfg.pet.BattleAbilityType>(args[0]);
            float value = float.Parse(args[1]);

            // Only the player's active pet accepts this item; any other target gets the message
            // and keeps the item.
            if (Target != SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{"But it doesn't seem to be working".Localized()}");
                yield break;
            }

            yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_UseSkill");
            yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_AbilityChange_Up");

            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            Target.IncrementAbilityLevels(battleAbilityType, value);

            // Positive values read "Up", and zero or negative read "Down"; the same Up effect
            // animation plays either way.
            yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{targetNickName} {battleAbilityType.ToString().Localized()} {(value > 0.0f ? "Up".Localized() : "Down".Localized())}!");
        }

        /// <summary>
        /// 宠物改变状态
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetConditionChange(string[] args)
        {
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;

            // Arguments are a ConditionsType name, a value and a round count.
            var battleAbilityType = Enum.Parse<cfg.pet.ConditionsType>(args[0]);
            float value = float.Parse(args[1]);
            int round = int.Parse(args[2]);

            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_UseSkill");
                yield return SceneMgr.PresentationHandler.PetActionEffect(Target, "Effect_Pet_AbilityChange_Up");
            }

            // Consumed before ConditionSettlement, so the item is spent even when the settlement
            // reports no effect.
            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            bool result = Game.Interface.GetSystem<BattleSystem>().ConditionSettlement(Target, battleAbilityType, value, round);

            if (!result)
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"It doesn't seem to have any effect!".Localized());
                yield break;
            }

            // Reached only when ConditionSettlement returned true.
            yield return SceneMgr.PresentationHandler.PetTakeCondition(Target, battleAbilityType, value, result);
        }

        /// <summary>
        /// 宠物恢复生命
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetBackToLife(string[] args)
        {
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;

            var valueSourceComposeType = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float value = float.Parse(args[1]) / 100.0f;

            // Only a pet that cannot battle is revived; a pet that can battle is refused and keeps
            // the item.
            if (Target.CanBattle())
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"{"But it doesn't seem to be working".Localized()}");
                yield break;
            }

            float actualValue = 0;

            switch (valueSourceComposeType)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    actualValue += value;
                    break;
                case cfg.pet.ValueSourceComposeType.SelfHpPercentValue:
                    actualValue += value * Target.HP;
                    break;
            }


            // Same formula and clamp as PetRecoverHP, but no effect animations play beforehand.
            int temp = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(actualValue), 0, Target.HP - Target.CurrentHP);
            Target.CurrentHP += temp;

            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            if (Target == SceneMgr.DataContext.CurBattleEnemyPet || Target == SceneMgr.DataContext.CurBattlePlayerPet)
            {
                yield return SceneMgr.PresentationHandler.PetHpUpdate(Target, temp);
            }
            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} BackUp {1} point HP.".Localized(), targetNickName, temp));
        }

        /// <summary>
        /// 宠物进行捕捉
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public IEnumerator PetCapture(string[] args)
        {
            string targetNickName = Target.NickName == "" ? Target.GetInfoData().Name.Localized() : Target.NickName;
            // Arguments are a base rate, an Element name and a bool that enables the first-round
            // bonus.
            float baseValue = float.Parse(args[0]);
            var element = Enum.Parse<cfg.pet.Element>(args[1]);
            bool firstRoundBuff = bool.Parse(args[2]);

            // Refused when the battle config disallows capture, and the item is kept.
            if (!Game.Interface.GetSystem<BattleSystem>().GetBattleConfigInfo().CaptureAllow)
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"Catching someone else's Bloomon is considered a criminal act!".Localized());
                yield break;
            }

            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("you used {0} to {1}!".Localized(), Item.GetInfoData().Name.Localized(), targetNickName));

            // Consumed after the use message and before the roll, whatever the outcome.
            Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(Item, -1);

            // For example, base 1.5 with a matching element, the bonus flag set and RoundNumber 0
            // gives 1.5 × 1.2 × 1.2 = 2.16.
            float finalRand = 1.0f;
            finalRand *= baseValue;
            Target.GetElement(out var types);
            finalRand *= types.Contains(element) ? 1.2f : 1.0f;
            finalRand *= firstRoundBuff && SceneMgr.DataContext.RoundNumber == 0 ? 1.2f : 1.0f;
            bool[] results = Game.Interface.GetSystem<BattleSystem>().CaptureSettlement(Target, finalRand);

            // The pet is marked captured only if no result is false; an empty array also counts as
            // captured.
            if (!results.Contains(false))
            {
                Target.IsCapture = true;
            }

            yield return SceneMgr.PresentationHandler.CapturePet(Target, results);
        }
    }
}
