/*
 * Builds an enemy team for an encounter as a list of new PetData. Each TeamList entry becomes one
 * pet with its own gender, stat qualities, optional skill list and full HP. If TeamList is empty
 * and the encounter has wild pet IDs, one random wild pet is made instead. CreateEnemyTeam picks
 * each pet's config ID and level, and Create clamps dynamic levels, assigns a GUID and calls
 * ResetData.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.enemy;

namespace Torvibex
{
    /// <summary>
    /// 按遭遇战配置生成敌方队伍
    /// </summary>
    public static class EnemyDataFactory
    {
        /// <summary>
        /// TeamList 中宠物ID为0的成员是主要对手的宠物(adversaryID)；队伍为空的野生战斗按稀有度随机一只 EnemyPetId 中的宠物。
        /// DynamicLevel 时等级取玩家基准等级(level)并限制在遭遇战的等级范围内，否则取成员(野生时为遭遇战)的等级范围内的随机值。
        /// </summary>
        public static List<PetData> CreateEnemyTeam(EnemyEncounter data, int level, int adversaryID)
        {
            var team = new List<PetData>();
            foreach (var member in data.TeamList)
            {
                // Any PetConfigId of 0 or below falls back to adversaryID. Random.Range with ints
                // excludes its upper bound, so the +1 makes LevelMax reachable: a range of 3 to 5
                // yields 3, 4 or 5.
                var pet = Create(member.PetConfigId > 0 ? member.PetConfigId : adversaryID,
                    data.DynamicLevel ? level : Random.Range(member.LevelMin, member.LevelMax + 1), data);
                pet.Gender = member.Gender;
                pet.HPQuality = member.HPQ;
                pet.ATKQuality = member.ATKQ;
                pet.DEFQuality = member.DEFQ;
                pet.SATKQuality = member.SATKQ;
                pet.SDEFQuality = member.SDEFQ;
                pet.SPEQuality = member.SPEQ;
                var skills = new List<int>();
                // A null Skills string becomes "", whose single empty token fails TryParse.
                // Non-numeric tokens are skipped, so "12, 7,x" gives [12, 7].
                foreach (var s in (member.Skills ?? "").Split(','))
                {
                    if (int.TryParse(s.Trim(), out var skillID))
                        skills.Add(skillID);
                }
                // BattleSkills is replaced only when at least one ID parsed; otherwise the pet
                // keeps the skills ResetData gave it.
                if (skills.Count > 0)
                    pet.BattleSkills = skills;
                pet.CurrentHP = pet.GetAttr_HP();
                team.Add(pet);
            }

            // The wild pet's ID comes from BattleSystem, not from EnemyPetId itself; the list is
            // only tested for being non-empty.
            if (team.Count == 0 && data.EnemyPetId.Count > 0)
            {
                var pet = Create(Game.Interface.GetSystem<BattleSystem>().GetRandomWildPetID(),
                    data.DynamicLevel ? level : Random.Range(data.MinLevel, data.MaxLevel + 1), data);
                pet.Gender = Random.Range(0, 2);
                team.Add(pet);
            }
            return team;
        }

        private static PetData Create(int configID, int level, EnemyEncounter data)
        {
            // Only dynamic levels need clamping, because random levels are already drawn from a
            // range: with range 5 to 10, a player level of 12 becomes 10.
            if (data.DynamicLevel)
                level = Mathf.Clamp(level, data.MinLevel, data.MaxLevel);
            var pet = new PetData();
            pet.ID = System.Guid.NewGuid().ToString();
            pet.ResetData(configID, level);
            return pet;
        }
    }
}
