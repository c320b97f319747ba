/*
 * Settles the random parts of a battle, reading tables through ConfigModel: hit chance, damage
 * with element and critical factors, capture rolls, status conditions, skill-use checks, wild pet
 * choice and experience. Game progress is kept in game state flags, read through
 * Query_GetGameStateFlag and written through Command_SetGameStateFlag. OnInit hooks the new-day
 * event to reset the daily race count and update race status. Rolls use UnityEngine.Random, so
 * results vary between runs, and each settlement writes its inputs and outcome to the Unity log.
 * Most lookups index DataMap directly, so callers must pass IDs that exist in the tables.
 */
using QFramework;
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// Payload for the end of an encounter: which encounter it was, the resulting battle state and
    /// a level difference.
    /// </summary>
    public class BattleEndEvent
    {
        public int EnemyEncounterID;
        public BattleState BattleState;
        public int LevelDifference;
    }
    public class BattleSystem : AbstractSystem
    {
        protected override void OnInit()
        {
            // On each NewDayChangeEvent, the daily point race count flag is sent with DefaultValue
            // 0. Then, if race status is 1 and the stored race score has reached
            // EliminationScoreThreshold, the status is set to 2. Any other status is left alone.
            TypeEventSystem.Global.Register<NewDayChangeEvent>(EventData =>
            {
                Architecture<Game>.Interface.SendCommand<int>(new Command_SetGameStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount,
                    Key = ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount,
                    DefaultValue = 0
                });
                int tmpStatus = Architecture<Game>.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_RaceStatus });
                int tmpRaceScore = Architecture<Game>.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore });
                if (tmpStatus == 1 && tmpRaceScore >= ConfigModel.EliminationScoreThreshold)
                {
                    //失败
                    Architecture<Game>.Interface.SendCommand<int>(new Command_SetGameStateFlag<int>()
                    {
                        Flag = ConfigModel.Flag_PlayerModel_RaceStatus,
                        Key = ConfigModel.Flag_PlayerModel_RaceStatus,
                        DefaultValue = 2
                    });
                }
            });

        }
        public void Init()
        {

        }
        /// <summary>
        /// A repeatable encounter can always be fought. Otherwise the flag keyed
        /// "{EnemyEncounterRecord}_{id}" must still be 0, so any nonzero record blocks the fight.
        /// </summary>
        public bool CanBattleRepeat(int EnemyEncounterID)
        {
            bool tmpCanBattle = false;
            if (this.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[EnemyEncounterID].IsRepeat)
            {
                tmpCanBattle = true;
            }
            else
            {
                int tmpEnemyEncounterRecord = Architecture<Game>.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_{EnemyEncounterID}" });
                if (tmpEnemyEncounterRecord == 0)
                {
                    tmpCanBattle = true;
                }
            }
            return tmpCanBattle;
        }
        /// <summary>
        /// Experience is baseEXP × enemy_level / (5 × splitCount), scaled by ((2 × enemy + 10) /
        /// (enemy + self + 10))^2.5, then plus 1 and times correction. For example, inputs 100, 10,
        /// 1, 10, 1 give val 200, ratio 1 and result 201. A self_level below the enemy's pushes the
        /// ratio above 1, and splitCount 0 yields infinity in float.
        /// </summary>
        public float EXPSettlement(float baseEXP, float enemy_level, float splitCount, float self_level, float correction)
        {
            var val = baseEXP * enemy_level / (5 * splitCount);
            var val2 = (2 * enemy_level + 10f) / (enemy_level + self_level + 10);
            return ((val * Mathf.Pow(val2, 2.5f)) + 1) * correction;
        }

        /// <summary>
        /// 命中结算
        /// </summary>
        /// <param name="userPetData"></param>
        /// <param name="targetPetData"></param>
        /// <param name="skillID"></param>
        /// <returns>返回是否命中</returns>
        public bool HitSettlement(BattlePetData userPetData, BattlePetData targetPetData, int skillID, float CorrectionValue = 1)
        {
            var abilityCfg = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[cfg.pet.BattleAbilityType.HIT];
            // Permanent and temporary levels are added and clamped to the table's range before the
            // lookup, because AbilityValueList is searched by exact level.
            var hitAbilityLevel = Mathf.Clamp(userPetData.AbilityLevels[cfg.pet.BattleAbilityType.HIT] + userPetData.TempAbilityLevels[cfg.pet.BattleAbilityType.HIT], abilityCfg.MinLevel, abilityCfg.MaxLevel);
            // Blindness forces the level to zero or below: +2 becomes -2, while -1 stays -1.
            if (userPetData.Condition.Value == (int)cfg.pet.ConditionsType.Blind)
            {
                hitAbilityLevel = -Mathf.Abs(hitAbilityLevel);
            }
            var evasCfg = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[cfg.pet.BattleAbilityType.EVAS];
            var dodgeAbilityLevel = Mathf.Clamp(targetPetData.AbilityLevels[cfg.pet.BattleAbilityType.EVAS] + targetPetData.TempAbilityLevels[cfg.pet.BattleAbilityType.EVAS], evasCfg.MinLevel, evasCfg.MaxLevel);
            // A blind target loses any positive evasion level in the same way, which makes it
            // easier to hit.
            if (targetPetData.Condition.Value == (int)cfg.pet.ConditionsType.Blind)
            {
                dodgeAbilityLevel = -Mathf.Abs(dodgeAbilityLevel);
            }
            float skillHitRate = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID].Accuracy;
            float hitRate = this.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[cfg.pet.BattleAbilityType.HIT].AbilityValueList.Find(d => d.Level == hitAbilityLevel).Value;
            float dodgeRate = this.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[cfg.pet.BattleAbilityType.EVAS].AbilityValueList.Find(d => d.Level == dodgeAbilityLevel).Value;
            // Dividing by 100 treats Accuracy as a percentage. With accuracy 90, correction 1 and
            // both multipliers at 1, the chance is 0.9, so a roll under 0.9 hits.
            float finalHitRate = skillHitRate * CorrectionValue * hitRate * dodgeRate / 100f;
            float roll = UnityEngine.Random.Range(0f, 1f);
            UnityEngine.Debug.Log(this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID].Name.Localized() +
                $" 命中结算：\n" +
                $"--基础技能命中值：{skillHitRate}\n" +
                $"--命中等级修正值：{hitRate}\n" +
                $"--躲闪等级修正值：{dodgeRate}\n" +
                $"--实际命中率:{finalHitRate}，Roll值：{roll}");
            if (roll < finalHitRate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 伤害结算
        /// </summary>
        /// <param name="userPetData"></param>
        /// <param name="targetPetData"></param>
        /// <param name="skillID"></param>
        /// <returns></returns>
        public int DamageSettlement(BattlePetData userPetData, BattlePetData targetPetData, int skillID, cfg.pet.BattleEnvironmentType environmentType)
        {
            var allAbilityCfg = this.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement; //属性等级修正表
            //获取技能信息
            var skillInfo = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID];
            //基础伤害 威力值
            float skillPower = skillInfo.Power;
            //决定元素相克的起点
            cfg.pet.Element atkElement = skillInfo.Element;
            //攻击力数
            float atkAbilityVal = skillInfo.Type == cfg.pet.BattleSkillType.PHYSICAL ? userPetData.ATK : userPetData.SATK;
            //攻防修正 （根据技能类型选择物理或者魔法攻击力修正信息）
            cfg.pet.BattleAbilityType battleAtkAbilityType = skillInfo.Type == cfg.pet.BattleSkillType.PHYSICAL ? cfg.pet.BattleAbilityType.ATK : cfg.pet.BattleAbilityType.SATK;
            var tmpAtkValue = allAbilityCfg.DataMap[battleAtkAbilityType].AbilityValueList.Find(d => d.Level == userPetData.AbilityLevels[battleAtkAbilityType]).Value;
            atkAbilityVal *= tmpAtkValue;
            //防御力数
            float defAbilityVal = skillInfo.Type == cfg.pet.BattleSkillType.PHYSICAL ? targetPetData.DEF : targetPetData.SDEF;
            //攻防修正 （根据技能类型选择物理或者魔法防御力修正信息）
            cfg.pet.BattleAbilityType battleDefAbilityType = skillInfo.Type == cfg.pet.BattleSkillType.PHYSICAL ? cfg.pet.BattleAbilityType.DEF : cfg.pet.BattleAbilityType.SDEF;
            var tmpDefValue = allAbilityCfg.DataMap[battleDefAbilityType].AbilityValueList.Find(d => d.Level == targetPetData.AbilityLevels[battleDefAbilityType]).Value;
            defAbilityVal *= tmpDefValue;
            //等级
            float level = userPetData.Level;
            //攻防比
            float atkDefRatio = atkAbilityVal / defAbilityVal;
            //最终伤害计算
            float levelCorrection = (2 * level / 5) + 2f;
            // Level 50 gives a level correction of 22. With power 40 and equal attack and defence,
            // raw damage is 22 × 40 × 1 / 50 + 2 = 19.6. The flat + 2 keeps raw damage at 2 or
            // more whenever the inputs are non-negative.
            float rawDamage = (((levelCorrection * skillPower * atkDefRatio) / 50f) + 2f);
            //元素克制系数
            float elementCorrection = ComputeElementCorrection(atkElement, targetPetData.ConfigID);
            //暴击系数
            float criticalCorrection = 1f;
            float criticalValue = 0;
            // Skills that cannot crit skip this roll. Otherwise the CRIT table value for the
            // user's level is the chance, and a roll under it multiplies damage by 1.5.
            if (skillInfo.CanCritical)
            {
                float rollCritical = UnityEngine.Random.Range(0f, 1f);
                //暴击概率修正
                criticalValue = this.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[cfg.pet.BattleAbilityType.CRIT].AbilityValueList.Find(d => d.Level == userPetData.AbilityLevels[cfg.pet.BattleAbilityType.CRIT]).Value;
                if (rollCritical < criticalValue)
                {
                    criticalCorrection *= 1.5f;
                }
            }
            float randomCorrection = UnityEngine.Random.Range(0.95f, 1f);
            // Example: raw 19.6, random 1, element 2 and no crit give 39.2, which rounds to 39. An
            // element factor of 0 yields 0 damage.
            int finalDamage = Mathf.RoundToInt(rawDamage * randomCorrection * elementCorrection * criticalCorrection);
            Debug.Log(
                $"{skillInfo.Name.Localized()} 伤害结算：\n" +
                $"--基础伤害：{rawDamage}\n" +
                $"--伤害浮动(0.95 ~ 1)：{randomCorrection}\n" +
                $"--元素克制修正：{elementCorrection}\n" +
                $"--暴击伤害修正：{criticalCorrection}\n" +
                $"--最终伤害：{finalDamage}");

            return finalDamage;
        }

        /// <summary>
        /// 计算我方当前战斗技能对敌方目标的元素相克系数
        /// </summary>
        /// <param name="skillElement"></param>
        /// <param name="PetConfigID"></param>
        /// <returns></returns>
        public float ComputeElementCorrection(cfg.pet.Element skillElement, int PetConfigID)
        {
            var EleCorrect = 1f;
            //技能元素克制值！
            var eleRestric = this.GetModel<ConfigModel>().GetTable().TBElementalRestrictionRelationship.DataMap[skillElement];
            //目标元素包含
            var targetCfg = this.GetModel<ConfigModel>().GetTable().TBPet.DataMap[PetConfigID];
            // Elements is a bit-flag set, so a target with two elements gets both factors
            // multiplied in: Water and Fire with factors 2 and 0.5 give 1. A target with none of
            // the listed flags keeps 1.
            if ((targetCfg.Elements & cfg.pet.Element.Normal) != 0)
            {
                EleCorrect *= eleRestric.Normal;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Water) != 0)
            {
                EleCorrect *= eleRestric.Water;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Fire) != 0)
            {
                EleCorrect *= eleRestric.Fire;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Nature) != 0)
            {
                EleCorrect *= eleRestric.Nature;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Wind) != 0)
            {
                EleCorrect *= eleRestric.Wind;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Mineral) != 0)
            {
                EleCorrect *= eleRestric.Mineral;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Electric) != 0)
            {
                EleCorrect *= eleRestric.Electric;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Dark) != 0)
            {
                EleCorrect *= eleRestric.Dark;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Mystery) != 0)
            {
                EleCorrect *= eleRestric.Mystery;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Poison) != 0)
            {
                EleCorrect *= eleRestric.Poison;
            }
            if ((targetCfg.Elements & cfg.pet.Element.Insect) != 0)
            {
                EleCorrect *= eleRestric.Insect;
            }
            return EleCorrect;
        }
        /// <summary>
        /// 捕获结算
        /// </summary>
        /// <param name="targetPet">目标宠物</param>
        /// <returns>返回的是 Roll 点四次结果</returns>
        public bool[] CaptureSettlement(BattlePetData targetPet, float captureValue)
        {
            bool[] rollResult = new bool[4];
            // The HP factor is (3·max − 2·current) / (3·max). It is 1/3 at full health, 2/3 at
            // half health (100 max and 50 current give 200/300), and 1 at zero HP.
            float HPMultiplier = (3f * targetPet.HP - 2f * targetPet.CurrentHP) / (3f * targetPet.HP);
            //捕获系数
            float catchRate = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataMap[targetPet.ConfigID].CaptureCorrection;
            // Sleep doubles the chance, and Frozen, Poison or Paralyzed multiply it by 1.5. Any
            // other condition leaves the multiplier at 1.
            float stateMultiplier = 1;
            if (targetPet.Condition.Value == (int)(cfg.pet.ConditionsType.Asleep))
            {
                stateMultiplier = 2f;
            }
            else if (targetPet.Condition.Value == (int)(cfg.pet.ConditionsType.Frozen) || targetPet.Condition.Value == (int)(cfg.pet.ConditionsType.Poison) || targetPet.Condition.Value == (int)(cfg.pet.ConditionsType.Paralyzed))
            {
                stateMultiplier = 1.5f;
            }
            float adjustedRate = HPMultiplier * catchRate * captureValue * stateMultiplier;
            // All four rolls test the same rate independently, and the caller receives each result
            // rather than a single verdict. A rate of 0.5 gives every roll an even chance.
            for (int i = 0; i < 4; i++)
            {
                rollResult[i] = UnityEngine.Random.value < adjustedRate;
            }
            Debug.Log(
                 "捕获结算：\n" +
                $"--基础捕获率：{catchRate}\n" +
                $"--血量系数：{HPMultiplier}\n" +
                $"--葫芦系数：{captureValue}\n" +
                $"--状态系数：{stateMultiplier}\n" +
                $"--最终概率：{adjustedRate}\n" +
                $"--四次roll点结果：{rollResult[0]},{rollResult[1]},{rollResult[2]},{rollResult[3]}");
            return rollResult;
        }
        /// <summary>
        /// 获取当前战斗遭遇BOSS配置信息
        /// </summary>
        public cfg.enemy.EnemyEncounter GetBattleConfigInfo()
        {
            // Encounter ID 0 means no encounter is active, so null is returned instead of a table
            // row.
            var encounterID = Architecture<Game>.Interface.SendQuery<int>(new Query_EnemyEncounterConfigID());
            if (encounterID == 0)
            {
                return null;
            }
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[encounterID];
        }

        /// <summary>
        /// 获取一只随机的野生宠物ID
        /// </summary>
        /// <returns></returns>
        public int GetRandomWildPetID()
        {
            // One roll is shared by every tier, so the thresholds are cumulative. With all tiers
            // present, 5★ takes 1%, 4★ 3%, 3★ 6%, 2★ 10% and 1★ the remaining 80%. An empty tier
            // passes its band down: with no 5★ pets, a roll of 0.005 picks a 4★.
            float random = UnityEngine.Random.value;
            var encounterTable = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter;
            int encounterID = Architecture<Game>.Interface.SendQuery<int>(new Query_EnemyEncounterConfigID());
            // An encounter ID missing from the table, including 0, returns 0 instead of a pet ID.
            if (!encounterTable.DataMap.ContainsKey(encounterID))
            {
                return 0;
            }
            List<int> petIDs = encounterTable.DataMap[encounterID].EnemyPetId;
            List<cfg.pet.Pet> petList = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataList.FindAll(x => petIDs.Contains(x.Id));
            List<cfg.pet.Pet> list_5star = petList.FindAll(x => x.Rarity == 5);
            if (list_5star.Count > 0 && random < 0.01f)
                return list_5star[UnityEngine.Random.Range(0, list_5star.Count)].Id;
            List<cfg.pet.Pet> list_4star = petList.FindAll(x => x.Rarity == 4);
            if (list_4star.Count > 0 && random < 0.04f)
                return list_4star[UnityEngine.Random.Range(0, list_4star.Count)].Id;
            List<cfg.pet.Pet> list_3star = petList.FindAll(x => x.Rarity == 3);
            if (list_3star.Count > 0 && random < 0.10f)
                return list_3star[UnityEngine.Random.Range(0, list_3star.Count)].Id;
            List<cfg.pet.Pet> list_2star = petList.FindAll(x => x.Rarity == 2);
            if (list_2star.Count > 0 && random < 0.20f)
                return list_2star[UnityEngine.Random.Range(0, list_2star.Count)].Id;
            List<cfg.pet.Pet> list_1star = petList.FindAll(x => x.Rarity == 1);
            if (list_1star.Count > 0)
                return list_1star[UnityEngine.Random.Range(0, list_1star.Count)].Id;
            // Reached only when there are no 1★ pets and the roll missed every higher tier that
            // has pets. The pick is then uniform over all listed pets.
            UnityEngine.Debug.Log("出现了其他意外情况，随机选择一个宠物作为野生动物出战");

            return petList[UnityEngine.Random.Range(0, petList.Count)].Id; ;
        }
        /// <summary>
        /// 状态结算
        /// </summary>
        /// <param name="pet">目标宠物</param>
        /// <param name="conditionsType">结算状态类型</param>
        /// <param name="value">结算值：负数为解除异常，正数为施加异常</param>
        /// <param name="round">异常状态持续回合</param>
        /// <returns></returns>
        public bool ConditionSettlement(BattlePetData pet, cfg.pet.ConditionsType conditionsType, float value, int round)
        {
            //解除异常概率可能性
            if (value < 0 && pet.Condition.Value == (int)conditionsType)//解除条件
            {
                // Range(-1, 0) exceeds value with probability |value|, so value -0.3 cures about
                // 30% of the time. A cure is tried only when the pet already has the named
                // condition; otherwise a negative value falls through and returns false.
                if (UnityEngine.Random.Range(-1f, 0f) > value)
                {
                    pet.SetConditions((int)cfg.pet.ConditionsType.Healthy);
                    pet.ConditionRoundCount.Value = 0;
                    return true;
                }
            }
            //应用异常条件成功概率
            if (value > 0 && UnityEngine.Random.Range(0f, 1f) <= value)
            {
                // The success roll is taken before these checks. A pet that already has any
                // condition rejects a new one, except that Asleep may replace another condition,
                // and the next check stops Asleep stacking on Asleep. A value of 0 never applies
                // anything.
                if (pet.Condition.Value != (int)cfg.pet.ConditionsType.Healthy && conditionsType != cfg.pet.ConditionsType.Asleep)
                {
                    return false;
                }
                //已经睡着了则不能再次入睡
                if (pet.Condition.Value == (int)cfg.pet.ConditionsType.Asleep && conditionsType == cfg.pet.ConditionsType.Asleep)
                {
                    return false;
                }
                //宠物如果有相应的属性则不被附上状态上去
                pet.GetElement(out List<cfg.pet.Element> tmpElement);
                // Pets with the Electric element are immune to Paralyzed.
                if (conditionsType == cfg.pet.ConditionsType.Paralyzed)
                {
                    if (tmpElement.FindIndex(d => (d & cfg.pet.Element.Electric) != 0) != -1)
                    {
                        return false;
                    }
                }
                pet.SetConditions((int)conditionsType);
                pet.ConditionRoundCount.Value = round;
                if (pet.Condition.Value == (int)cfg.pet.ConditionsType.Asleep || pet.Condition.Value == (int)cfg.pet.ConditionsType.Paralyzed)
                {
                    pet.FirstRoundConditionLock = true;
                }

                var tempAbilityAdjustments = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[cfg.pet.BattleSkillActionType.Conditions].TargetEffect;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查该技能是否能够使用
        /// </summary>
        /// <param name="action"></param>
        /// <param name="skill"></param>
        /// <returns></returns>
        public bool CheckSkillUseConditions(UseSkillBattleAction action, cfg.pet.BattleSkill skill, out string msg)
        {
            // msg carries a short reason token. Checks run in order and the first failure wins, so
            // the 25% paralysis roll is taken before the flinch, sleep, stamina and first-turn
            // checks. Stamina is compared with Spend, which is doubled under Confusion: a Spend of
            // 10 then needs 20 STM.
            msg = "succeed";
            //状态影响导致施法失败
            //麻痹会损失行动
            if (action.User.Condition.Value == (int)cfg.pet.ConditionsType.Paralyzed)
            {
                if (UnityEngine.Random.Range(0f, 1f) <= 0.25f)
                {
                    msg = "paralyzed";
                    return false;//失败
                }
            }
            if (action.User.Condition.Value == (int)cfg.pet.ConditionsType.Flinch)
            {
                msg = "flinch";
                return false;//失败 --畏缩
            }
            //入睡状态只能使用指定睡眠时可用技能
            if (action.User.Condition.Value == (int)cfg.pet.ConditionsType.Asleep)
            {
                if (skill.SkillUseConditions.UseOnAsleep == 0)
                {
                    msg = "asleep";
                    return false;
                }
            }
            //pp点数不足
            if (action.User.CurrentSTM < Mathf.RoundToInt((action.User.Condition.Value == (int)cfg.pet.ConditionsType.Confusion) ? skill.Spend * 2 : skill.Spend))//如果是混乱：是两倍的消耗
            {
                //处于混乱状态PP消耗加倍
                msg = "stm";
                return false;
            }
            if (skill.SkillUseConditions.NeedFirstTurn && action.IsFirstTurn != true)
            {
                msg = "firstTurn";
                return false;
            }
            return true;
        }
    }
}
