/*
 * Turns every child of this object on or off from the record of quest 10013. Children are active
 * only when that record exists with status 3, and the check runs again on each QuestUpdateEvent
 * until this component is destroyed.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
    public class SelectInitialPet: MonoBehaviour
	{
		private void Start()
		{
			this.ShowPet(this.QuestID);
			TypeEventSystem.Global.Register<QuestUpdateEvent>(delegate(QuestUpdateEvent eventData)
			{
				this.ShowPet(this.QuestID);
			}).UnRegisterWhenGameObjectDestroyed(this);
		}
		private void ShowPet(int questID)
		{
			bool show = false;
			QuestData questData = Game.Interface.SendQuery<QuestData>(new Query_QuestData
			{
				QuestID = questID.ToString()
			});
			if (questData != null && questData.Status == 3)
			{
				show = true;
			}
			else
			{
				show = false;
			}
			for (int i = 0; i < base.transform.childCount; i++)
			{
				base.transform.GetChild(i).gameObject.SetActive(show);
			}
		}
		private int QuestID = 10013;
	}
}
