/*
 * Holds a taken quest's save state. QuestData keeps the config ID, the issuing NPC, a status code
 * and the objective progress records. InitQuestObjective rebuilds those records from the quest's
 * config row, which GetInfoData fetches from the loaded TbQuest table. DailyQuestData pairs a
 * quest config ID with an NPC, and QuestUpdateEvent wraps a QuestData with an IsNew flag.
 */
using System;
using System.Collections.Generic;
using cfg.quest;

namespace Torvibex
{
    /// <summary>
    /// 已接取任务的实例数据（QuestSystemCollector 存档），ID 即任务配置ID
    /// </summary>
    [Serializable]
    public class QuestData
    {
        public int ConfigID;
        public int NpcID = -1;
        public int Status = (int)QuestStatus.InProgress; // QuestStatus
        public List<QuestObjectiveData> Objectives = new List<QuestObjectiveData>();

        public string ID => ConfigID.ToString();

        public Quest GetInfoData()
        {
            // This uses the Dictionary indexer, so a ConfigID missing from TbQuest throws
            // KeyNotFoundException.
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbQuest.DataMap[ConfigID];
        }

        public void InitQuestObjective()
        {
            // Clearing first drops any earlier progress, and the new records start with
            // CurrentAmount 0.
            Objectives.Clear();
            foreach (var objective in GetInfoData().Objectives)
            {
                Objectives.Add(new QuestObjectiveData()
                {
                    Type = (int)objective.Type,
                    Desc = objective.Desc,
                    TargetID = objective.TargetId,
                    RequiredAmount = objective.RequiredAmount,
                });
            }
        }
    }

    /// <summary>
    /// 任务目标进度（Type 为 ObjectiveType）
    /// </summary>
    [Serializable]
    public class QuestObjectiveData
    {
        public int Type;
        public string Desc;
        public string TargetID;
        public int RequiredAmount;
        public int CurrentAmount;
    }

    /// <summary>
    /// 当天可接的日常任务（任务配置ID + 发布的NPC）
    /// </summary>
    [Serializable]
    public class DailyQuestData
    {
        public int QuestConfigID;
        public int NpcID;
    }

    public class QuestUpdateEvent
    {
        public QuestData Data = new QuestData();
        public bool IsNew;
    }
}
