/*
 * Picks quest marker animations for an NPC from PlayerModel and instantiates them under Pin,
 * rebuilding them whenever a quest updates or the Flag_PlayerModel_NpcFeel game state flag
 * changes. QuestIconInit clears Pin, then tests stages in priority order: status 3 quests in the
 * turn-in lists, daily status 3 quests for DailyQuestNpcID, acceptable quests with no record, the
 * NPC's daily pool, and finally status 2 quests. Every marker is the QuestTips prefab loaded
 * through mResLoader, which Start allocates and OnDestroy recycles, so QuestIconInit must not run
 * before Start.
 */
using System.Collections.Generic;
using QFramework;
using Spine.Unity;
using UnityEngine;
using cfg.quest;  
namespace Torvibex
{
	public class QuestIconTips : ViewController, IController
	{
		/// <summary>
		/// Quests this NPC both hands out and takes back; in each stage these are checked before
		/// the other lists.
		/// </summary>
		public List<int> AcceptAndTurnInQuestIDs;
		public List<int> AcceptQuestIDs;
		public List<int> TurnInQuestIDs;
		public int DailyQuestNpcID;  //日常任务NPC
		public Transform Pin;
		private ResLoader mResLoader;//资源加载管理
		private void Start()
		{
			mResLoader = ResLoader.Allocate();
			QuestIconInit();
			TypeEventSystem.Global.Register<QuestUpdateEvent>(QuestUpdateEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<GameStateChangedEvent>((eventData) => {
                // Only this flag rebuilds the marker; other state flag changes are ignored.
                if (eventData.Flag == ConfigModel.Flag_PlayerModel_NpcFeel) {
                    QuestIconInit();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
		}

		private void OnDestroy()
		{
			if (mResLoader != null){
				mResLoader.Recycle2Cache();
				mResLoader = null;
			}
        }
		public void QuestIconInit()
		{
			// Old markers are removed first so that markers from earlier calls do not stack.
			Pin.DestroyChildren();
			var playerModel = this.GetModel<PlayerModel>();
			foreach (var questID in AcceptAndTurnInQuestIDs)
			{
				var index = playerModel.QuestDatas.FindIndex(d => d.ID == questID.ToString() && d.Status == 3);
				if (index != -1) {
					var quest = mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) => {
                        var stateName = "";
						// Main quests play Clip_ReadyToTurnIn and Side quests
						// Clip_ReadyToTurnIn_1; any other type leaves stateName empty.
						if (playerModel.QuestDatas[index].GetInfoData().Type == cfg.quest.QuestType.Main){
							stateName = "Clip_ReadyToTurnIn";
						}else if (playerModel.QuestDatas[index].GetInfoData().Type == cfg.quest.QuestType.Side){
							stateName = "Clip_ReadyToTurnIn_1";
						}
						s.GetComponentInChildren<Animator>().Play(stateName);
                    });
					return;
				}
			}
			foreach (var questID in TurnInQuestIDs)
			{
				var index = playerModel.QuestDatas.FindIndex(d => d.ID == questID.ToString() && d.Status == 3);
				if (index != -1) {
					var quest = mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) => {
						var stateName = "";
						if (playerModel.QuestDatas[index].GetInfoData().Type == cfg.quest.QuestType.Main){
							stateName = "Clip_ReadyToTurnIn";
						}else if (playerModel.QuestDatas[index].GetInfoData().Type == cfg.quest.QuestType.Side){
							stateName = "Clip_ReadyToTurnIn_1";
						}
						s.GetComponentInChildren<Animator>().Play(stateName);
					});
					return;
				}
			}

			// Daily quests are matched by owning NPC, not by listed ID, so any status 3 daily
			// quest for DailyQuestNpcID shows the marker.
			if(playerModel.QuestDatas.FindAll(d => d.GetInfoData().Type == cfg.quest.QuestType.Daily && d.NpcID == DailyQuestNpcID && d.Status == 3).Count > 0){
				mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) => {
					s.GetComponentInChildren<Animator>().Play("Clip_ReadyToTurnIn_2");
				});
				return;
			}

            foreach (var questID in AcceptAndTurnInQuestIDs)
            {
                // Only quests with no record at all are offered, and Query_CanAcceptQuest decides
                // availability. For example, a listed quest with no record and a true query plays
                // Clip_NotStarted if it is Main and Clip_NotStarted_1 for any other type.
                if (playerModel.QuestDatas.FindAll(d => d.ID == questID.ToString()).Count <= 0)
                {
                    var canAccept = this.SendQuery<bool>(new Query_CanAcceptQuest() { QuestID = questID });
                    if (canAccept)
                    {
						var questInfo = this.GetModel<ConfigModel>().GetTable().TbQuest.DataMap[questID];
                        mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) =>
                        {
							s.GetComponentInChildren<Animator>().Play(
						questInfo.Type == cfg.quest.QuestType.Main ?
						 "Clip_NotStarted" : "Clip_NotStarted_1");
                        });
                        return;
                    }

                }
            }

			// Unlike the loop above, this loop does not return. Each acceptable quest here adds
			// its own marker, and the daily pool and in-progress checks still run afterwards.
			foreach (var questID in AcceptQuestIDs)
			{
				if (playerModel.QuestDatas.FindAll(d => d.ID == questID.ToString()).Count <= 0)
				{
					var canAccept = this.SendQuery<bool>(new Query_CanAcceptQuest() { QuestID = questID });
					if (canAccept)
					{
						var questInfo = this.GetModel<ConfigModel>().GetTable().TbQuest.DataMap[questID];
						mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) =>
						{
							s.GetComponentInChildren<Animator>().Play(
						questInfo.Type == cfg.quest.QuestType.Main ?
						 "Clip_NotStarted" : "Clip_NotStarted_1");
						});
					}
				}
			}
			// Any daily pool entry for this NPC counts as an offer, whatever its status.
			if(playerModel.DailyQuestPool.FindAll(d =>  d.NpcID == DailyQuestNpcID).Count > 0){
				mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) => {
					s.GetComponentInChildren<Animator>().Play("Clip_NotStarted_2");
				});
				return;
			}
			//可提交任务，有进行中任务
			foreach (var questID in AcceptAndTurnInQuestIDs)
            {
                if (playerModel.QuestDatas.FindIndex(d => d.ID == questID.ToString() && d.Status == 2) != -1)
                {
                    mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) =>
                    {
                        s.GetComponentInChildren<Animator>().Play("Clip_InProgress");
                    });
					return;
                }
            }

            foreach (var questID in TurnInQuestIDs)
            {
                if (playerModel.QuestDatas.FindIndex(d => d.ID == questID.ToString() && d.Status == 2) != -1)
                {
                    mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) =>
                    {
                        s.GetComponentInChildren<Animator>().Play("Clip_InProgress");
                    });
                    return;
                }
            }

			if(playerModel.QuestDatas.FindAll(d => d.GetInfoData().Type == cfg.quest.QuestType.Daily && d.NpcID == DailyQuestNpcID && d.Status == 2).Count > 0){
				mResLoader.LoadSync<GameObject>("QuestTips").InstantiateWithParent(Pin).Self((s) => {
					s.GetComponentInChildren<Animator>().Play("Clip_InProgress");
				});
				return;
			}
		}

		/// <summary>
		/// Ignores the event payload and rebuilds the whole marker.
		/// </summary>
		public void QuestUpdateEventHandle(QuestUpdateEvent eventDate){
			QuestIconInit();
		}

		/// <summary>
		/// Makes GetModel and SendQuery in this controller resolve against the Game architecture.
		/// </summary>
		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
