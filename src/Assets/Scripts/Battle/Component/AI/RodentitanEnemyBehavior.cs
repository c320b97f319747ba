/*
 * Picks an enemy action from a fixed role for each skill slot rather than from the skill's
 * effects. DecideAction first resets any enemy ability level of 6 or more to 0 through
 * CheckAndRemoveBuffs. It then has ScoreSkills score the affordable skills by their position in
 * BattleSkills, keeping only positive scores. After a descending sort, the top skill is used when
 * the pet can pay its STM. An empty list, a top score of 0 or less, or too little STM queues STM
 * recovery instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.pet;
using QFramework;

namespace Torvibex
{
    public class RodentitanEnemyBehavior : IEnemyBehavior
    {
        // 阈值常量
        private const float LOW_STM_RATIO = 0.2f;          // 攻击技能威力评分系数
        private const float SUPER_EFFECTIVE = 1.1f;       // 克制阈值(元素修正>此值算克制)

        // 技能评分结构
        private struct ScoredSkill
        {
            public int SkillID;
            public float Score;
        }

        // 决策
        public void DecideAction(
            BattlePetData enemy,
            BattlePetData player,
            BattleFlowController battleFlowController)
        {
            // This table is read here only for the STM check on the chosen skill.
            var skillConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill;

            // 1. 检查并移除敌人身上的满级Buff（能力等级为6表示Buff满级，无法再提升）
            CheckAndRemoveBuffs(enemy);

            // 2. 评估敌人的各个技能
            var scoredSkills = ScoreSkills(enemy, player);

            // 3. 按评分从高到低排序
            scoredSkills.Sort((a, b) => b.Score.CompareTo(a.Score));

            // 4. 选择评分最高的技能, 如果体力不足则回复体力
            if (scoredSkills.Count == 0 || scoredSkills[0].Score <= 0)
            {
                // 没有可用或有价值的技能, 回复体力
                battleFlowController.AddAction(new RecoverSPBattleAction
                {
                    User = enemy,
                    Team = TeamType.ENEMY
                });
            }
            else
            {
                // The list is sorted descending, so index 0 holds the highest score; on ties,
                // List.Sort gives no fixed order.
                var chosen = scoredSkills[0];
                // ScoreSkills already drops skills costing more than CurrentSTM, and this compares
                // the chosen skill's cost once more before queueing it.
                if (enemy.CurrentSTM < skillConfig.DataMap[chosen.SkillID].Spend)
                {
                    // 体力不足, 回复体力
                    battleFlowController.AddAction(new RecoverSPBattleAction
                    {
                        User = enemy,
                        Team = TeamType.ENEMY
                    });
                }
                else
                {
                    // 使用技能
                    battleFlowController.AddAction(new UseSkillBattleAction
                    {
                        SkillID = chosen.SkillID,
                        User = enemy,
                        Target = player,
                        Team = TeamType.ENEMY
                    });
                }
            }
        }

        /// <summary>
        /// 检查敌人身上是否有满级Buff(能力等级>=6), 有则重置为0
        /// </summary>
        private void CheckAndRemoveBuffs(BattlePetData enemy)
        {
            // Every ability at level 6 or more drops straight to 0, not one step down. For
            // example, attack at 6 and defense at 4 leave attack at 0 and defense at 4.
            foreach (var pair in enemy.AbilityLevels)
            {
                if (pair.Value >= 6) // 6是Buff满级，无法再提升
                {
                    enemy.SetAbilityLevels(pair.Key, 0f);
                }
            }
        }

        /// <summary>
        /// 评估技能价值并打分
        /// </summary>
        private List<ScoredSkill> ScoreSkills(BattlePetData enemy, BattlePetData player)
        {
            var scoredSkills = new List<ScoredSkill>();
            var battleSystem = Game.Interface.GetSystem<BattleSystem>();
            var skillConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill;

            // The slot index i, not the skill's config, decides which rule applies. Skills in slot
            // 4 or later score 0 and are never kept.
            for (int i = 0; i < enemy.BattleSkills.Count; i++)
            {
                int skillId = enemy.BattleSkills[i];
                var skillCfg = skillConfig.DataMap[skillId];
                float score = 0;

                // 体力不足的技能跳过
                if (skillCfg.Spend > enemy.CurrentSTM)
                    continue;

                // 技能1: 攻击类技能
                if (i == 0)
                {
                    // 属性克制加分
                    float eleCorrection = battleSystem.ComputeElementCorrection(skillCfg.Element, player.ConfigID);
                    // For example, power 60 on a super-effective element scores 12 + 20 = 32.
                    score += skillCfg.Power * LOW_STM_RATIO;
                    if (eleCorrection > SUPER_EFFECTIVE)
                    {
                        score += 20;
                    }
                }
                // 技能2: 能力提高类技能
                else if (i == 1)
                {
                    if (enemy.AbilityLevels.Values.All(v => v < 6))
                    {
                        score += 30;
                    }
                }
                // 技能3: 能力降低类技能
                else if (i == 2)
                {
                    // Needs at least one player level at 3 or higher and the player free of any
                    // condition.
                    if (player.AbilityLevels.Values.Any(v => v >= 3) && player.Condition.Value == 0)
                    {
                        score += 50;
                    }
                }
                // 技能4: 状态技能
                else if (i == 3)
                {
                    if (enemy.AbilityLevels.Values.Any(v => v >= 6))
                    {
                        score += 100;
                    }
                }

                // Only positive scores are kept, so a slot whose condition fails drops out
                // entirely instead of ranking low.
                if (score > 0)
                {
                    scoredSkills.Add(new ScoredSkill
                    {
                        SkillID = skillId,
                        Score = score
                    });
                }
            }

            return scoredSkills;
        }
    }
}
