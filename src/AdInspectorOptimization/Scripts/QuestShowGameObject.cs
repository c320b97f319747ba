/*
 * Shows a list of GameObjects when a configured quest is in one of the listed statuses, and checks
 * again on every QuestUpdateEvent. Start hides every object and runs the check once. It then
 * registers the same check for quest updates until this GameObject is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QFramework;
namespace Torvibex
{
    public class QuestShowGameObject : MonoBehaviour
	{
		public string QuestID;
		public List<int> ShowQuestStatus;
		public List<GameObject> GameObjects;
		private void Start()
		{
			foreach (GameObject obj in this.GameObjects)
			{
				obj.Hide();
			}
			this.ShowGameObject();
			TypeEventSystem.Global.Register<QuestUpdateEvent>(delegate(QuestUpdateEvent evevtData)
			{
				this.ShowGameObject();
			}).UnRegisterWhenGameObjectDestroyed(this.gameObject);
		}
		public void ShowGameObject()
		{
			QuestData data = Game.Interface.SendQuery<QuestData>(new Query_QuestData
			{
				QuestID = this.QuestID
			});
			if (data != null && this.ShowQuestStatus.Contains(data.Status))
			{
				foreach (GameObject obj in this.GameObjects)
				{
					obj.Show();
				}
			}
			// QuestID must parse as an integer, or int.Parse throws here on every check.
			bool check = Game.Interface.SendQuery<bool>(new Query_CanAcceptQuest
			{
				QuestID = int.Parse(this.QuestID)
			});
			// Listing status 1 also shows the objects for a quest that has no record yet but can
			// be accepted, e.g. data null and check true. Objects are hidden only in Start, so
			// this method never hides them again.
			if (this.ShowQuestStatus.Contains(1) && check && (data == null || data.Status == 1))
			{
				foreach (GameObject obj in this.GameObjects)
				{
					obj.Show();
				}
			}
		}
	}
}
