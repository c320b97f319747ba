/*
 * Swaps between two GameObjects based on the record of quest 10015. If the record exists and its
 * status is not 4, JiaoShou_NoQuest is shown and JiaoShou hidden; with no record or status 4 it is
 * the reverse. Start applies this once, then repeats it when that quest updates.
 */
using UnityEngine;
using QFramework;
namespace Torvibex
{
    public class ShowJiaoShouControl : MonoBehaviour
	{
		public GameObject JiaoShou;
		public GameObject JiaoShou_NoQuest;
		private void Start()
		{
			QuestData questData = Game.Interface.SendQuery<QuestData>(new Query_QuestData
			{
				QuestID = 10015.ToString()
			});
			if (questData != null && questData.Status != 4)
			{
				this.JiaoShou.Hide();
				this.JiaoShou_NoQuest.Show();
			}
			else
			{
				this.JiaoShou.Show();
				this.JiaoShou_NoQuest.Hide();
			}
			TypeEventSystem.Global.Register<QuestUpdateEvent>(delegate(QuestUpdateEvent eventDate)
			{
				// Updates for other quests are ignored, and the state is queried again rather than
				// read from the event.
				if (eventDate.Data.ID != 10015.ToString())
				{
					return;
				}
				QuestData questData2 = Game.Interface.SendQuery<QuestData>(new Query_QuestData
				{
					QuestID = 10015.ToString()
				});
				if (questData2 != null && questData2.Status != 4)
				{
					this.JiaoShou.Hide();
					this.JiaoShou_NoQuest.Show();
					return;
				}
				this.JiaoShou.Show();
				this.JiaoShou_NoQuest.Hide();
			}).UnRegisterWhenGameObjectDestroyed(this);
		}
	}
}
