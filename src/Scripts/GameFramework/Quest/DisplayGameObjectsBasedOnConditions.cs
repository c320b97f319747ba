/*
 * Shows or hides a list of GameObjects depending on whether every configured condition holds. It
 * rechecks at Start, after each scene load, and on quest updates when that option is on.
 * UpdateAllObjectsVisibility combines the results of CheckCondition with AND. Only quest-status
 * and battle-result conditions are evaluated; the other types always count as false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QFramework;

namespace Torvibex
{
    //根据条件显示GameObject
    public class DisplayGameObjectsBasedOnConditions : MonoBehaviour
    {
        //条件类型
        public enum ConditionType
        {
            TaskCompletion,           // 任务完成条件
            BattleResult,             // 战斗结果条件
            ItemPossession,           // 物品持有条件
            CustomFlag                // 自定义标志条件

        }

        //显示类型,决定如何处理满足条件的对象
        public enum DisplayType
        {
            Show,               // 显示
            Hide                // 隐藏
        }

        [System.Serializable]
        public class ConditionalObject
        {
            public ConditionType conditionType;   // 条件类型
            public string conditionKey;           // 条件关键字
            public string conditionTarget;            // 目标条件值
        }

        /// <summary>
        /// An empty list leaves the combined result false, so Show mode deactivates every target
        /// and Hide mode activates every target.
        /// </summary>
        [SerializeField]
        private List<ConditionalObject> conditionalObjects = new List<ConditionalObject>();
        [SerializeField]
        private List<GameObject> targetObjects; // 需要显示或隐藏的游戏对象列表
        /// <summary>
        /// Show makes targets active exactly when all conditions pass; Hide makes them active
        /// exactly when at least one fails.
        /// </summary>
        [SerializeField]
        private DisplayType Display;        // 显示类型，防止隐藏失效

        [SerializeField]
        private bool OnQuestUpdateEvent = true;// 是否检测任务更新事件
        void Start()
        {
            TypeEventSystem.Global.Register<QuestUpdateEvent>((evevtData) =>
            {
                // The flag is read when the event arrives, so changing it at runtime takes effect
                // at once; scene-load refreshes ignore it.
                if (!OnQuestUpdateEvent)
                    return;
                RefreshVisibility();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<LoadSceneEndEvent>((evevtData) =>
            {
                RefreshVisibility();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            UpdateAllObjectsVisibility(); // 初始化时检查所有条件
        }

        void UpdateAllObjectsVisibility()
        {
            bool conditionSum = false;
            foreach (var obj in conditionalObjects)
            {
                conditionSum = CheckCondition(obj.conditionType, obj.conditionKey, obj.conditionTarget);
                // Stops at the first failing condition; with three conditions where the second
                // fails, the third is never checked and the result is false.
                if (!conditionSum) break;
            }
            foreach (var obj in targetObjects)
            {
                switch (Display)
                {
                    case DisplayType.Show:
                        obj.SetActive(conditionSum);
                        break;
                    case DisplayType.Hide:
                        obj.SetActive(!conditionSum);
                        break;
                }
            }
        }
        /// <summary>
        /// 检查条件
        /// </summary>
        /// <param name="type">条件类型</param>
        /// <param name="key">关键字</param>
        /// <param name="value">条件对比值</param>
        /// <returns></returns>
        bool CheckCondition(ConditionType type, string key, string value)
        {
            switch (type)
            {
                case ConditionType.TaskCompletion:
                    return CheckConditionTaskCompletion(key, value);
                case ConditionType.BattleResult:
                    // The target text must be an integer, because int.Parse throws FormatException
                    // otherwise.
                    return CheckConditionBattleResult(key, int.Parse(value));
                case ConditionType.CustomFlag:
                    // ItemPossession and CustomFlag reach the final return false, so any entry of
                    // those types makes the whole set fail.
                    break;
                default:
                    break;
            }
            return false;
        }
        public void RefreshVisibility()
        {
            UpdateAllObjectsVisibility();
        }
        public bool CheckConditionTaskCompletion(string key, string value)
        {
            string QuestID = key;//任务ID

            // The list is split on commas without trimming, so "1,2" matches status 2, but "1, 2"
            // holds " 2" and does not.
            List<string> QuestStatus = value.Split(',').ToList();
            // A null result means the quest has no stored data; the first test passes as soon as
            // the stored status appears in the list.
            var QuestData = Game.Interface.SendQuery(new Query_QuestData() { QuestID = QuestID });
            //是否包含当前状态
            if ((QuestData != null) && QuestStatus.Contains(QuestData.Status.ToString()))
            { return true; }
            //接取后
            var canAccept = Game.Interface.SendQuery(new Query_CanAcceptQuest() { QuestID = int.Parse(QuestID) });
            // Otherwise the key is parsed as an integer (non-numeric keys throw) to ask whether
            // the quest can be accepted. A listed "1" passes if it can and the quest has no data
            // or status 1, and a listed "0" passes if it cannot. For example, value "0" with
            // canAccept false returns true even when the quest has no data.
            if(QuestStatus.Contains("1") && canAccept)
            {
                if ((QuestData == null)|| (QuestData.Status == 1))
                { return true; }
            }
            //前置
            if (QuestStatus.Contains("0")&&!canAccept)
            { return true; }
            return false;
        }
        /// <summary>
        /// 检查战斗结果条件
        /// </summary>
        /// <param name="key">对抗的敌人ID</param>
        /// <param name="value">记录的战斗结果</param>
        /// <returns></returns>
        public bool CheckConditionBattleResult(string key, int value)
        {
            // Compares the integer flag stored under the encounter-record prefix plus "_" and the
            // enemy key with the expected result.
            return Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_EnemyEncounterRecord + "_" + key }) == value;
        }
    }
}
