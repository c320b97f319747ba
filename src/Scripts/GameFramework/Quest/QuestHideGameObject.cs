/*
 * Hides the listed GameObjects when the given quest's status is one of HideQuestStatus, checking
 * at Start and after every QuestUpdateEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    public class QuestHideGameObject : MonoBehaviour
    {
        public string QuestID;//任务ID
        public List<int> HideQuestStatus;//隐藏时的任务状态
        public List<GameObject> GameObjects;//需要隐藏的节点

        void Start()
        {
            ShowGameObject();

            TypeEventSystem.Global.Register<QuestUpdateEvent>((evevtData) =>
            {
                ShowGameObject();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        /// <summary>
        /// Only ever hides: nothing here reactivates the objects once the status leaves the list,
        /// and a quest with no data changes nothing.
        /// </summary>
        public void ShowGameObject()
        {
            QuestData questData = Game.Interface.SendQuery(new Query_QuestData { QuestID = QuestID });
            if (questData != null && HideQuestStatus.Contains(questData.Status))
            {
                foreach (var item in GameObjects)
                {
                    item.Hide();
                }
            }
        }
    }
}
