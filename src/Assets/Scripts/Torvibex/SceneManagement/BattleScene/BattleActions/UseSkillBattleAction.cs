/*
 * Runs one pet's skill in a turn-based battle as a coroutine and works out the turn-order value
 * for that action. Execute first picks the real target through the flow controller and lets
 * BattleSystem block the move (paralysis, flinch, sleep, stamina, first turn). If the move is not
 * blocked, it spends stamina, may swap in the opponent's last skill, and then applies each action
 * type the skill's config row lists, in list order. The data changes go on the BattlePetData
 * objects, and each change is shown through the scene's PresentationHandler. KeyChange is the
 * shared roll-and-show step for the ability and attribute changes. At the end the action clears
 * temporary ability levels and sends a global UseSkillEvent.
 */
using cfg.pet;
using QFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// A queued battle action holding a skill, its user, its intended target and its team.
    /// IController gives it GetModel and GetSystem through the architecture returned at the bottom
    /// of the class.
    /// </summary>
    public class UseSkillBattleAction : IBattleAction, IController
    {
        /// <summary>
        /// ID
        /// </summary>
        public int SkillID;
        /// <summary>
        /// 优先级
        /// </summary>
        public int Priority
        {
            // Turn-order value, where a larger number means the action acts earlier. Each skill
            // priority step adds 5000, so priority outranks pet speed whenever the speed term
            // stays under 5000. Example: skill priority 1, SPE 80 and a multiplier of 1.0 give
            // 100000 + 5000 + 80 = 105080.
            get
            {
                int baseSpeed = 100000;
                float skillSpeed = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[this.SkillID].Priority * 5000;
                AbilityEnhancement speedEnhanceData = this.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[BattleAbilityType.SPE];
                // Permanent and temporary speed levels are summed, then clamped to the configured
                // level range, so the lookup below searches only levels the table defines.
                int speedAbilityLevel = Mathf.Clamp(this.User.AbilityLevels[BattleAbilityType.SPE] + this.User.TempAbilityLevels[BattleAbilityType.SPE], speedEnhanceData.MinLevel, speedEnhanceData.MaxLevel);
                // Paralysis forces the level to zero or below: +2 becomes -2, and -1 stays -1.
                if(this.User.Condition.Value == (int)ConditionsType.Paralyzed)
                    speedAbilityLevel = -Mathf.Abs(speedAbilityLevel);
                // Looks up the speed multiplier for the final level in the enhancement table's
                // value list.
                float speedEnhanceValue = speedEnhanceData.AbilityValueList.Find(d => d.Level == speedAbilityLevel).Value;

                float petSpeed = this.User.SPE * speedEnhanceValue;
                // The Heavy condition halves the scaled speed after the multiplier is applied.
                if (this.User.Condition.Value == (int)ConditionsType.Heavy)
                    petSpeed *= 0.5f;
                // Flinch replaces the speed term outright with 4999, one less than a single skill
                // priority step.
                if (this.User.Condition.Value == (int)ConditionsType.Flinch)
                    petSpeed = 4999;

                // Example with Heavy: SPE 100 and a multiplier of 1.5 give 150, which halves to
                // 75. With priority 0 the sum is 100075.
                return Mathf.RoundToInt(baseSpeed + skillSpeed + petSpeed);
            }
        }
        /// <summary>
        /// 使用者
        /// </summary>
        public BattlePetData User { get; set; }
        /// <summary>
        /// 目标
        /// </summary>
        public BattlePetData Target { get; set; }

        /// <summary>
        /// 释放技能方
        /// </summary>
        public TeamType Team { get; set; }
        /// <summary>
        /// 是否是第一回合
        /// </summary>
        public bool IsFirstTurn;

        /// <summary>
        /// 场景管理器
        /// </summary>
        private BattleSceneMgr SceneMgr { get => BattleSceneMgr.Instance; }

        /// <summary>
        /// 执行行动
        /// </summary>
        /// <returns></returns>
        public IEnumerator Execute()
        {
            // The flow controller may redirect the attack, and every later step uses newTarget,
            // not Target.
            this.SceneMgr.FlowController.ResetSkillTagert(this.Target, out var newTarget);
            // An empty nickname falls back to the localized species name from the pet's info data.
            var newTargetNickName = newTarget.NickName == "" ? newTarget.GetInfoData().Name.Localized() : newTarget.NickName;
            // The target's elements are read once here and compared against the skill's
            // NullityElement list in several branches below.
            newTarget.GetElement(out var newTargetElements);
            var userNickName = this.User.NickName == "" ? this.User.GetInfoData().Name.Localized() : this.User.NickName;
            Debug.Log($"行动方：{userNickName}");
            // Config row for the chosen skill. The CopySkill branch can replace it with another
            // row.
            var skillinfo = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[this.SkillID];

            //检查释放技能条件
            var battleSystem = this.GetSystem<BattleSystem>();
            // When the check fails, the reason string picks the effect and message to show. Each
            // matched reason ends the action before any stamina is spent. A reason that matches
            // none of these strings falls through to a normal use.
            if(!battleSystem.CheckSkillUseConditions(this, skillinfo, out var condition))
            {
                if (condition == "paralyzed")
                {
                    string conditionEffectName = this.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
                    // The effect name is built as the Conditions action's target effect, then the
                    // condition name, then "_1".
                    yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, $"{conditionEffectName}_{ConditionsType.Paralyzed.ToString()}_1");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} was Paralyzed，used {1} has fail!".Localized(), userNickName, skillinfo.Name.Localized())}");
                    yield break;
                }
                else if (condition == "flinch")
                {
                    string conditionEffectName = this.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
                    yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, $"{conditionEffectName}_{ConditionsType.Flinch.ToString()}_1");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} was Flinch，used {1} has fail!".Localized(), userNickName, skillinfo.Name.Localized())}");
                    yield break;
                }
                else if (condition == "asleep")
                {
                    string conditionEffectName = this.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
                    yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, $"{conditionEffectName}_{ConditionsType.Asleep.ToString()}_1");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} was Asleep，used {1} has fail!".Localized(), userNickName, skillinfo.Name.Localized())}");
                    yield break;
                }
                else if (condition == "stm")
                {
                    // A stamina failure shows the Dizzy effect only when the user is Dizzy,
                    // because Dizzy doubles the stamina cost below.
                    if (this.User.Condition.Value == (int)ConditionsType.Dizzy)
                    {
                        string conditionEffectName = this.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
                        yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, $"{conditionEffectName}_{ConditionsType.Dizzy.ToString()}_1");
                    }

                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} STM not enough，used {1} has fail!".Localized(), userNickName, skillinfo.Name.Localized())}");
                    yield break;
                }
                else if (condition == "firstTurn")
                {
                    // On the first turn the skill is announced and then shown as having no effect,
                    // and nothing is applied.
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} used {1}!".Localized(), userNickName, skillinfo.Name.Localized())}");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("似乎没有产生什么效果!".Localized())}");
                    yield break;
                }
            }

            yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} used {1}!".Localized(), userNickName, skillinfo.Name.Localized())}");

            //发动技能消耗体力
            int needSTM = this.User.Condition.Value == (int)ConditionsType.Dizzy? Mathf.RoundToInt(skillinfo.Spend * 2) : Mathf.RoundToInt(skillinfo.Spend);
            // Stamina is clamped to the range 0 to STM, so a cost above the remaining stamina
            // leaves it at 0.
            this.User.CurrentSTM = Mathf.Clamp(this.User.CurrentSTM - needSTM, 0, this.User.STM);
            Debug.Log($"User.CurrentSTM: {this.User.CurrentSTM}, needSTM: {needSTM}");

            // The stamina bar animation runs as a separate global coroutine, so the skill
            // continues without waiting for it.
            ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.PetStaminaUpdate(this.User, -needSTM)).StartGlobal();
            // CopySkill reads the last skill used by the opposing team. An ID of 0 is treated as
            // no history, and the user's own skill ID is not copied.
            if (skillinfo.ActionTypeList.Contains(BattleSkillActionType.CopySkill))
            {
                var historyID = this.SceneMgr.DataContext.RoundHistory.GetLastUsedSkillID(this.Team == TeamType.ENEMY ? TeamType.PLAYER : TeamType.ENEMY);
                if (historyID != 0 && historyID != this.SkillID)
                {
                    // From here on skillinfo is the copied row, so the loop below runs the copied
                    // skill's actions. SkillID stays the original value, and that value is what
                    // UseSkillEvent reports.
                    skillinfo = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[historyID];
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} copy used {1}!".Localized(), userNickName, skillinfo.Name.Localized())}");
                }
            }

            // attackDamage adds up the damage actually dealt, for use by DamagePercentValue in
            // HPChange. hasAnyChange decides whether the "no effect" message is shown at the end.
            float attackDamage = 0;
            bool hasAnyChange = false;
            // A skill without an Attack action plays the user's cast effect once, on its first
            // AbilityChange, AttrChange, Conditions, HPChange or Defense action. A skill with an
            // Attack action never plays it.
            bool needUseSkillEffect = skillinfo.ActionTypeList.FindIndex(d => d == BattleSkillActionType.Attack) == -1;
            // Actions run in the order the config lists them, so an HPChange based on damage must
            // come after the Attack action to see a non-zero attackDamage.
            foreach (var actionType in skillinfo.ActionTypeList)
            {
                var actionInfo = this.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[actionType];
                switch (actionType)
                {
                    case BattleSkillActionType.Attack:
                        {
                            hasAnyChange = true;
                            // Accuracy of 100 or more overrides the hit roll from HitSettlement.
                            bool isHit = battleSystem.HitSettlement(this.User, newTarget, skillinfo.Id);
                            if(skillinfo.Accuracy >= 100)
                            {
                                isHit = true;
                            }
                            // With integer arguments, UnityEngine.Random.Range excludes the
                            // maximum, so the strike count runs from AtkCountMin to AtkCountMax -
                            // 1.
                            int atkCount = UnityEngine.Random.Range(skillinfo.AtkCountMin, skillinfo.AtkCountMax);
                            for (int i = 1; i <= atkCount; i++)
                            {
                                // Strikes stop doing anything once the target can no longer
                                // battle, but the loop still counts out the remaining iterations.
                                if(newTarget.CanBattle())
                                {
                                    yield return this.SceneMgr.PresentationHandler.PetActionAnimation(this.User, "atk");
                                    if (!isHit)
                                    {
                                        ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Miss".Localized(), Color.white)).StartGlobal();
                                        yield return this.SceneMgr.PresentationHandler.PetActionAnimation(newTarget, "dodge");
                                        yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} was dodge!".Localized(), newTargetNickName)}");
                                        // A miss, a guard or an element immunity uses yield break,
                                        // which ends the whole Execute. Later actions, the
                                        // temporary-level reset and UseSkillEvent are all skipped.
                                        yield break;
                                    }
                                    // DefenseState 1 is the stance set by the Defense action, and
                                    // it blocks the attack completely.
                                    if (newTarget.DefenseState == 1)
                                    {
                                        ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Guarded!".Localized(), Color.white)).StartGlobal();
                                        yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} has guarded your attack!".Localized(), newTargetNickName)}");
                                        yield break;
                                    }
                                    if (skillinfo.NullityElement.Intersect(newTargetElements).Any())
                                    {
                                        ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Ineffective!".Localized(), Color.white)).StartGlobal();
                                        yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("It doesn't seem to have any effect on {0}!".Localized(), newTargetNickName)}");
                                        yield break;
                                    }
                                    //伤害计算
                                    int damageValue = battleSystem.DamageSettlement(this.User, newTarget, skillinfo.Id, BattleEnvironmentType.Normal);
                                    // Damage is capped at the target's current HP, so overkill
                                    // does not add to attackDamage. Example: a 50 damage roll
                                    // against 30 HP records 30.
                                    int realDamageValue = newTarget.CurrentHP >= damageValue ? damageValue : newTarget.CurrentHP;
                                    attackDamage += realDamageValue;
                                    newTarget.CurrentHP = Mathf.Clamp(newTarget.CurrentHP - realDamageValue, 0, newTarget.HP);
                                    yield return this.SceneMgr.PresentationHandler.PetTakeDamage(newTarget, realDamageValue, actionInfo.TargetEffect);
                                    // AddAttackProbability is the chance to keep striking. A roll
                                    // of 0.6 against 0.4 stops after this strike, while a roll of
                                    // 0.3 continues.
                                    if (UnityEngine.Random.value > skillinfo.AddAttackProbability)
                                        break;
                                }
                            }
                            break;
                        }
                    case BattleSkillActionType.TempAbilityChange:
                        {
                            // Temporary changes are applied silently and do not set hasAnyChange.
                            // They are cleared at the end of Execute, so only later steps of this
                            // same action can observe them.
                            foreach (var item in skillinfo.TempAbilityChange)
                            {
                                // Any target type other than Self applies the change to the
                                // target.
                                if (item.ActionTargetType == BattleActionTargetType.Self)
                                    this.User.ChangeTempAbilityLevels(Enum.Parse<BattleAbilityType>(item.Key), item.Value);
                                else
                                    newTarget.ChangeTempAbilityLevels(Enum.Parse<BattleAbilityType>(item.Key), item.Value);
                            }
                            break;
                        }
                    case BattleSkillActionType.AbilityChange:
                        {
                            if(needUseSkillEffect)
                            {
                                needUseSkillEffect = false;
                                yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, actionInfo.UserEffect);
                            }
                            // The user's own raises and drops are applied before the immunity
                            // check, so they still happen when the target is immune.
                            var selfKeyChangeList = skillinfo.AbilityChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Self);
                            yield return this.KeyChange(selfKeyChangeList, this.User, actionInfo.TargetEffect, (c) =>
                            {
                                this.User.IncrementAbilityLevels(Enum.Parse<BattleAbilityType>(c.Key), c.Value);
                                hasAnyChange = true;
                            });

                            // Immunity ends the whole Execute here, which skips the enemy changes
                            // and every later action.
                            if (skillinfo.NullityElement.Intersect(newTargetElements).Any())
                            {
                                ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Ineffective!".Localized(), Color.white)).StartGlobal();
                                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("It doesn't seem to have any effect on {0}!".Localized(), newTargetNickName)}");
                                yield break;
                            }
                            var enemyKeyChangeList = skillinfo.AbilityChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Enemy);
                            yield return this.KeyChange(enemyKeyChangeList, newTarget, actionInfo.TargetEffect, (c) =>
                            {
                                newTarget.IncrementAbilityLevels(Enum.Parse<BattleAbilityType>(c.Key), c.Value);
                                hasAnyChange = true;
                            });
                            break;
                        }
                    case BattleSkillActionType.AttrChange:
                        {
                            if (needUseSkillEffect)
                            {
                                needUseSkillEffect = false;
                                yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, actionInfo.UserEffect);
                            }
                            // Works the same way as AbilityChange but goes through
                            // ChangeTempAttrValue using the entry key as given. The user's own
                            // part again comes before the immunity check.
                            var selfKeyChangeList = skillinfo.AttrChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Self);
                            yield return this.KeyChange(selfKeyChangeList, this.User, actionInfo.TargetEffect, (c) =>
                            {
                                this.User.ChangeTempAttrValue(c.Key, c.Value);
                                hasAnyChange = true;
                            });


                            if (skillinfo.NullityElement.Intersect(newTargetElements).Any())
                            {
                                ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Ineffective!".Localized(), Color.white)).StartGlobal();
                                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("It doesn't seem to have any effect on {0}!".Localized(), newTargetNickName)}");
                                yield break;
                            }
                            var enemyKeyChangeList = skillinfo.AttrChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Enemy);
                            yield return this.KeyChange(enemyKeyChangeList, newTarget, actionInfo.TargetEffect, (c) =>
                            {
                                newTarget.ChangeTempAttrValue(c.Key, c.Value);
                                hasAnyChange = true;
                                   });
                            break;
                        }
                    case BattleSkillActionType.Conditions:
                        {
                            if (needUseSkillEffect)
                            {
                                needUseSkillEffect = false;
                                yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, actionInfo.UserEffect);
                            }
                            var selfKeyChangeList = skillinfo.ConditionsChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Self);
                            foreach (var selfConditionChange in selfKeyChangeList)
                            {
                                var conditionType = Enum.Parse<ConditionsType>(selfConditionChange.Key);
                                // A ConditionRound of 0 is passed on to ConditionSettlement as -1.
                                // Any other value is passed unchanged.
                                var maintainRound = skillinfo.ConditionRound == 0 ? -1 : skillinfo.ConditionRound;
                                // ConditionSettlement decides whether the condition takes hold,
                                // using the entry's Probability. The visual and hasAnyChange
                                // happen only when it returns true.
                                if (battleSystem.ConditionSettlement(this.User, conditionType, selfConditionChange.Probability, maintainRound))
                                {
                                    yield return this.SceneMgr.PresentationHandler.PetTakeCondition(this.User, conditionType, selfConditionChange.Value, true);
                                    hasAnyChange = true;
                                }
                            }

                            // As with the other changes, the user's own conditions are applied
                            // before the target's immunity can end the action.
                            if (skillinfo.NullityElement.Intersect(newTargetElements).Any())
                            {
                                ActionKit.Coroutine(() => this.SceneMgr.PresentationHandler.DamageTextEffect(newTarget, "Ineffective!".Localized(), Color.white)).StartGlobal();
                                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("It doesn't seem to have any effect on {0}!".Localized(), newTargetNickName)}");
                                yield break;
                            }

                            var enemyKeyChangeList = skillinfo.ConditionsChange.FindAll(d => d.ActionTargetType == BattleActionTargetType.Enemy);
                            foreach (var enemyConditionChange in enemyKeyChangeList)
                            {
                                var conditionType = Enum.Parse<ConditionsType>(enemyConditionChange.Key);
                                var maintainRound = skillinfo.ConditionRound == 0 ? -1 : skillinfo.ConditionRound;
                                if (battleSystem.ConditionSettlement(newTarget, conditionType, enemyConditionChange.Probability, maintainRound))
                                {
                                    yield return this.SceneMgr.PresentationHandler.PetTakeCondition(newTarget, conditionType, enemyConditionChange.Value, true);
                                    hasAnyChange = true;
                                }
                            }
                            break;
                        }
                    case BattleSkillActionType.HPChange:
                        {
                            if (needUseSkillEffect)
                            {
                                needUseSkillEffect = false;
                                yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, actionInfo.UserEffect);
                            }
                            // Self and target totals are built separately. Every matching entry
                            // adds to them, so several entries stack. Positive values heal and
                            // negative values damage.
                            var hpChangeValue = 0f;
                            float enemyHpChangeValue = 0;
                            //效果获取
                            foreach (var item in skillinfo.HpChange)
                            {
                                switch (Enum.Parse<ValueSourceComposeType>(item.Key))
                                {
                                    case ValueSourceComposeType.DefaultValue:
                                        if (item.ActionTargetType == BattleActionTargetType.Self)
                                            hpChangeValue += item.Value;
                                        if(item.ActionTargetType == BattleActionTargetType.Enemy)
                                            enemyHpChangeValue += item.Value;
                                        break;
                                    // Example: a Self entry of 0.5 after 40 dealt damage heals the
                                    // user by 20.
                                    case ValueSourceComposeType.DamagePercentValue:
                                        if (item.ActionTargetType == BattleActionTargetType.Self)
                                            hpChangeValue += item.Value * attackDamage;
                                        if (item.ActionTargetType == BattleActionTargetType.Enemy)
                                            enemyHpChangeValue += item.Value * attackDamage;
                                        break;
                                    // Scales by the user's level for either side. Example: a Value
                                    // of 2 at level 15 gives 30.
                                    case ValueSourceComposeType.SelfLevelPercentValue:
                                        if (item.ActionTargetType == BattleActionTargetType.Self)
                                            hpChangeValue += item.Value * this.User.Level;
                                        if (item.ActionTargetType == BattleActionTargetType.Enemy)
                                            enemyHpChangeValue += item.Value * this.User.Level;
                                        break;
                                    // Uses the user's maximum HP, not its current HP.
                                    case ValueSourceComposeType.SelfHpPercentValue:
                                        if (item.ActionTargetType == BattleActionTargetType.Self)
                                            hpChangeValue += item.Value * this.User.HP;
                                        if (item.ActionTargetType == BattleActionTargetType.Enemy)
                                            enemyHpChangeValue += item.Value * this.User.HP;
                                        break;
                                    // Uses the target's maximum HP.
                                    case ValueSourceComposeType.EnemyHpPercentValue:
                                        if (item.ActionTargetType == BattleActionTargetType.Self)
                                            hpChangeValue += item.Value * newTarget.HP;
                                        if (item.ActionTargetType == BattleActionTargetType.Enemy)
                                            enemyHpChangeValue += item.Value * newTarget.HP;
                                        break;
                                }
                            }

                            // A total of zero skips both the update and hasAnyChange.
                            if (this.User != null && hpChangeValue != 0)
                            {
                                //设置
                                var selfHpChangeValue = Mathf.RoundToInt(hpChangeValue);
                                this.User.CurrentHP = Mathf.Clamp(this.User.CurrentHP + selfHpChangeValue, 0, this.User.HP);
                                // The HP bar animates only when the pet is one of the two pets
                                // currently on the field. The data changes either way.
                                if (this.User == this.SceneMgr.DataContext.CurBattleEnemyPet || this.User == this.SceneMgr.DataContext.CurBattlePlayerPet)
                                    yield return this.SceneMgr.PresentationHandler.PetHpUpdate(this.User, selfHpChangeValue);
                                hasAnyChange = true;
                            }

                            if (newTarget != null && enemyHpChangeValue != 0)
                            {
                                //设置
                                var targetHpChangeValue = Mathf.RoundToInt(enemyHpChangeValue);
                                newTarget.CurrentHP = Mathf.Clamp(newTarget.CurrentHP + targetHpChangeValue, 0, newTarget.HP);
                                // Same rule as for the user: the HP bar only plays for a pet that
                                // is currently on the field.
                                if (newTarget == this.SceneMgr.DataContext.CurBattleEnemyPet || newTarget == this.SceneMgr.DataContext.CurBattlePlayerPet)
                                    yield return this.SceneMgr.PresentationHandler.PetHpUpdate(newTarget, targetHpChangeValue);
                                hasAnyChange = true;
                            }
                            break;
                        }
                    case BattleSkillActionType.Defense:
                        {
                            if (needUseSkillEffect)
                            {
                                needUseSkillEffect = false;
                                yield return this.SceneMgr.PresentationHandler.PetActionEffect(this.User, actionInfo.UserEffect);
                            }
                            // Defense counts as a change even when entering the stance fails.
                            hasAnyChange = true;
                            Debug.Log(this.User.DefenseState);
                            // Only a pet with DefenseState 0 can enter the stance. A pet already
                            // at 1 gets the failure message. While the state is 1, incoming
                            // attacks are blocked.
                            if(this.User.DefenseState == 0)
                            {
                                // This message uses NickName directly, with no fallback to the
                                // species name.
                                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} get into Defensive Stance!".Localized(), this.User.NickName)}");
                                this.User.DefenseState = 1;
                            }
                            else
                            {
                                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} try to get into Defensive Stance but failed!".Localized(), this.User.NickName)}");
                            }
                            Debug.Log(this.User.DefenseState);
                            break;
                        }
                }
            }
            // Reached only when no early exit happened. It shows the "no effect" message if no
            // branch set hasAnyChange.
            if(!hasAnyChange)
            {
                yield return this.SceneMgr.PresentationHandler.ShowBattleMsg("似乎没有产生什么效果!".Localized());
            }
            // Both pets lose their temporary levels after each completed action, including those
            // set by TempAbilityChange above.
            this.User.ResetTempAbilityLevels();
            newTarget.ResetTempAbilityLevels();
            // Other listeners receive the original skill ID and whether the chosen target ended at
            // zero HP.
            TypeEventSystem.Global.Send(new UseSkillEvent() { SkillID = this.SkillID, IsTargetDefeated = newTarget.CurrentHP <= 0 });
        }

        /// <summary>
        /// Applies a list of key changes to one pet, with all increases first and then all
        /// decreases. Entries with a Value of 0 are in neither group and are ignored. Each entry
        /// rolls on its own, and only a successful roll invokes the caller's change and shows the
        /// effect and message.
        /// </summary>
        private IEnumerator KeyChange(List<KeyChange> keyChanges, BattlePetData pet, string effectName, Action<KeyChange> changeAction)
        {
            var petNickName = pet.NickName == "" ? pet.GetInfoData().Name.Localized() : pet.NickName;
            // FindAll keeps the list's order, so several raises show in their config order.
            var upKeyChangeList = keyChanges.FindAll(d => d.Value > 0);
            if(upKeyChangeList.Count > 0)
            {
                foreach (var upAbilityChange in upKeyChangeList)
                {
                    // A roll at or above Probability skips the entry. A Probability of 0.3 applies
                    // the change on roughly 30% of uses.
                    if (UnityEngine.Random.Range(0f, 1f) >= upAbilityChange.Probability)
                        continue;
                    // The data changes before the animation, and the caller's callback also sets
                    // hasAnyChange in Execute.
                    changeAction.Invoke(upAbilityChange);
                    // The effect name is the caller's target effect with "_Up" added, or "_Down"
                    // for decreases below.
                    yield return this.SceneMgr.PresentationHandler.PetActionEffect(pet, $"{effectName}_Up");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} {1} Up!".Localized(), petNickName, upAbilityChange.Key.Localized())}");
                }
            }

            var downKeyChangeList = keyChanges.FindAll(d => d.Value < 0);
            if (downKeyChangeList.Count > 0)
            {
                foreach (var downAbilityChange in downKeyChangeList)
                {
                    // Drops use the same roll as raises.
                    if (UnityEngine.Random.Range(0f, 1f) >= downAbilityChange.Probability)
                        continue;
                    changeAction.Invoke(downAbilityChange);
                    yield return this.SceneMgr.PresentationHandler.PetActionEffect(pet, $"{effectName}_Down");
                    yield return this.SceneMgr.PresentationHandler.ShowBattleMsg($"{string.Format("{0} {1} Down!".Localized(), petNickName, downAbilityChange.Key.Localized())}");
                }
            }
        }

        /// <summary>
        /// Gives this action the game's architecture, which GetModel and GetSystem resolve against.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture() => Game.Interface;
    }
}
