/*
 * Holds the shared state of one battle: both teams, which pet of each is out, the round counter,
 * the battle state, escape attempts, and the round action history that the enemy AI reads.
 * SetEnemyTeam and SetPlayerTeam install the team lists and choose the active index, and the
 * CurBattle pet properties read through those indices. Reset returns the counters to their start
 * values and empties every list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvibex
{
    public class BattleDataContext
    {
        public string EnemyTeamName { get; set; } // 敌方队伍名（训练家名称），野生战斗时为空

        public List<BattlePetData> EnemyTeam { get; private set; }
        public int CurBattleEnemyPetIndex;
        /// <summary>
        /// Indexes the list directly, so an index outside EnemyTeam throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public BattlePetData CurBattleEnemyPet => EnemyTeam[CurBattleEnemyPetIndex];

        /// <summary>
        /// Max throws InvalidOperationException on an empty team, so read this only after a team
        /// has been set.
        /// </summary>
        public int EnemyTeamLevelMax => EnemyTeam.Max(d => d.Level);

        public List<BattlePetData> PlayerTeam { get; private set; }
        public int CurBattlePlayerPetIndex;
        public BattlePetData CurBattlePlayerPet => PlayerTeam[CurBattlePlayerPetIndex];

        public int PlayerTeamLevelMax => PlayerTeam.Max(d => d.Level);

        public int RoundNumber { get; set; }
        public List<BattlePetData> JoinBattlePets { get; private set; } // 战斗中加入的宝可梦数据
        public BattleState BattleState { get; set; }
        public int TryEscapeCount { get; set; } // 尝试逃跑的次数
        public List<RoundActionRecord> RoundHistory { get; private set; } // 最近几回合的动作记录

        public BattleDataContext()
        {
            EnemyTeam = new List<BattlePetData>();
            PlayerTeam = new List<BattlePetData>();
            JoinBattlePets = new List<BattlePetData>();
            RoundHistory = new List<RoundActionRecord>();
        }

        public void Reset()
        {
            RoundNumber = 0;
            TryEscapeCount = 0;
            EnemyTeamName = "";
            BattleState = BattleState.START;
            // Clear empties the list objects themselves, so lists passed to SetEnemyTeam or
            // SetPlayerTeam are emptied for their callers too; the current pet indices are left
            // unchanged.
            EnemyTeam.Clear();
            PlayerTeam.Clear();
            JoinBattlePets.Clear();
            RoundHistory.Clear();
        }

        public void SetEnemyTeam(List<BattlePetData> team)
        {
            // Stores the caller's list itself, not a copy, and always starts at index 0, even if
            // that pet cannot battle.
            EnemyTeam = team;
            CurBattleEnemyPetIndex = 0;
        }

        public void SetPlayerTeam(List<BattlePetData> team)
        {
            PlayerTeam = team;
            // Stays 0 when no pet can battle, so CurBattlePlayerPet then still returns the first
            // pet.
            CurBattlePlayerPetIndex = 0;
            // 找到第一个存活的宝可梦作为当前出战宝可梦
            for (int i = 0; i < PlayerTeam.Count; i++)
            {
                if (PlayerTeam[i].CanBattle())
                {
                    CurBattlePlayerPetIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// 查找敌方存活的宝可梦(若有)
        /// </summary>
        /// <returns>存活的宝可梦索引，无则返回-1</returns>
        public int FindNextAliveEnemyIndex()
        {
            // Searches from index 0, not from the current pet, so it returns the first pet in the
            // team able to battle, which may be the one already out.
            for (int i = 0; i < EnemyTeam.Count; ++i)
            {
                if (EnemyTeam[i].CanBattle())
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// 查找我方存活的宝可梦(若有)
        /// </summary>
        /// <returns>存活的宝可梦索引，无则返回-1</returns>
        public int FindNextAlivePlayerIndex()
        {
            for (int i = 0; i < PlayerTeam.Count; ++i)
            {
                if (PlayerTeam[i].CanBattle())
                {
                    return i;
                }
            }

            return -1;
        }
    }

}
