/*
 * Chooses one enemy action per turn through a fixed chain of checks followed by a scoring pass.
 * DecideAction first caches the HP ratio in a field. It then asks ShouldRecoverSP whether to rest,
 * and skips the turn when the pet has no skills. Otherwise it calls ScoreSkills, which reads that
 * cached ratio, each skill's config and the round history, and returns one score per affordable
 * skill. The list is sorted high to low and passed to WeightedRandomPick, which turns the scores
 * into draw weights. Each branch writes its reasoning into one StringBuilder, sends it to
 * Debug.Log once, and queues exactly one action on the flow controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cfg.pet;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 默认敌人AI行为 - 基于评分的智能决策系统
    /// 对所有未显式配置AI的怪物生效
    /// </summary>
    public class DefaultEnemyBehavior : IEnemyBehavior
    {
        // ============ 决策阈值常量 ============
        private const float LOW_HP_RATIO = 0.25f;         // 自身HP低于25%触发防御/回复
        private const float LOW_STM_RATIO = 0.35f;        // 自身STM低于35%触发恢复
        /// <summary>
        /// ScoreSkills also treats a correction below 1/1.1 (about 0.909) as resisted, so the band
        /// from about 0.909 up to 1.1 counts as neutral and changes nothing.
        /// </summary>
        private const float SUPER_EFFECTIVE = 1.1f;       // 克制阈值(元素修正>此值算克制)
        private const float ACCURACY_MIN_RATIO = 0.7f;    // 命中率低于此比例触发惩罚
        private const float ATTACK_BASE_BONUS = 80;       // 攻击技能基础加分
        private const float REPEAT_PENALTY_LAST_ROUND = 50; // 近期使用惩罚(上回合)
        private const float REPEAT_PENALTY_TWO_ROUNDS_AGO = 30; // 近期使用惩罚(2回合前)
        /// <summary>
        /// Besides being the three-rounds-ago penalty, this value of 15 is also added as the bonus
        /// for a self buff and for an enemy debuff in ScoreSkills.
        /// </summary>
        private const float REPEAT_PENALTY_THREE_ROUNDS_AGO = 15; // 近期使用惩罚(3回合前)

        /// <summary>缓存的敌方HP比例, 供逻辑方法使用</summary>
        private float mEnemyHpRatio;

        /// <summary>
        /// The checks run in priority order, and each one returns right after queueing its action,
        /// so a later check is reached only when every earlier one declined. mEnemyHpRatio must be
        /// set here before ScoreSkills runs, because the HP-based bonuses and penalties read this
        /// field rather than recomputing the ratio.
        /// </summary>
        public void DecideAction(
            BattlePetData enemy,
            BattlePetData player,
            BattleFlowController battleFlowController)
        {
            StringBuilder log = new StringBuilder();
            string enemyName = enemy.GetInfoData().Name.Localized();
            // Kept in a field rather than a local because ScoreSkills reads it. For example, 30 of
            // 120 HP gives 0.25, which is not below LOW_HP_RATIO, so the low-HP rules stay off at
            // exactly a quarter.
            mEnemyHpRatio = (float)enemy.CurrentHP / enemy.HP;
            float stmRatio = (float)enemy.CurrentSTM / enemy.STM;

            log.AppendLine($"[DefaultEnemyBehavior] ======== AI决策: {enemyName} ========");
            log.AppendLine($"状态: HP={enemy.CurrentHP}/{enemy.HP} ({mEnemyHpRatio:P1}), STM={enemy.CurrentSTM}/{enemy.STM} ({stmRatio:P1}), 防御状态={enemy.DefenseState}");
            log.AppendLine($"技能: [{string.Join(", ", enemy.BattleSkills)}], 异常: {(ConditionsType)enemy.Condition.Value}, 能力: [{string.Join(", ", enemy.AbilityLevels.Select(kv => $"{kv.Key}={kv.Value}"))}]");

            var battleSystem = Game.Interface.GetSystem<BattleSystem>();

            // ============ Priority 1: 有机会恢复STM时优先恢复 ============
            if (ShouldRecoverSP(enemy, stmRatio, log))
            {
                log.AppendLine($"<< 决定: 恢复STM (STM={enemy.CurrentSTM}, 比例={stmRatio:P1})");
                Debug.Log(log.ToString());
                battleFlowController.AddAction(new RecoverSPBattleAction
                {
                    User = enemy,
                    Team = TeamType.ENEMY
                });
                return;
            }

            // ============ Priority 2: 没有技能可用 -> 跳过回合 ============
            if (enemy.BattleSkills.Count == 0)
            {
                log.AppendLine("<< 决定: 跳过回合 (无可用技能)");
                Debug.Log(log.ToString());
                battleFlowController.AddAction(new SkipCurrentTurnBattleAction
                {
                    User = enemy,
                    Team = TeamType.ENEMY
                });
                return;
            }

            // ============ Priority 3: 评分系统选择最优技能 ============
            var scoredSkills = ScoreSkills(enemy, player, battleSystem, log);

            // 按评分从高到低排序
            scoredSkills.Sort((a, b) => b.Score.CompareTo(a.Score));

            // 检查是否大部分技能因STM不足被排除
            // 技能池总数 vs 可用技能数, 如果可用技能少于一半, 优先恢复STM
            if (scoredSkills.Count < enemy.BattleSkills.Count / 2f)
            {
                // Compares against half the pool as a float. With 5 skills and 2 affordable, 2 <
                // 2.5 and STM is recovered. With 4 skills and 2 affordable, 2 < 2 is false and the
                // turn goes on to pick a skill.
                log.AppendLine($"<< 决定: 过半技能因STM不足被排除 ({scoredSkills.Count}/{enemy.BattleSkills.Count}), 优先恢复STM");
                Debug.Log(log.ToString());
                battleFlowController.AddAction(new RecoverSPBattleAction
                {
                    User = enemy,
                    Team = TeamType.ENEMY
                });
                return;
            }

            // 打印评分排名
            log.AppendLine("---- 评分排名 ----");
            foreach (var scored in scoredSkills)
            {
                // Used only for the log line; like ScoreSkills, it expects every SkillID to be a
                // key in DataMap.
                var skillCfg = battleSystem.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[scored.SkillID];
                log.AppendLine($"  [{scored.SkillID}]{skillCfg.Name.Localized()} => 评分={scored.Score:F1}, STM消耗={skillCfg.Spend}");
            }

            if (scoredSkills.Count > 0)
            {
                // The highest score is only the most likely pick, not a certain one, because
                // WeightedRandomPick draws in proportion to shifted scores.
                var chosen = WeightedRandomPick(scoredSkills, log);
                var chosenCfg = battleSystem.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[chosen.SkillID];
                log.AppendLine($"<< 决定: 使用技能 [{chosen.SkillID}]{chosenCfg.Name.Localized()} (评分={chosen.Score:F1}, 加权随机选择)");
                Debug.Log(log.ToString());
                // The player pet is passed as Target for every chosen skill, whatever that skill's
                // effects are.
                battleFlowController.AddAction(new UseSkillBattleAction
                {
                    SkillID = chosen.SkillID,
                    User = enemy,
                    Target = player,
                    Team = TeamType.ENEMY
                });
            }
            else
            {
                // 所有技能STM都不够, 恢复STM
                log.AppendLine("<< 决定: 所有技能STM不足, 恢复STM");
                Debug.Log(log.ToString());
                battleFlowController.AddAction(new RecoverSPBattleAction
                {
                    User = enemy,
                    Team = TeamType.ENEMY
                });
            }
        }

        /// <summary>
        /// 判断敌人是否应该优先回复STM
        /// </summary>
        private bool ShouldRecoverSP(BattlePetData enemy, float stmRatio, StringBuilder log)
        {
            // CurrentSTM极低
            if (enemy.CurrentSTM <= 5)
            {
                // The first check that hits wins. For example, 5 STM triggers this check; 30 of
                // 100 (0.30) triggers the ratio check; and 50 of 100 with every skill costing 60
                // triggers the cost check.
                log.AppendLine($"ShouldRecoverSP: STM<=5, 需要恢复");
                return true;
            }

            // STM低于阈值
            if (stmRatio <= LOW_STM_RATIO)
            {
                log.AppendLine($"ShouldRecoverSP: STM比例={stmRatio:P1}<={LOW_STM_RATIO:P1}, 需要恢复");
                return true;
            }

            // 所有技能都消耗比当前STM多
            bool allTooExpensive = enemy.BattleSkills.All(skillId =>
                Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillId].Spend > enemy.CurrentSTM);
            // All over an empty skill list is true, so a pet with no skills also gets a recovery
            // here.
            if (allTooExpensive)
            {
                log.AppendLine($"ShouldRecoverSP: 所有技能消耗>当前STM={enemy.CurrentSTM}, 需要恢复");
                return true;
            }

            return false;
        }

        /// <summary>
        /// 评分结构
        /// </summary>
        private struct ScoredSkill
        {
            /// <summary>
            /// Score can go negative after penalties; WeightedRandomPick shifts all scores before
            /// using them as weights.
            /// </summary>
            public int SkillID;
            public float Score;
        }

        /// <summary>
        /// 对所有技能进行评分, 返回候选列表
        /// </summary>
        private List<ScoredSkill> ScoreSkills(BattlePetData enemy, BattlePetData player, BattleSystem battleSystem, StringBuilder log)
        {
            // Builds one entry per affordable skill. Unaffordable skills are logged and left out,
            // so the returned list can be shorter than BattleSkills, and DecideAction compares the
            // two counts.
            var scoredSkills = new List<ScoredSkill>();
            var skillConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill;

            // 获取历史动作记录: 最近几回合内的AI和玩家动作
            var roundHistory = BattleSceneMgr.Instance.DataContext.RoundHistory;
            // The current round, compared below with the round of each skill's last use to size
            // the repeat penalty.
            var curRound = BattleSceneMgr.Instance.DataContext.RoundNumber;

            log.AppendLine("---- 技能评分明细 ----");

            // Scores are additive, so a skill with several action types collects every section
            // that applies, for example an attack that also heals.
            foreach (var skillId in enemy.BattleSkills)
            {
                var skillCfg = skillConfig.DataMap[skillId];
                float score = 0;
                var scoreDetail = new StringBuilder();
                scoreDetail.Append($"  [{skillId}]{skillCfg.Name.Localized()}: ");

                // ---- STM消耗检查 ----
                if (skillCfg.Spend > enemy.CurrentSTM)
                {
                    scoreDetail.Append($"跳过 (STM不足, 需要{skillCfg.Spend}, 当前{enemy.CurrentSTM})");
                    log.AppendLine(scoreDetail.ToString());
                    continue;
                }

                bool hasAttack = skillCfg.ActionTypeList.Contains(BattleSkillActionType.Attack);
                bool hasAbilityChange = skillCfg.ActionTypeList.Contains(BattleSkillActionType.AbilityChange);
                bool hasAttrChange = skillCfg.ActionTypeList.Contains(BattleSkillActionType.AttrChange);
                bool hasConditions = skillCfg.ActionTypeList.Contains(BattleSkillActionType.Conditions);
                bool hasDefense = skillCfg.ActionTypeList.Contains(BattleSkillActionType.Defense);
                bool hasHPChange = skillCfg.ActionTypeList.Contains(BattleSkillActionType.HPChange);

                // ---- 1. 攻击技能评分 ----
                if (hasAttack)
                {
                    score += ATTACK_BASE_BONUS; // 攻击技能基础加分
                    scoreDetail.Append($"攻击基础+{ATTACK_BASE_BONUS} ");

                    float eleCorrection = battleSystem.ComputeElementCorrection(skillCfg.Element, player.ConfigID);
                    if (eleCorrection > SUPER_EFFECTIVE)
                    {
                        // For example, a correction of 1.5 adds 1.5 × 40 = 60, so stronger
                        // advantages earn proportionally more than the threshold alone.
                        float bonus = eleCorrection * 40;
                        score += bonus;
                        scoreDetail.Append($"克制+{bonus:F1} ");
                    }
                    else if (eleCorrection < 1f / 1.1f)
                    {
                        score -= 20;
                        scoreDetail.Append($"被抵抗-20 ");
                    }

                    // 威力越高评分越高
                    float powerBonus = skillCfg.Power * 0.15f;
                    // Scales linearly with power, so power 80 adds 12.
                    score += powerBonus;
                    scoreDetail.Append($"威力+{powerBonus:F1} ");

                    // 暴击属性加分
                    if (skillCfg.CanCritical)
                    {
                        score += 5;
                        scoreDetail.Append($"暴击+5 ");
                    }
                }

                // ---- 2. Buff/Debuff 技能评分 ----
                if (hasAbilityChange || hasAttrChange)
                {
                    // Both flags lead here, and both checks read only the AbilityChange entries. A
                    // skill that has a self buff and an enemy debuff earns both bonuses.
                    bool hasBuffToSelf = skillCfg.AbilityChange.Any(c =>
                        c.ActionTargetType == BattleActionTargetType.Self && c.Value > 0);
                    bool hasDebuffToEnemy = skillCfg.AbilityChange.Any(c =>
                        c.ActionTargetType == BattleActionTargetType.Enemy && c.Value < 0);

                    // 自身Buff: 仅在所有能力均未叠满时加分
                    if (hasBuffToSelf)
                    {
                        // The bonus needs every own ability level below 6, so a single maxed level
                        // withholds it entirely.
                        bool allAbilityNotMaxed = enemy.AbilityLevels.Values.All(v => v < 6);
                        if (allAbilityNotMaxed)
                        {
                            score += REPEAT_PENALTY_THREE_ROUNDS_AGO; // 自身有Buff可提升 => 加分
                            scoreDetail.Append($"自Buff+15 ");
                        }
                    }

                    // 敌方Debuff: 仅在敌方所有能力均未降低时加分
                    if (hasDebuffToEnemy)
                    {
                        // The bonus needs every player ability level at 0 or above; any lowered
                        // level withholds it.
                        bool allEnemyNotMin = player.AbilityLevels.Values.All(v => v >= 0);
                        if (allEnemyNotMin)
                        {
                            score += REPEAT_PENALTY_THREE_ROUNDS_AGO; // 敌方有能力可降低 => 加分
                            scoreDetail.Append($"敌Debuff+15 ");
                        }
                    }
                }

                // ---- 3. 状态效果评分 ----
                if (hasConditions)
                {
                    // Each matching entry adds again, so a skill with two enemy condition entries
                    // gets +40 while the player has no condition.
                    foreach (var condChange in skillCfg.ConditionsChange)
                    {
                        if (condChange.ActionTargetType == BattleActionTargetType.Enemy
                            && player.Condition.Value == 0) // 敌方无异常
                        {
                            score += 20; // 敌方异常价值
                            // Enum.Parse throws if Key is not the name of a ConditionsType member,
                            // so condition keys in the config must match the enum names.
                            scoreDetail.Append($"敌异常({System.Enum.Parse<ConditionsType>(condChange.Key)})+20 ");
                        }
                        else if (condChange.ActionTargetType == BattleActionTargetType.Self
                            && enemy.Condition.Value != 0 // 自身有异常
                            && condChange.Value < 0)      // 释放异常变为0
                        {
                            score += 25; // 解自身异常价值更高
                            scoreDetail.Append($"解自身异常+25 ");
                        }
                    }
                }

                // ---- 4. 回复技能评分 (仅HP极低时触发) ----
                if (hasHPChange)
                {
                    // Requires both a positive self HP entry and the cached ratio below 0.25. At
                    // or above a quarter, a healing skill gets nothing from this section.
                    if (skillCfg.HpChange.Any(h =>
                        h.ActionTargetType == BattleActionTargetType.Self && h.Value > 0) // 自身回血
                        && mEnemyHpRatio < LOW_HP_RATIO) // 自身HP低于阈值
                    {
                        score += 30;
                        scoreDetail.Append($"自回血(HP<{LOW_HP_RATIO:P1})+30 ");
                    }
                }

                // ---- 5. 防御技能评分 ----
                if (hasDefense && mEnemyHpRatio < LOW_HP_RATIO
                    && enemy.DefenseState == 0) // 自身HP极低, 当前回合未防御
                {
                    // The bonus is given only while DefenseState is 0, so it is not granted again
                    // while that state is set.
                    score += 20;
                    scoreDetail.Append($"防御姿态+20 ");
                }

                // ---- 6. 命中率影响 ----
                float accuracyRatio = skillCfg.Accuracy / 100f;
                // Accuracy is on a 0 to 100 scale. For example, 60 gives 0.6, which is below 0.7,
                // and costs 15, but only while HP is under a quarter.
                if (accuracyRatio < ACCURACY_MIN_RATIO && mEnemyHpRatio < LOW_HP_RATIO)
                {
                    score -= 15; // 低命中技能在血量低时风险更高
                    scoreDetail.Append($"低命中({accuracyRatio:P1})惩罚-15 ");
                }

                // ---- 7. 重复使用惩罚 ----

                // ---- 7.1 查找该技能最近一次使用的回合 ----
                int lastUsedRound = 0;
                // Scans from the newest record backwards and stops at the first use of this skill
                // by a pet with the same ConfigID, so only the latest use counts. Any pet sharing
                // that ConfigID matches.
                for (int i = roundHistory.Count - 1; i >= 0; i--)
                {
                    var record = roundHistory[i];
                    if (record.Action is UseSkillBattleAction skillAction &&
                        record.Action.User.ConfigID == enemy.ConfigID &&
                        skillAction.SkillID == skillId)
                    {
                        lastUsedRound = record.RoundNumber;
                        break;
                    }
                }

                // ---- 7.2 根据回合差分级惩罚 ----
                if (lastUsedRound > 0)
                {
                    // A lastUsedRound of 0 is treated as no use. For example, current round 7 and
                    // a last use in round 5 give a gap of 2 and cost 30; a gap of 4 or more costs
                    // nothing.
                    int roundDiff = curRound - lastUsedRound;
                    if (roundDiff == 1)
                    {
                        score -= REPEAT_PENALTY_LAST_ROUND;
                        scoreDetail.Append($"重复惩罚({roundDiff}回合前用过)-{REPEAT_PENALTY_LAST_ROUND} ");
                    }
                    else if (roundDiff == 2)
                    {
                        score -= REPEAT_PENALTY_TWO_ROUNDS_AGO;
                        scoreDetail.Append($"重复惩罚({roundDiff}回合前用过)-{REPEAT_PENALTY_TWO_ROUNDS_AGO} ");
                    }
                    else if (roundDiff == 3)
                    {
                        score -= REPEAT_PENALTY_THREE_ROUNDS_AGO;
                        scoreDetail.Append($"重复惩罚({roundDiff}回合前用过)-{REPEAT_PENALTY_THREE_ROUNDS_AGO} ");
                    }
                }

                scoreDetail.Append($"=> 总分={score:F1}");
                log.AppendLine(scoreDetail.ToString());

                scoredSkills.Add(new ScoredSkill
                {
                    SkillID = skillId,
                    Score = score
                });
            }

            return scoredSkills;
        }

        /// <summary>
        /// 加权随机选择: 评分越高概率越大, 避免每次都用同一个招式
        /// 策略: 将所有评分加上偏移量使最低分也拥有合理概率
        /// </summary>
        private ScoredSkill WeightedRandomPick(List<ScoredSkill> scoredSkills, StringBuilder log)
        {
            // 找到最低评分, 加上偏移量避免负数和0概率
            float minScore = scoredSkills.Min(s => s.Score);
            // The list must be non-empty, since Min throws on an empty sequence; DecideAction only
            // calls this when Count > 0. A lowest score of -10 gives a shift of 11, so that skill
            // weighs 1. With no negative scores the shift is 1, so a score of 0 still weighs 1.
            // Scores 100, 40 and -10 become weights 111, 51 and 1, totalling 163.
            float shift = minScore < 0f ? -minScore + 1f : 1f;

            float totalWeight = scoredSkills.Sum(s => s.Score + shift);
            // Unity's float Random.Range includes both ends, so the value can equal totalWeight;
            // the >= test below still stops at the last skill in that case.
            float randomValue = UnityEngine.Random.Range(0f, totalWeight);

            log.AppendLine($"---- 加权随机: 偏移={shift:F1}, 总权重={totalWeight:F1}, 随机值={randomValue:F1} ----");

            // Walks the sorted list, adding up weights. With weights 111, 51 and 1, a draw of 120
            // passes 111 and stops at 162 on the second skill.
            float cumulative = 0;
            for (int i = 0; i < scoredSkills.Count; i++)
            {
                float w = scoredSkills[i].Score + shift;
                cumulative += w;
                log.AppendLine($"  [{scoredSkills[i].SkillID}] 权重={w:F1}, 累计={cumulative:F1}{(cumulative >= randomValue ? " ← 选中" : "")}");
                if (cumulative >= randomValue)
                {
                    return scoredSkills[i];
                }
            }

            // fallback
            return scoredSkills[scoredSkills.Count - 1];
        }
    }
}
