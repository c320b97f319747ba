/*
 * Plays a list of plot steps, filled in the Unity inspector or through AddSequence, one after
 * another as a Unity coroutine. Each step goes by its action type to a routine that drives NPCs,
 * pets, the player, UI panels, game time, flags, items or scenes, then waits. TriggerSequence
 * starts from the first step, PausedSequence halts play, ContinueSequence restarts it from the
 * stored step index, and StopSequence or reaching the end finishes it. A global time-switch event
 * calls pause and resume on its own. The state value, pause flag, step index and a per-step stop
 * callback are shared by the control methods and the playback loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// Coroutines run on this component, so StopAllCoroutines in PausedSequence also ends any move
    /// or fade that a step started with StartCoroutine and did not wait for.
    /// </summary>
    public class PlotSequence:MonoBehaviour
    {
        /// <summary>
        /// When true, the player is locked in TriggerSequence and unlocked in CompletedSequence or
        /// StopSequence. Pausing leaves the lock in place.
        /// </summary>
        public bool IsLockPlayer = false;
        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change what plays.
        /// </summary>
        public List<PlotActionData> PlotSequences => mPlotSequence;
        
        [SerializeField]
        private List<PlotActionData> mPlotSequence = new List<PlotActionData>();
        /// <summary>
        /// Handle of the running top-level coroutine, kept so TriggerSequence and StopSequence can
        /// stop just that one.
        /// </summary>
        private UnityEngine.Coroutine mCurrentSequence;
        /// <summary>
        /// Sequence pause flag, separate from mIsPause below. PausedSequence sets it and
        /// ContinueSequence clears it. The playback loop also spins on it before each step.
        /// </summary>
        private bool mIsPausing;
        private IEnumerator mCurrentRoutine;
        private PlotSequenceCoroutineState mCoroutineRunning;
        /// <summary>
        /// Set by some step routines and run by PausedSequence with the current step. It is not
        /// reset between steps, so it stays as the last routine that set it until another one
        /// replaces it.
        /// </summary>
        private Action<PlotActionData> mOnStopCoroutine;
        /// <summary>
        /// Index of the step now playing, and the point ContinueSequence resumes from. It is not
        /// reset on completion, so it keeps the last index until the next trigger.
        /// </summary>
        private int mIndex = 0;
        /// <summary>
        /// Last pause state seen from the time-switch event (true means time is off). It is used
        /// only to ignore repeated events that carry the same value.
        /// </summary>
        private bool mIsPause = false;
        
        public PlotSequenceCoroutineState CoroutineRunning=> mCoroutineRunning;

        public enum PlotSequenceCoroutineState
        {
            NotStarted,
            Running,
            Paused,
            Completed,
            Stopped,
            /// <summary>
            /// Alias with the same value as NotStarted, which is also the default before any
            /// trigger.
            /// </summary>
            None = NotStarted
        }
        
        private void Start()
        {
            // The handler is removed when this GameObject is destroyed, so it cannot call into a
            // destroyed component.
            TypeEventSystem.Global.Register<TimeSwitchChangeEvent>(eventData =>
            {
                // Example: time already off (mIsPause true) and another event with On false
                // arrives, so !On equals mIsPause and nothing happens. Only a real change goes on
                // to pause or resume.
                if (mIsPause == !eventData.On)
                    return;
                
                mIsPause = !eventData.On;
                
                // Both calls check the sequence state themselves, so an event that arrives while
                // nothing is running or paused changes only mIsPause.
                if (eventData.On)
                {
                    ContinueSequence();
                }
                else
                {
                    PausedSequence();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        #region 触发

        /// <summary>
        /// Always restarts from step 0, even if a run is already playing or paused. The previous
        /// top-level coroutine is stopped first so two loops never advance the same index.
        /// </summary>
        public void TriggerSequence()
        {
            if (IsLockPlayer)
            {
                Player.Instance.LockPlayer(true);
            }

            // Only the stored top-level coroutine is stopped here. Moves or fades that earlier
            // steps started without waiting keep running.
            if (mCurrentSequence != null) //已存储协程储存
            {
                StopCoroutine(mCurrentSequence);
                mCurrentSequence = null;
            }
            
            mIndex = 0;
            mIsPausing = false;
            // The state must be Running before StartCoroutine, because the loop runs up to its
            // first yield inside that call. With an empty list it reaches CompletedSequence right
            // away, and the handle stored on the next line then belongs to an already finished
            // coroutine.
            mCoroutineRunning = PlotSequenceCoroutineState.Running;
            mCurrentRoutine = PlayPlotSequence();
            mCurrentSequence = StartCoroutine(mCurrentRoutine);
        }

        /// <summary>
        /// Called only by the playback loop after its last step. The Completed guard makes a second
        /// call do nothing, so the player is unlocked once.
        /// </summary>
        private void CompletedSequence()
        {
            if(mCoroutineRunning == PlotSequenceCoroutineState.Completed)
                return;
            
            mCoroutineRunning = PlotSequenceCoroutineState.Completed;
            mCurrentSequence = null;
            mCurrentRoutine = null;
            mIsPausing = false;

            if (IsLockPlayer)
            {
                Player.Instance.LockPlayer(false);
            }
        }

        /// <summary>
        /// Only a Running, not already pausing sequence can pause. Calls in any other state return
        /// without effect.
        /// </summary>
        public void PausedSequence()
        {
            if (mCoroutineRunning != PlotSequenceCoroutineState.Running) 
                return; //只有正常的时候才可以被暂停
            if(mIsPausing)
                return;
            
            // Stops every coroutine on this component, not only mCurrentSequence. The stored
            // handle is left as it is and is replaced on resume.
            StopAllCoroutines();
            mIsPausing = true;
            mCoroutineRunning = PlotSequenceCoroutineState.Paused;
            // Lets the step in progress react to the stop. Example: pausing during an NPC speak
            // step at index 3 raises mIndex to 4, so resume goes on with step 4. Pausing during an
            // NPC move at index 3 stops the NPC, and resume replays step 3.
            mOnStopCoroutine?.Invoke(PlotSequences[mIndex]);
        }

        /// <summary>
        /// Does nothing unless PausedSequence ran first. This pairing keeps a stray resume event
        /// from starting a second loop.
        /// </summary>
        public void ContinueSequence()
        {
            if (mCoroutineRunning != PlotSequenceCoroutineState.Paused) //只有被暂停的时候才可以重新开始
                return;
            
            if(!mIsPausing)
                return;
            
            mIsPausing = false;
            mCoroutineRunning = PlotSequenceCoroutineState.Running;
            // A new enumerator is needed because the paused one was stopped. It starts at mIndex,
            // so the interrupted step is replayed from its beginning unless the stop callback
            // moved the index on.
            mCurrentRoutine = PlayPlotSequence();
            mCurrentSequence = StartCoroutine(mCurrentRoutine);
        }

        /// <summary>
        /// Can be called in any state, including before a trigger. It always sets Stopped and
        /// unlocks the player if IsLockPlayer is on. Non-waited moves or fades keep running.
        /// </summary>
        public void StopSequence()
        {
            if (mCurrentSequence != null)
            {
                StopCoroutine(mCurrentSequence);   
                mCurrentSequence = null;
            }
            
            mCurrentRoutine = null;
            mCoroutineRunning = PlotSequenceCoroutineState.Stopped;
            mIsPausing = false;
            
            if (IsLockPlayer)
            {
                Player.Instance.LockPlayer(false);
            }
        }
        #endregion

        #region 序列操作
        
        /// <summary>
        /// Appending is allowed during playback. The playback loop reads Count on each pass, so
        /// steps added before the loop reaches the end will still play.
        /// </summary>
        public void AddSequence(PlotActionData plotActionData)
        {
            mPlotSequence.Add(plotActionData);
        }

        /// <summary>
        /// Returns null when Index is at or past the end. A negative Index is not checked and makes
        /// the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public PlotActionData GetSequenceData(int Index)
        {
            if (mPlotSequence.Count<=Index)
            {
                return null;
            }
            return mPlotSequence[Index];
        }
        #endregion

        #region 播放
        private IEnumerator PlayPlotSequence()
        {
            // Starts at mIndex rather than 0, which is how a resumed run skips steps it already
            // played.
            for (int i=mIndex;i < mPlotSequence.Count; i++)
            {
                // Waits frame by frame while a pause is set, so no step begins during a pause.
                while (mIsPausing)
                {
                    yield return null;
                }

                // Ends the loop without calling CompletedSequence, so a stopped run never reports
                // Completed.
                if (mCoroutineRunning == PlotSequenceCoroutineState.Stopped)
                {
                    yield break;
                }
            
                // mIndex is written before the step runs, so a pause during the step sees that
                // step's index.
                mIndex = i;
                // Yielding the nested enumerator makes the loop wait until the step routine, and
                // everything it yields, has finished.
                yield return ExecuteAction(mPlotSequence[i]);
            }
            
            CompletedSequence();
        }
        #endregion

        #region 指令
        
        private IEnumerator ExecuteAction(PlotActionData action)
        {
            // An action type with no case here skips straight to the single frame wait below.
            switch (action.Type)
            {
                case PlotActionData.ActionType.None:
                    yield return new WaitForSeconds(action.WaitDuration);
                    break;
                case PlotActionData.ActionType.Dialogue:
                    yield return ExecuteDialogue(action);
                    break;
                case PlotActionData.ActionType.Battle:
                    yield return ExecutBattle(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Move:
                    yield return ExecuteNpcControlMove(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Speak:
                    yield return ExecuteNpcControlSpeak(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Emoji:
                    yield return ExecuteNpcControlEmoji(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Active:
                    yield return ExecuteNpcControlActive(action);
                    break;
                case PlotActionData.ActionType.PetControl_Move:
                    yield return ExecutePetControlMove(action);
                    break;
                case PlotActionData.ActionType.PetControl_Emoji:
                    yield return ExecutePetControlEmoji(action);
                    break;
                case PlotActionData.ActionType.PetControl_Active:
                    yield return ExecutePetControlActive(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Move:
                    yield return ExecutePlayerControlMove(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Speak:
                    yield return ExecutePlayerControlSpeak(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Emoji:
                    yield return ExecutePlayerControlEmoji(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Transfer:
                    yield return ExecutePlayerControlTransfer(action);
                    break;
                case PlotActionData.ActionType.UIControl_Open:
                    yield return ExecuteUIControlOpen(action);
                    break;
                case PlotActionData.ActionType.UIControl_Close:
                    yield return ExecuteUIControlClose(action);
                    break;
                case PlotActionData.ActionType.Black_Screen_Transition:
                    yield return ExecuteBlackScreenTransition(action);
                    break;
                case PlotActionData.ActionType.TimeControl:
                    yield return ExecuteTimeControl(action);
                    break;
                case PlotActionData.ActionType.SceneControl_Refresh:
                    yield return ExecuteSceneControlRefresh(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Sleep:
                    yield return ExecutePlayerControlSleep(action);
                    break;
                case PlotActionData.ActionType.Transfer:
                    yield return ExecuteTransfer(action);
                    break;
                case PlotActionData.ActionType.Active:
                    yield return ExecuteActive(action);
                    break;
                case PlotActionData.ActionType.DropItem:
                    yield return ExecuteDropItem(action);
                    break;
                case PlotActionData.ActionType.SetFlagState_String:
                    yield return ExecuteSetFlagStateString(action);
                    break;
                case PlotActionData.ActionType.SetFlagState_Bool:
                    yield return ExecuteSetFlagStateBool(action);
                    break;
                case PlotActionData.ActionType.SetFlagState_Int:
                    yield return ExecuteSetFlagStateInt(action);
                    break;
                case PlotActionData.ActionType.SetFlagState_Float:
                    yield return ExecuteSetFlagStateFloat(action);
                    break;
                case PlotActionData.ActionType.PetControl_Animation:
                    yield return ExecutePetControlAnimation(action);
                    break;
                case PlotActionData.ActionType.PetControl_Skin:
                    yield return ExecutePetControlSkin(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Animation:
                    yield return ExecutePlayerControlAnimation(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Skin:
                    yield return ExecutePlayerControlSkin(action);
                    break;
                case PlotActionData.ActionType.Add_Item:
                    yield return ExecuteAddItem(action);
                    break;
                case PlotActionData.ActionType.Add_Pet:
                    yield return ExecuteAddPet(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Active_Batch:
                    yield return ExecuteNpcControlActiveBatch(action);
                    break;
                case PlotActionData.ActionType.NpcControl_Animation:
                    yield return ExecuteNpcControlAnimation(action);
                    break;
                case PlotActionData.ActionType.SceneControl_Change:
                    yield return ExecuteSceneControlChange(action);
                    break;
                case PlotActionData.ActionType.PlayerControl_Display:
                    yield return ExecutePlayerControlDisplay(action);
                    break;
            }
            
            // Every step therefore takes at least one extra frame after its own wait.
            yield return null;
        }
        #endregion

        #region 执行
        
        /// <summary>
        /// 执行对话
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteDialogue(PlotActionData action)
        {
            // The panel opens after 0.25 s on a global action that does not belong to this
            // component. Pausing the sequence does not cancel it, and WaitDuration counts from
            // now. With a WaitDuration below 0.25 the next step starts before the panel is open.
            ActionKit.Delay(0.25f, () =>
            {
                UIKit.OpenPanel<UIDialoguePanel>(new UIDialoguePanelData()
                {
                    DialogueID = action.DialogueID
                });
            }).StartGlobal();
            
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        private IEnumerator ExecutBattle(PlotActionData action)
        {
            // Sends the battle command and then only waits WaitDuration. Nothing here waits for
            // the battle to end.
            Game.Interface.SendCommand(new Command_EnterBattle()
            {
                BattleID = action.BattleID
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// Npc移动指令
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteNpcControlMove(PlotActionData action)
        {
            // Installs the stop callback before the move starts, so a pause stops the NPC that the
            // paused step names.
            mOnStopCoroutine = a =>
            {
                a.Npc.StopAutoMove();
            };
            
            // With IsWaitAction the sequence waits for the move to finish and then also waits
            // WaitDuration. Without it the move runs on this component while the wait starts at
            // once.
            if(action.IsWaitAction)
                yield return action.Npc.AutoMove(action.TargetPosition, action.MoveSpeed);
            else
                StartCoroutine(action.Npc.AutoMove(action.TargetPosition, action.MoveSpeed));
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// Npc说话
        /// </summary>
        private IEnumerator ExecuteNpcControlSpeak(PlotActionData action)
        {
            // Pausing during this step skips it on resume instead of repeating the line.
            mOnStopCoroutine = a =>
            {
                mIndex++;
            };
            
            // The text is localized when the step runs, not when the sequence is built.
            action.Npc.Talk(action.SpeakText.Localized());
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// Npc播放表情
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteNpcControlEmoji(PlotActionData action)
        {
            // As with speaking, a pause here moves the resume point past this emoji step.
            mOnStopCoroutine = a =>
            {
                mIndex++;
            };
            action.Npc.PlayEmojiAnimation(action.EmojiName);
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// Npc显隐控制
        /// </summary>
        private IEnumerator ExecuteNpcControlActive(PlotActionData action)
        {
            // Fading goes through the NPC's own FadeIn or FadeOut coroutine. Without fading the
            // NPC's GameObject is switched on or off at once.
            if (action.IsFade)
            {
                var co = action.IsActive
                    ? action.Npc.FadeIn()
                    : action.Npc.FadeOut();
                if(action.IsWaitAction)
                    yield return co;
                else
                    StartCoroutine(co);
            }
            else
            {
                action.Npc.gameObject.SetActive(action.IsActive);
            }
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 批量Npc显隐控制
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteNpcControlActiveBatch(PlotActionData action)
        {
            // An empty Npcs list does nothing but the final wait.
            for (var i = 0; i < action.Npcs.Count; i++)
            {
                if (action.IsFade)
                {
                    var co = action.IsActive
                        ? action.Npcs[i].FadeIn()
                        : action.Npcs[i].FadeOut();
                    // Only the last NPC's fade is waited on, and only with IsWaitAction. Every
                    // earlier fade is started on this component and runs at the same time.
                    if (action.IsWaitAction && i == action.Npcs.Count - 1)
                        yield return co;
                    else
                        StartCoroutine(co);
                }
                else
                {
                    action.Npcs[i].gameObject.SetActive(action.IsActive);
                }
            }
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 宠物移动控制
        /// </summary>
        private IEnumerator ExecutePetControlMove(PlotActionData action)
        {
            // Same wait or fire-and-forget choice as the NPC move. No stop callback is installed
            // here, so a pause runs whichever callback an earlier step left.
            if(action.IsWaitAction)
                yield return action.Pet.AutoMove(action.TargetPosition, action.MoveSpeed);
            else
                StartCoroutine(action.Pet.AutoMove(action.TargetPosition, action.MoveSpeed));
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 宠物播放表情
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecutePetControlEmoji(PlotActionData action)
        {
            action.Pet.PlayEmojiAnimation(action.EmojiName);
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 宠物显隐控制
        /// </summary>
        private IEnumerator ExecutePetControlActive(PlotActionData action)
        {
            // Same fade choice as the NPC version.
            if (action.IsFade)
            {
                var co = action.IsActive
                    ? action.Pet.FadeIn()
                    : action.Pet.FadeOut();
                if(action.IsWaitAction)
                    yield return co;
                else
                    StartCoroutine(co);
            }
            else
            {
                // The instant path switches the parent of the pet's transform, not the pet's own
                // GameObject.
                action.Pet.transform.parent.gameObject.SetActive(action.IsActive);
            }
            
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 玩家移动指令
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecutePlayerControlMove(PlotActionData action)
        {
            // Drives Player.Instance instead of a reference stored in the step, with the same wait
            // choice as the other moves.
            if(action.IsWaitAction)
                yield return Player.Instance.AutoMove(action.TargetPosition, action.MoveSpeed);
            else
                StartCoroutine(Player.Instance.AutoMove(action.TargetPosition, action.MoveSpeed));
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 玩家说话
        /// </summary>
        private IEnumerator ExecutePlayerControlSpeak(PlotActionData action)
        {
            Player.Instance.PlayerAnimation.Talk(action.SpeakText.Localized());
            yield return new WaitForSeconds(action.WaitDuration);
        }

        /// <summary>
        /// 玩家播放表情
        /// </summary>
        private IEnumerator ExecutePlayerControlEmoji(PlotActionData action)
        {
            Player.Instance.PlayerAnimation.PlayEmojiAnimation(action.EmojiName);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 打开UI
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteUIControlOpen(PlotActionData action)
        {
            UIKit.OpenPanel(action.UIName, UILevel.Common);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 关闭UI
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteUIControlClose(PlotActionData action)
        {
            UIKit.ClosePanel(action.UIName);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 黑屏过渡
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteBlackScreenTransition(PlotActionData action)
        {
            // Opens the loading panel at the PopUI level, titled with the localized tip text.
            UIKit.OpenPanel<UILoadingPanel>(UILevel.PopUI,new UILoadingPanelData()
            {
                TitleText = action.TipsText.Localized()
            });
                
            // This fixed half-second wait always happens before the panel is ended, whatever
            // WaitDuration is.
            yield return new WaitForSeconds(0.5f);//等待动画播完
                
            // Hands WaitDuration to the panel's EndLoad, so the panel's own closing is based on
            // the same value the step may wait for.
            UIKit.GetPanel<UILoadingPanel>().EndLoad(action.WaitDuration);//关闭转场，计算预计时间
                
            // Without IsWaitAction this yields null, which waits one frame. The step then lasts
            // about 0.5 s plus two frames.
            yield return action.IsWaitAction?new WaitForSeconds(action.WaitDuration):null;
        }

        /// <summary>
        /// 时间控制
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteTimeControl(PlotActionData action)
        {
            // Time is switched off, moved forward, then switched back on, so the jump happens
            // while the clock is halted.
            var dateSystem = Game.Interface.GetSystem<DateSystem>();
            Game.Interface.SendCommand(new Command_SetTimeSwitch()
            {
                On = false
            });
            
            // Seconds from the current DayTime to hour action.Time. Example: Time 18 and DayTime
            // 36000 give 64800 − 36000 = 28800. A target earlier than the current time, such as
            // Time 6 with DayTime 36000, gives −14400, which is passed on as is.
            var nextTime = (TimeSpan.FromHours(action.Time) - TimeSpan.FromSeconds(dateSystem.DayTime)).TotalSeconds;
            dateSystem.NextSecond((float)nextTime);
            
            Game.Interface.SendCommand(new Command_SetTimeSwitch()
            {
                On = true
            });
            
            yield return new WaitForSeconds(action.WaitDuration);
        }
        #region 玩家指令

        private IEnumerator ExecutePlayerControlTransfer(PlotActionData action)
        {
            // This step is skipped when there is no player instance. The step still waits.
            if(Player.Instance!=null)
                Player.Instance.gameObject.Position(action.TargetPosition);
            
            yield return new WaitForSeconds(action.WaitDuration);
        }
        #endregion

        #region 场景指令
        
        private IEnumerator ExecuteSceneControlRefresh(PlotActionData action)
        {
            // Refreshes only when the construction manager instance exists. Otherwise the step
            // only waits.
            if(ConstructionMgr.Instance!=null)
                ConstructionMgr.Instance.Refresh();
            
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        private IEnumerator ExecutePlayerControlSleep(PlotActionData action)
        {
            // Like the time control step, the clock is halted around the jump.
            var dateSystem = Game.Interface.GetSystem<DateSystem>();
            Game.Interface.SendCommand(new Command_SetTimeSwitch()
            {
                On = false
            });
            
            // Runs to the end of the current day, then 25200 more seconds (7 hours), then 1 more.
            // Example: DayTime 79200 gives 7200 + 25200 + 1 = 32401 seconds.
            var nextTime = (float)(TimeSpan.FromHours(24) - TimeSpan.FromSeconds(dateSystem.DayTime)).TotalSeconds + 25200f + 1f;
            dateSystem.NextSecond(nextTime);
            
            Game.Interface.SendCommand(new Command_SetTimeSwitch()
            {
                On = true
            });
            
            // Refills the player's current stamina to the model's maximum after the time jump.
            Game.Interface.SendCommand(new Command_SetPlayerCurSTM()
            {
                Value = Game.Interface.GetModel<PlayerModel>().PlayerMaxSTM,
            });

            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        private IEnumerator ExecuteTransfer(PlotActionData action)
        {
            // Moves any GameObject set on the step. Unlike the player transfer, no null check is
            // made.
            action.GameObject.Position(action.TargetPosition);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        private IEnumerator ExecuteActive(PlotActionData action)
        {
            action.GameObject.SetActive(action.IsActive);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 在场景中掉落物品
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteDropItem(PlotActionData action)
        {
            // Only x and y of TargetPosition are sent; z is dropped.
            Game.Interface.SendCommand(new Command_AddInventoryIntoScene()
            {
                ItemID = action.ItemID,
                Count = action.Count,
                PositionX = action.TargetPosition.x,
                PositionY = action.TargetPosition.y,
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// SetFlagState设置string状态
        /// </summary>
        private IEnumerator ExecuteSetFlagStateString(PlotActionData action)
        {
            // The step's value is sent in the command's DefaultValue field under the given Flag
            // and Key. The three typed versions below do the same with their own value fields.
            Game.Interface.SendCommand(new Command_SetGameStateFlag<string>()
            {
                Flag = action.Flag,
                Key = action.Key,
                DefaultValue = action.StateValue_String
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// SetFlagState设置bool状态
        /// </summary>
        private IEnumerator ExecuteSetFlagStateBool(PlotActionData action)
        {
            Game.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
            {
                Flag = action.Flag,
                Key = action.Key,
                DefaultValue = action.StateValue_Bool
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// SetFlagState设置int状态
        /// </summary>
        private IEnumerator ExecuteSetFlagStateInt(PlotActionData action)
        {
            Game.Interface.SendCommand(new Command_SetGameStateFlag<int>()
            {
                Flag = action.Flag,
                Key = action.Key,
                DefaultValue = action.StateValue_Int
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// SetFlagState设置float状态
        /// </summary>
        private IEnumerator ExecuteSetFlagStateFloat(PlotActionData action)
        {
            Game.Interface.SendCommand(new Command_SetGameStateFlag<float>()
            {
                Flag = action.Flag,
                Key = action.Key,
                DefaultValue = action.StateValue_Float
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        #endregion

        #region 切换序列动画
        
        /// <summary>
        /// 宠物切换动画
        /// </summary>
        private IEnumerator ExecutePetControlAnimation(PlotActionData action)
        {
            action.Pet.SetAnimation(action.Name, action.Loop);

            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 宠物切换皮肤
        /// </summary>
        private IEnumerator ExecutePetControlSkin(PlotActionData action)
        {
            action.Pet.SetSkin(action.Name);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 玩家切换动画
        /// </summary>
        private IEnumerator ExecutePlayerControlAnimation(PlotActionData action)
        {
            // A held item is unloaded before the animation is set.
            if(Player.Instance.PlayerState.HandheldItem != null)
            {
                Game.Interface.SendCommand(new Command_UnLoadItem());
            }
            Player.Instance.PlayerAnimation.SetAnimation(action.Name, action.Loop);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 玩家切换皮肤
        /// </summary>
        private IEnumerator ExecutePlayerControlSkin(PlotActionData action)
        {
            yield return new WaitForSeconds(action.WaitDuration);
        }
        #endregion
        
        #region 新增
        
        /// <summary>
        /// 獲得物品
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteAddItem(PlotActionData action)
        {
            // Reads the id and count once, so the bag command and the TakeItemEvent carry the same
            // values.
            var id = action.ItemID;
            var count = action.Count;
            Game.Interface.SendCommand(new Command_AddInventoryIntoBag()
            {
                ItemID = id,
                Count = count,
            });
            TypeEventSystem.Global.Send(new TakeItemEvent()
            {
                ItemID = id,
                Count = count,
            });
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 獲得宠物
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteAddPet(PlotActionData action)
        {
            var id = action.PetID;
            var count = action.Count;
            var level = action.Level;
            // Adds one pet per loop pass at the given level. A Count of zero or less adds none.
            for (int i = 0; i < count; i++)
            {
                Game.Interface.GetSystem<PetSystem>().AddPetFromHelp(id, level);
            }

            yield return new WaitForSeconds(action.WaitDuration);
        }
        /// <summary>
        /// Npc切换动画
        /// </summary>
        private IEnumerator ExecuteNpcControlAnimation(PlotActionData action)
        {
            action.Npc.SetAnimation(action.Name, action.Loop);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        
        /// <summary>
        /// 场景切换
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator ExecuteSceneControlChange(PlotActionData action)
        {
            // Stores the destination scene, room and x/y position as the player's last position
            // before the scene change command is sent.
            Game.Interface.SendCommand(new Command_SetPlayerLastPosition()
            {
                LastSceneName = action.SceneName,
                LastRoomName = action.RoomName,
                CurrutScenePositionX = action.TargetPosition.x,
                CurrutScenePositionY = action.TargetPosition.y,
            });
            Game.Interface.SendCommand(new Command_ChangeScene()
            {
                NextSceneName = action.SceneName
            });
            // Waits only one frame and ignores WaitDuration.
            yield return null;
        }

        /// <summary>
        /// 玩家显隐控制
        /// </summary>
        private IEnumerator ExecutePlayerControlDisplay(PlotActionData action)
        {
            // Switches the whole player GameObject, unlike the speak and emoji steps, which go
            // through PlayerAnimation.
            Player.Instance.gameObject.SetActive(action.IsActive);
            yield return new WaitForSeconds(action.WaitDuration);
        }
        #endregion
        #endregion

    }
}
