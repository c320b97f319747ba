/*
 * Drives scene changes and a recovery path that sends the player back to a fixed room. NextScene
 * tears down the current scene manager, loads the new Unity scene, instantiates a matching manager
 * prefab, and ticks it every frame. Half a second later it runs any queued callbacks.
 * TeleportToSafeScene closes the UI, stops time, and shows a daily settlement panel whose callback
 * restores player and pet state. After a delay it moves the player to the Room scene through
 * NextScene.
 */
using QFramework;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Torvibex
{
    public class LoadSceneEndEvent
    {

    }
    public class SceneSystem : AbstractSystem
    {
        private ISceneMgr mCurSceneMgr;
        IUnRegister mSceneUpdateRegister;
        protected override void OnInit()
        {

        }


        /// <summary>
        /// Each callback runs once after the next NextScene call finishes and is then dropped.
        /// Actions enqueued while the queue drains run in the same pass, because the loop rechecks
        /// Count.
        /// </summary>
        Queue<Action> mOnLoadSceneEndActionQueue = new Queue<Action>();
        public void AddLoadSceneEndAction(Action action)
        {
            mOnLoadSceneEndActionQueue.Enqueue(action);
        }
        /// <summary>
        /// Because it is async void, callers cannot await it and do not receive its exceptions. The
        /// prefab and the component are both looked up by SceneName plus "SceneMgr", so "Room"
        /// gives "RoomSceneMgr". If that component is not an ISceneMgr, the as cast yields null and
        /// EnterScene throws.
        /// </summary>
        public async void NextScene(string SceneName)
        {

            if (mCurSceneMgr != null)
            {
                // mSceneUpdateRegister is set together with mCurSceneMgr, so it is non-null here,
                // and the old manager stops updating before ExitScene runs.
                mSceneUpdateRegister.UnRegister();
                mCurSceneMgr.ExitScene();
            }

            await SceneManager.LoadSceneAsync(SceneName).GetAwait();

            mCurSceneMgr = ResLoader.Allocate().LoadSync<GameObject>(SceneName + "SceneMgr")
                .Instantiate().GetComponent(SceneName + "SceneMgr") as ISceneMgr;

            mCurSceneMgr.EnterScene();

            mSceneUpdateRegister = ActionKit.OnUpdate.Register(() =>
            {
                mCurSceneMgr.UpdateScene();
            });

            // 触发检查
            TypeEventSystem.Global.Send(new LoadSceneEndEvent());
            // 执行自定义行为
            ActionKit.Delay(0.5f, () =>
            {
                while (mOnLoadSceneEndActionQueue.Count > 0)
                {
                    // 执行任务
                    mOnLoadSceneEndActionQueue.Dequeue()?.Invoke();
                }
            }).StartGlobal();


        }

        /// <summary>
        /// Reads the scene name stored under the LastSceneName flag and switches to it through
        /// Command_ChangeScene.
        /// </summary>
        public void LoadLastSceneFromSave()
        {
            //跳转到目标场景
            Game.Interface.SendCommand<Command_ChangeScene>(new Command_ChangeScene
            {
                NextSceneName = Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = ConfigModel.Flag_PlayerModel_LastSceneName })
            });
        }

        public void TeleportToSafeScene()
        {
            UIKit.CloseAllPanel();



            if (Player.Instance != null)
                Player.Instance.LockPlayer(true);

            // Time stays off until AfterDailySettlement turns it back on.
            Game.Interface.SendCommand(new Command_SetTimeSwitch { On = false });

            // 传送操作
            this.GetSystem<ManageSystem>().CleanAllWork();


            DateSystem dateSystem = this.GetSystem<DateSystem>();
            // Example: a DayTime of 72000 gives 86400 - 72000 + 25200 - 1 = 39599 seconds.
            float duration = (float)(TimeSpan.FromHours(24) - TimeSpan.FromSeconds(dateSystem.DayTime)).TotalSeconds + 25200f - 1f;

            UIKit.ClosePanel<UIEscMenuPanel>();
            UIKit.OpenPanel<UIDailySettlementPanel>(UILevel.PopUI, new UIDailySettlementPanelData
            {
                MaskText = "你被送到校医室...".Localized(),
                SleepDuration = duration,
                AfterDailySettlement = () =>
                {
                    // Runs once the settlement panel finishes. It clears work again, refills
                    // stamina, and clears the daily records. It also restores every pet's HP,
                    // stamina and mood to their maxima, clears buffs, restarts time, and autosaves
                    // when AutoSave is 1.
                    this.GetSystem<ManageSystem>().CleanAllWork();
                    var player = this.GetModel<PlayerModel>();
                    Game.Interface.SendCommand(new Command_SetPlayerCurSTM { Value = player.PlayerMaxSTM });
                    player.DailyGiftRecord.Clear();
                    player.QuestAcceptLockRecord.Clear();

                    var petDatas = this.GetSystem<PetSystem>().PetData;
                    for (int i = 0; i < petDatas.Count; i++)
                    {
                        petDatas[i].CurrentHP = petDatas[i].GetAttr_HP();
                        petDatas[i].CurrentSTM = petDatas[i].GetAttr_STM();
                        petDatas[i].CurrentMood = petDatas[i].GetMoodMax();
                    }

                    TypeEventSystem.Global.Send(new QuestUpdateEvent());

                    this.GetSystem<BuffSystem>().ClearAllBuff();

                    Game.Interface.SendCommand(new Command_SetTimeSwitch { On = true });
                    this.GetSystem<DecorationSystem>().TempStallDailyUpdate();


                    if (this.GetModel<ConfigModel>().AutoSave == 1)
                    {
                        this.GetSystem<SaveSystem>().Save();
                    } 

                }
            });


            // Started globally so the delay outlives the scene unload that NextScene performs. It
            // stores TeachBuild in Room as the player's position before NextScene loads Room.
            ActionKit.Delay(0.5f, () =>
            {
                Game.Interface.SendCommand(new Command_SetPlayerLastPosition
                {
                    LastSceneName = "Room",
                    LastRoomName = "TeachBuild",
                    CurrutScenePositionX = 15,
                    CurrutScenePositionY = 3.5f,
                    IntoConstructionID = ""
                });

                this.GetSystem<SceneSystem>().NextScene("Room");
            }).StartGlobal();


        }
    }
}
