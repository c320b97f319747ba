/*
 * RoundActionRecord stores one action taken in a battle round, and the extension searches a list
 * of these records from newest to oldest.
 */
using System.Collections.Generic;

namespace Torvibex
{
    /// <summary>
    /// 战斗中一次行动的记录（BattleDataContext.RoundHistory）
    /// </summary>
    public class RoundActionRecord
    {
        public int RoundNumber;
        public TeamType Team;
        public IBattleAction Action;
        public string ActionType;
    }

    public static class RoundActionRecordExtensions
    {
        /// <summary>
        /// 指定队伍最近一次使用的技能ID，没有则为0
        /// </summary>
        public static int GetLastUsedSkillID(this List<RoundActionRecord> history, TeamType team)
        {
            // Scanning backwards makes the latest match win. Records for the other team, or
            // actions that are not UseSkillBattleAction, are skipped. An empty list returns 0.
            for (int i = history.Count - 1; i >= 0; i--)
            {
                if (history[i].Team == team && history[i].Action is UseSkillBattleAction skillAction)
                {
                    return skillAction.SkillID;
                }
            }
            return 0;
        }
    }
}
