/*
 * Applies condition rules to BattlePetData, keeping no state of its own. DecrementRounds counts
 * conditions down once per round. The Handle…Removal checks run before a pet acts and decide, by
 * chance or by remaining rounds, whether a condition clears. The Apply…Damage methods apply the
 * per-round poison, fatigue and burn loss and return the amount actually taken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 宝可梦状态服务供战斗系统使用 --- 管理状态的领域类
    /// </summary>
    public class ConditionService
    {
        #region 公共方法  

        /// <summary>
        /// 减少状态正常回合数标记
        /// </summary>
        /// <param name="pets"></param>
        public void DecrementRounds(List<BattlePetData> pets)
        {
            // A count drops only while a condition is set, and it never goes below 0.
            for (int i = 0; i < pets.Count; i++)
            {
                if (pets[i].Condition.Value != 0 && pets[i].ConditionRoundCount.Value > 0)
                {
                    pets[i].ConditionRoundCount.Value--;
                }
            }
        }

        /// <summary>
        /// 判定是否移除麻痹状态的回合
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public bool HandleParalyzedRemoval(BattlePetData pet)
        {
            // The lock is shared by all four removal checks: the first check after it is set fails
            // and clears it, so a condition cannot clear on the pet's first action.
            if (pet.FirstRoundConditionLock)
            {
                pet.FirstRoundConditionLock = false;
                return false;
            }

            // Random.Range(0, 1) with float bounds; only a roll of 0.1 or less clears paralysis,
            // about a 10% chance per check.
            float roundProbability = UnityEngine.Random.Range(0f, 1f);

            if (roundProbability > 0.1f)
            {
                return false;
            }

            pet.Condition.Value = 0;

            return true;
        }

        /// <summary>
        /// 判定是否移除眩晕状态的回合  混乱动画
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public bool HandleDizzyRemoval(BattlePetData pet)
        {
            if (pet.FirstRoundConditionLock)
            {
                pet.FirstRoundConditionLock = false;
                return false;
            }

            // Dizziness clears with the same roughly 10% chance as paralysis, regardless of the
            // round count.
            float roundProbability = UnityEngine.Random.Range(0f, 1f);

            if (roundProbability > 0.1f)
            {
                return false;
            }

            pet.Condition.Value = 0;

            return true;
        }

        /// <summary>
        /// 判定是否移除睡眠状态的回合
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public bool HandleAsleepRemoval(BattlePetData pet)
        {
            if (pet.FirstRoundConditionLock)
            {
                pet.FirstRoundConditionLock = false;
                return false;
            }

            // Sleep stays only if the roll is above 0.3 and rounds remain. A roll of 0.3 or less
            // wakes the pet early, and a count of 0 always wakes it.
            float roundProbability = UnityEngine.Random.Range(0f, 1f);

            // 状态6:睡眠 - 大概率阻挡，一定几率会醒来 剩余回合数为零时会醒来
            if (roundProbability > 0.3f && pet.ConditionRoundCount.Value > 0)
            {
                return false;
            }

            // Waking also clears the round count so it cannot affect a later condition.
            pet.Condition.Value = 0;
            pet.ConditionRoundCount.Value = 0;

            return true;
        }

        /// <summary>
        /// 判定是否移除畏缩状态的回合
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public bool HandleFlinchRemoval(BattlePetData pet)
        {
            if(pet.FirstRoundConditionLock)
            {
                pet.FirstRoundConditionLock = false;
                return false;
            }

            // Flinch ignores chance and clears only once its round count reaches 0.
            if (pet.ConditionRoundCount.Value > 0)
            {
                return false;
            }

            pet.Condition.Value = 0;
            pet.ConditionRoundCount.Value = 0;

            return true;
        }

        /// <summary>
        /// 中毒计算
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public int ApplyPoisonDamage(BattlePetData pet)
        {
            // Poison takes one eighth of maximum HP, at least 1. Mathf.Round rounds halves to
            // even, so 178 gives 22 and 20 gives 2.5, which becomes 2.
            float damage = Mathf.Clamp(Mathf.Round(pet.HP * 0.125f), 1, float.MaxValue);
            // The damage is capped at the current HP, so the returned value is exactly what was
            // lost.
            int actualDamage = Mathf.RoundToInt(pet.CurrentHP >= damage ? damage : pet.CurrentHP);
            pet.CurrentHP = Mathf.Clamp(pet.CurrentHP - actualDamage, 0, pet.HP);
            return actualDamage;
        }

        /// <summary>
        /// 疲劳计算
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public int ApplyFatigueDamage(BattlePetData pet)
        {
            // Fatigue uses the same eighth but takes it from maximum and current stamina.
            float damage = Mathf.Clamp(Mathf.Round(pet.STM * 0.125f), 1, float.MaxValue);
            int actualDamage = Mathf.RoundToInt(pet.CurrentSTM >= damage ? damage : pet.CurrentSTM);
            pet.CurrentSTM = Mathf.Clamp(pet.CurrentSTM - actualDamage, 0, pet.STM);
            return actualDamage;
        }

        /// <summary>
        /// 灼烧计算
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public int ApplyBurnDamage(BattlePetData pet)
        {
            // Burn uses the same rule as poison: one eighth of maximum HP, at least 1, capped at
            // current HP.
            float damage = Mathf.Clamp(Mathf.Round(pet.HP * 0.125f), 1, float.MaxValue);
            int actualDamage = Mathf.RoundToInt(pet.CurrentHP >= damage ? damage : pet.CurrentHP);
            pet.CurrentHP = Mathf.Clamp(pet.CurrentHP - actualDamage, 0, pet.HP);
            return actualDamage;
        }
        #endregion
    }
}
