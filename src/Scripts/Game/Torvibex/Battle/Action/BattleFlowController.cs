/*
 * Runs one battle as a chain of coroutines. StartBattle plays the intro and then calls NextTurn,
 * which starts RunTurn as a global coroutine; each RunTurn starts the next one through NextTurn,
 * unless IsEndBattle reports an end. Inside a round, TransitionTo marks the phases in a fixed
 * order: setup, condition countdown, player input, enemy decision, action resolution, then status
 * damage and faint handling. Actions reach ActionQueue through AddAction, and ExecuteActions sorts
 * and runs them. All battle state lives in the shared BattleDataContext, and EndBattle writes the
 * results back to PetSystem before sending Command_ExitBattle.
 */
using cfg.pet;
using QFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 战斗会话控制器 - 整个战斗流程的协调者
    /// 通过状态机管理战斗阶段流转，协调各个服务模块
    /// </summary>
    public class BattleFlowController
    {
        /// <summary>
        /// Shared state that every phase reads and writes: both teams, the current pets and their
        /// indexes, the round number, the battle state, the joined-pet list and the round history.
        /// </summary>
        private BattleDataContext mDataContext;
        private ConditionService mConditionService;
        /// <summary>
        /// Each phase yields on these presentation coroutines, so the flow waits for every
        /// animation or input to finish before moving on.
        /// </summary>
        private IBattlePresentation mPresentation;
        /// <summary>
        /// May be null; ExecuteEnemyTurn then queues no enemy action for the round.
        /// </summary>
        private IEnemyBehavior mEnemyBehavior;

        // 当前战斗阶段
        public BattlePhase CurrentPhase { get; private set; }
        /// <summary>
        /// Only TransitionTo updates this, so it always holds the phase that was active just before
        /// the latest switch.
        /// </summary>
        public BattlePhase PreviousPhase { get; private set; }

        // 行动的队列
        public Queue<IBattleAction> ActionQueue { get; private set; }

        /// <summary>
        /// Only stores the collaborators and creates an empty queue; nothing runs until StartBattle
        /// is driven as a coroutine.
        /// </summary>
        public BattleFlowController(BattleDataContext dataContext,
                                    ConditionService conditionService,
                                    IBattlePresentation presentation,
                                    IEnemyBehavior enemyBehavior)
        {
            this.mDataContext = dataContext;
            this.mConditionService = conditionService;
            this.mPresentation = presentation;
            this.mEnemyBehavior = enemyBehavior;
            this.ActionQueue = new Queue<IBattleAction>();
        }

        #region 战斗的开始和轮次的循环    

        /// <summary>
        /// Entry coroutine. It sets BattleState to START and waits for the intro. It then either
        /// ends at once or hands the first round to NextTurn and returns, so rounds run in their
        /// own global coroutine rather than inside this one.
        /// </summary>
        public IEnumerator StartBattle()
        {
            // 第一阶段：战斗启动
            TransitionTo(BattlePhase.BattleStarting);

            // 战斗启动阶段    
            mDataContext.BattleState = BattleState.START;

            // 物种动画演示
            yield return mPresentation.BattleStart();

            // IsEndBattle also writes BattleState (WON, LOST or back to START), so this check is
            // what records the result of a battle that is decided before any round.
            if (IsEndBattle())
            {
                yield return EndBattle();
                yield break;
            }

            // 开始第一轮
            NextTurn();
        }

        /// <summary>
        /// Runs exactly one round and never loops itself. The phase order matters: condition counts
        /// drop before anyone acts, actions resolve only after both sides have chosen, and status
        /// damage and faint checks come after all actions.
        /// </summary>
        private IEnumerator RunTurn()
        {
            #region 轮次设置阶段

            // RoundNumber is raised here, before any action runs, so RecordAction tags this
            // round's actions with the new number; the first round records as 1.
            TransitionTo(BattlePhase.TurnSetup);

            // 轮次次数加一 回合数加一
            mDataContext.RoundNumber += 1;

            // 处理宝可梦的守护状态
            UpdateDefenseStates();
            #endregion

            #region 状态冷却阶段

            // Every pet's condition count ticks down here, once per round and ahead of
            // HandleRemoval, so a count set to 2 reaches 0 by the second round's actions.
            TransitionTo(BattlePhase.ConditionCooldown);

            // 状态冷却处理    
            mConditionService.DecrementRounds(mDataContext.PlayerTeam);
            // Whole teams are counted down, including benched pets, so a condition's rounds also
            // run out while a pet is off the field.
            mConditionService.DecrementRounds(mDataContext.EnemyTeam);
            #endregion

            #region 玩家行动阶段

            // The queue is only read later in ExecuteActions, so the player's choice must be
            // enqueued by the time this yield finishes. The current player pet is then added to
            // JoinBattlePets every round; the exp split filters PlayerTeam with Contains, so
            // repeated entries do not count twice.
            TransitionTo(BattlePhase.PlayerTurn);

            // 玩家行动输入    
            yield return mPresentation.PlayerTurn();

            // 出战宝可梦列表    
            mDataContext.JoinBattlePets.Add(mDataContext.CurBattlePlayerPet);
            #endregion

            #region 敌方行动阶段

            // The enemy decides after the player's input is in, but the run order is set by
            // Priority in ExecuteActions, not by the order of enqueueing.
            TransitionTo(BattlePhase.EnemyTurn);

            // 敌方AI决策    
            ExecuteEnemyTurn();
            #endregion

            // 第五阶段：执行行动（排序、执行）
            TransitionTo(BattlePhase.ActionResolution);
            // Resolves all queued actions; the queue is always empty again when this returns.
            yield return ExecuteActions();

            #region 回合后处理阶段

            // The enemy takes status damage before the player pet. HandleDamage stops once
            // IsEndBattle is true, so the player pet takes no tick once the enemy side is wiped
            // out.
            TransitionTo(BattlePhase.PostActionCheck);

            // 状态效果的伤害    
            yield return HandleDamage(mDataContext.CurBattleEnemyPet);
            // Both pets are ticked before any faint check, so both can faint in the same round.
            yield return HandleDamage(mDataContext.CurBattlePlayerPet);

            // 处理宝可梦不能战斗的情况
            if (mDataContext.CurBattleEnemyPet.CanBattle() == false)
            {
                // Handles exp and the enemy's replacement before the player's faint is looked at.
                yield return HandleEnemyDefeated();
            }

            // Checked after the enemy side is handled, so when both faint the enemy is processed
            // first.
            if (mDataContext.CurBattlePlayerPet.CanBattle() == false)
            {
                yield return HandlePlayerDefeated();
            }

            // This is the only place that stops the round chain after the first round. If false,
            // NextTurn starts a fresh RunTurn.
            if (IsEndBattle())
            {
                yield return EndBattle();
                yield break;
            }
            #endregion

            // 轮次循环    
            NextTurn();
        }

        /// <summary>
        /// Copies the queue into a list and sorts it. List.Sort is not stable, so actions with
        /// equal Priority run in no guaranteed order.
        /// </summary>
        private IEnumerator ExecuteActions()
        {
            // 排序：按优先级降序    
            List<IBattleAction> sortedActions = new List<IBattleAction>(ActionQueue);
            sortedActions.Sort((a, b) =>
            {
                // Comparing b to a gives descending order: an action with Priority 3 runs before
                // one with Priority 1.
                int priorityCompare = b.Priority.CompareTo(a.Priority);

                return priorityCompare;
            });

            // 技能预执行方法 ：先查找是否有技能行动 如果有 则将技能设置为新回合第一次的技能行动类型
            var skillAct = sortedActions.FindAll(d => d.GetType() == typeof(UseSkillBattleAction)).FirstOrDefault();
            // After sorting, only the highest-priority action whose exact type is
            // UseSkillBattleAction gets IsFirstTurn set. Subclasses are not matched, because the
            // test compares GetType with typeof.
            if(skillAct!=null)
            {
                (skillAct as UseSkillBattleAction).IsFirstTurn = true;
            }

            // 执行：按排序结果依次执行    
            foreach (var action in sortedActions)
            {
                // Checked before every action, so once one side is wiped out mid-list the
                // remaining actions are dropped. The queue is still cleared after the loop.
                if (IsEndBattle())
                {
                    break;
                }

                // 宝可梦不能战斗不执行相关行动
                if (action is RecoverSPBattleAction && (action as RecoverSPBattleAction).User.CanBattle() == false)
                {
                    // Actions whose pet fainted earlier in this same list are skipped rather than
                    // run.
                    continue;
                }

                if (action is SkipCurrentTurnBattleAction && (action as SkipCurrentTurnBattleAction).User.CanBattle() == false)
                {
                    continue;
                }

                // A skill is skipped if either its user or its target can no longer battle, for
                // example when the target fainted from an earlier, higher-priority action.
                if(action is UseSkillBattleAction &&
                    ((action as UseSkillBattleAction).User.CanBattle() == false ||
                    (action as UseSkillBattleAction).Target.CanBattle() == false))
                {
                    continue;
                }

                // Items only check the target, so an item still applies after its user has
                // fainted. Action types not listed here always run.
                if (action is UseItemBattleAction &&
                    (action as UseItemBattleAction).Target.CanBattle() == false)
                {
                    continue;
                }

                // 行动去除方法    
                yield return HandleRemoval(action);

                // 执行行动    
                yield return action.Execute();

                // 行动记录方法    
                RecordAction(action);

                // 每个动作执行后停顿0.5秒        
                yield return new WaitForSeconds(0.5f);
            }

            // 清空队列  
            ActionQueue.Clear();
        }

        // 轮次循环    
        private  void NextTurn()
        {
            // 启动无限循环协程    
            ActionKit.Coroutine(() => RunTurn()).StartGlobal();
        }

        /// <summary>
        /// 敌方阵亡的情况
        /// </summary>
        /// <returns></returns>
        private IEnumerator HandleEnemyDefeated()
        {
            // Reads the enemy before any switch, so the exp below is based on the pet that just
            // fell.
            BattlePetData enemy = mDataContext.CurBattleEnemyPet;
            // An empty nickname falls back to the localized name from the config row.
            string enemyName = enemy.NickName == "" ? enemy.GetInfoData().Name.Localized() : enemy.NickName;

            // Captured enemies also arrive here, because CanBattle is false once IsCapture is set;
            // they get no faint message but still give exp.
            if(enemy.IsCapture == false)
            {
                // 敌人败北    
                yield return mPresentation.ShowBattleMsg(string.Format("{0} fainted！".Localized(), enemyName));
            }
           
            // 回收播放动画    
            if (Architecture<Game>.Interface.GetSystem<BattleSystem>().GetBattleConfigInfo().BackGroudAni)
            {
                // Accuracy and evasion levels are reset only in the recall-animation branch; the
                // other branch just plays the fade animation.
                enemy.SetAbilityLevels(BattleAbilityType.HIT, 0);
                enemy.SetAbilityLevels(BattleAbilityType.EVAS, 0);
                yield return mPresentation.CallBackPet(TeamType.ENEMY);
            }
            else
            {
                yield return mPresentation.PetActionAnimation(enemy, "gradual_disappearance");
            }

            // 获取出战中并且活着的宝可梦数量    
            List<BattlePetData> aliveBattingPets =  mDataContext.PlayerTeam.FindAll(d => d.CanBattle() && mDataContext.JoinBattlePets.Contains(d));

            // 计算经验值基础值
            int baseExp = enemy.GetInfoData().Rarity * 25 + 100;

            // 宠物存活并有参数加成         
            var system = Architecture<Game>.Interface.GetSystem<BattleSystem>();

            // The exp bonus flag scales the correction factor: a bonus of 0.2 gives ExpCorrection
            // × 1.2. The base value above is Rarity × 25 + 100, so rarity 2 gives 150.
            var petGetexpupvalue = Architecture<Game>.Interface.SendQuery(
                new Query_GetGameStateFlag<float>() { Key = ConfigModel.Flag_PlayerModel_PetGetExpUpValue }
            );

            // 先计算所有宝可梦的经验值
            List<(BattlePetData pet, int exp,int oldLvl)> petExpList = new List<(BattlePetData, int, int)>();
            
            // Only player pets that can still battle and have joined since the last enemy switch
            // share the exp. The number of sharers goes into EXPSettlement.
            foreach (var pet in aliveBattingPets)
            {
                int petExp = Mathf.RoundToInt(
                    system.EXPSettlement(
                        baseExp,
                        enemy.Level,
                        aliveBattingPets.Count,
                        pet.Level,
                        system.GetBattleConfigInfo().ExpCorrection * (1 + petGetexpupvalue)
                        )
                     );

                // The old level is taken before LevelUp so the presentation can show any level
                // change. A result of 0 or less makes LevelUp log a warning and change nothing.
                int oldLvl = pet.Level;
                
                pet.LevelUp(petExp);
                petExpList.Add((pet, petExp, oldLvl));
            }

            // Exp is applied to the data first and shown afterwards, once for all pets.
            yield return mPresentation.PetGetExp(petExpList);

            // 如果还有可战斗的敌方宝可梦  more pokemon    
            int nextEnemyIndex = mDataContext.FindNextAliveEnemyIndex();
            // A negative index means no enemy is left; nothing is summoned, and RunTurn's
            // IsEndBattle check then ends the battle. SwitchToPet also clears JoinBattlePets, so
            // the next enemy's exp goes only to pets that face it.
            if (nextEnemyIndex >= 0)
            {
                SwitchToPet(TeamType.ENEMY, nextEnemyIndex);
                yield return mPresentation.SummonPet(TeamType.ENEMY, mDataContext.CurBattleEnemyPetIndex);
            }
        }

        /// <summary>
        /// 玩家阵亡的情况
        /// </summary>
        /// <returns></returns>
        private IEnumerator HandlePlayerDefeated()
        {
            // 只有我方的宝可梦阵亡 需要切换宠物   
            string playerName = mDataContext.CurBattlePlayerPet.NickName == "" ? mDataContext.CurBattlePlayerPet.GetInfoData().Name.Localized() : mDataContext.CurBattlePlayerPet.NickName;

            // Accuracy and evasion levels are cleared on the fainted pet before it is recalled.
            mDataContext.CurBattlePlayerPet.SetAbilityLevels(BattleAbilityType.HIT, 0);
            mDataContext.CurBattlePlayerPet.SetAbilityLevels(BattleAbilityType.EVAS, 0);

            // 我方败北    
            yield return mPresentation.ShowBattleMsg(string.Format("{0} fainted！".Localized(), playerName));

            // 回收播放动画    
            yield return mPresentation.CallBackPet(TeamType.PLAYER);

            // 如果还有可战斗的我方宝可梦    
            int nextPlayerIndex = mDataContext.FindNextAlivePlayerIndex();
            // A negative index means no player pet is left; RunTurn's IsEndBattle check then
            // records LOST.
            if (nextPlayerIndex >= 0)
            {
                SwitchToPet(TeamType.PLAYER, nextPlayerIndex);
                yield return mPresentation.SummonPet(TeamType.PLAYER, mDataContext.CurBattlePlayerPetIndex);
            }
        }

        /// <summary>
        /// 执行敌方回合
        /// </summary>
        private void ExecuteEnemyTurn()
        {
            // The behavior gets this controller, so it can queue the enemy's action through
            // AddAction.
            if (mEnemyBehavior != null)
            {
                mEnemyBehavior.DecideAction(mDataContext.CurBattleEnemyPet,
                                            mDataContext.CurBattlePlayerPet,
                                            this);
            }
        }

        // 处理宝可梦的守护状态
        private void UpdateDefenseStates() 
        {
            // 处理敌方的守护状态    
            if(mDataContext.CurBattleEnemyPet != null && mDataContext.CurBattleEnemyPet.DefenseState == 1)
            {
                // Defense state runs 1 → 2 → 0 over successive rounds. The else-if makes sure a
                // pet moves only one step per round, and a state of 0 stays 0.
                mDataContext.CurBattleEnemyPet.DefenseState = 2;
            }
            else if(mDataContext.CurBattleEnemyPet != null && mDataContext.CurBattleEnemyPet.DefenseState == 2)
            {
                mDataContext.CurBattleEnemyPet.DefenseState = 0;
            }

            // 处理我方的守护状态    
            if (mDataContext.CurBattlePlayerPet != null && mDataContext.CurBattlePlayerPet.DefenseState == 1)
            {
                mDataContext.CurBattlePlayerPet.DefenseState = 2;
            }
            else if (mDataContext.CurBattlePlayerPet != null && mDataContext.CurBattlePlayerPet.DefenseState == 2)
            {
                mDataContext.CurBattlePlayerPet.DefenseState = 0;
            }
        }


        /// <summary>
        /// 战斗结束的情况
        /// </summary>
        /// <returns></returns>
        private IEnumerator EndBattle()
        {
            // 清空队列    
            ActionQueue.Clear();

            // 战斗结束阶段
            TransitionTo(BattlePhase.BattleEnding);

            // 显示战斗结束    
            yield return mPresentation.ShowBattleMsg("Battle End！".Localized());
        
            // 同步数据到持久化存储   
            SyncBattleResults();

            // Runs after SyncBattleResults, so the persistent pet data is already updated when the
            // exit command executes.
            Architecture<Game>.Interface.SendCommand(new Command_ExitBattle()
            {
                battleSceneMgr = BattleSceneMgr.Instance
            });
        }

        /// <summary>
        /// 将战斗内宠物数据同步到全局池 --- 战斗中对我方宠物进行的操作 需要同步到 PetSystem 中的玩家我方宠物数据中
        /// </summary>
        public void SyncBattleResults()
        {
            // Loads the pets listed as with the player; the battle copies are matched to them by
            // ID below.
            Architecture<Game>.Interface.GetSystem<PetSystem>().GetAllPetData(
                LocationStatus.WithPlayer,
                "",
                "",
                out List<PetData> myTeam
            );


            // 同步我方宠物数据    
            foreach (var data in myTeam)
            {
                // A team pet with no battle copy keeps its stored data unchanged.
                BattlePetData bpd = mDataContext.PlayerTeam.Find(d => d.ID == data.ID);

                if (bpd != null)
                {
                    // 等级和经验同步
                    data.Level = bpd.Level;
                    data.Exp = bpd.Exp;

                    // 先给我方宠物数据"HP"和"STM"统一赋值
                    data.CurrentHP = bpd.CurrentHP;
                    // HP is copied from the battle, but stamina is set from data.GetAttr_STM()
                    // rather than from the battle copy.
                    data.CurrentSTM = data.GetAttr_STM();
                }
            }

            // 捕获的宠物要加入全局宠物池中的玩家宠物数据 敌方宠物数据也要同步到对应宠物中
            foreach (BattlePetData bpd in mDataContext.EnemyTeam)
            {
                // Of the enemy team, only captured pets are written back; the others are
                // discarded.
                if (bpd.IsCapture == false) continue;

                // A new PetData is created from the config ID and level, keeping the gender, and
                // starts with HP, stamina and mood at 1.
                Architecture<Game>.Interface.GetSystem<PetSystem>().AddPetData(bpd.ConfigID, out PetData data);

                data.ResetData(bpd.ConfigID, bpd.Level);
                data.Gender = bpd.Gender;
                data.CurrentHP = 1;
                data.CurrentSTM = 1;
                data.CurrentMood = 1;

                // When the battle team is full, every storage slot of every tag, from 0 to
                // Pet_MaxBoxCount − 1, is scanned for an empty one, and the first empty slot found
                // is used.
                if (mDataContext.PlayerTeam.Count >= ConfigModel.Pet_MaxTeamCount)
                {
                    // 优化后核心逻辑    
                    Queue<(string, int)> emptyBoxCodes = new Queue<(string, int)>();
                    Architecture<Game>.Interface.GetSystem<PetSystem>().GetAllTag(out List<string> tags);

                    foreach (var tag in tags)
                    {
                        for (int i = 0; i < ConfigModel.Pet_MaxBoxCount; i++)
                        {
                            Architecture<Game>.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, tag, "", i, out PetData petdata);
                            if (petdata == null)
                            {
                                emptyBoxCodes.Enqueue((tag, i));
                            }
                        }
                    }

                    // 取出一个可用坐标放入data中   
                    if (emptyBoxCodes.Count > 0)
                    {
                        (string, int) tuple = emptyBoxCodes.Dequeue();
                        data.SetLocationStatus(
                            LocationStatus.Stored,
                            tuple.Item1,
                            "",
                            tuple.Item2
                            );
                    }
                }
                else
                {
                    // Otherwise the captured pet joins the team at index PlayerTeam.Count, the
                    // next position after the battle team.
                    data.SetLocationStatus(LocationStatus.WithPlayer, "", "", mDataContext.PlayerTeam.Count);
                }
            }
        }
        #endregion

        /// <summary>
        /// 重置技能目标
        /// </summary>
        /// <param name="oldBattlePetData">原来的宝可梦数据</param>
        /// <param name="newbattlePetData">新的宝可梦数据</param>
        public void ResetSkillTagert(BattlePetData oldBattlePetData,out BattlePetData newbattlePetData)
        {
            // Returns the side's current active pet for a pet on that side, or null if the pet
            // belongs to neither team.
            newbattlePetData = null;
            // The player side is tested first, so a pet found in both would resolve to the current
            // player pet.
            bool isPlayerTeam = oldBattlePetData == mDataContext.CurBattlePlayerPet || mDataContext.PlayerTeam.Contains(oldBattlePetData);
            bool isEnemyTeam = oldBattlePetData == mDataContext.CurBattleEnemyPet || mDataContext.EnemyTeam.Contains(oldBattlePetData);

            if(isPlayerTeam)
            {
                newbattlePetData = mDataContext.CurBattlePlayerPet;
            }

            else if(isEnemyTeam)
            {
                newbattlePetData = mDataContext.CurBattleEnemyPet;
            }

        }

        /// <summary>
        /// 切换宝可梦
        /// </summary>
        /// <param name="teamType"></param>
        /// <param name="index"></param>
        public void SwitchToPet(TeamType teamType, int index)
        {
            // 战斗系统中控制出战宝可梦的切换

            if (teamType == TeamType.PLAYER)
            {
                // The index is set before ResetAbilityLevels is called through CurBattlePlayerPet.
                mDataContext.CurBattlePlayerPetIndex = index;
                mDataContext.CurBattlePlayerPet.ResetAbilityLevels();
            }
            else if (teamType == TeamType.ENEMY)
            {
                // 敌方宝可梦出战列表重置
                mDataContext.CurBattleEnemyPetIndex = index;
                mDataContext.CurBattleEnemyPet.ResetAbilityLevels();
                // Clearing the joined list on each enemy switch limits the next exp share to pets
                // that fight the new enemy.
                mDataContext.JoinBattlePets.Clear();
            }
        }

        /// <summary>
        /// 宝可梦行动之前 的状态 去除方法（一次性状态）
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public IEnumerator HandleRemoval(IBattleAction action)
        {
            // Actions with no user skip the removal checks entirely.
            if (action.User == null) yield break;

            // These are sequential ifs, but a removal sets Condition to 0, so at most one
            // condition is cleared per call. Each handler also uses up FirstRoundConditionLock,
            // which makes the first check fail.
            if (action.User.Condition.Value == (int)ConditionsType.Paralyzed)
            {
               if(mConditionService.HandleParalyzedRemoval(action.User) )
                {
                    yield return mPresentation.ShowBattleMsg(string.Format("{0} Paralysis has been removed!".Localized(), GetPetNickName(action.User)));
                }
            }

            if (action.User.Condition.Value == (int)ConditionsType.Dizzy)
            {
                if (mConditionService.HandleDizzyRemoval(action.User))
                {
                    yield return mPresentation.ShowBattleMsg(string.Format("{0} Dizzy has been removed!".Localized(), GetPetNickName(action.User)));
                }
            }

            if (action.User.Condition.Value == (int)ConditionsType.Asleep)
            {
                if (mConditionService.HandleAsleepRemoval(action.User))
                {
                    yield return mPresentation.ShowBattleMsg(string.Format("{0} Wake up from ASleep!".Localized(), GetPetNickName(action.User)));
                }
            }

            if (action.User.Condition.Value == (int)ConditionsType.Flinch)
            {
                if (mConditionService.HandleFlinchRemoval(action.User))
                {
                    yield return mPresentation.ShowBattleMsg(string.Format("{0} Flinch has been removed!".Localized(), GetPetNickName(action.User)));
                }
            }
        }

        /// <summary>
        /// 受到状态伤害
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        public IEnumerator HandleDamage(BattlePetData pet)
        {
            // Captured pets never take status damage.
            if (pet.IsCapture == true) yield break;

            // Stops once a side is wiped out, so no damage is shown after the battle is decided.
            if(IsEndBattle()) yield break;

            // Condition holds a single value, so at most one of these three branches runs for a
            // pet.
            if (pet.Condition.Value == (int)ConditionsType.Poisoned)
            {
                int damageValue = mConditionService.ApplyPoisonDamage(pet);

                // 受击表现
                yield return mPresentation.PetActionEffect(pet, MakeEffectName(ConditionsType.Poisoned, "1"));
                // The HP change is passed as a negative delta, taken from the damage actually
                // dealt.
                yield return mPresentation.PetHpUpdate(pet, -damageValue);
            }

            if (pet.Condition.Value == (int)ConditionsType.Fatigued)
            {
                int damageValue = mConditionService.ApplyFatigueDamage(pet);

                // 受击表现
                yield return mPresentation.PetActionEffect(pet, MakeEffectName(ConditionsType.Fatigued, "1"));
                // Fatigue drains stamina, not HP, so it never makes a pet faint.
                yield return mPresentation.PetStaminaUpdate(pet, -damageValue);
            }

            if (pet.Condition.Value == (int)ConditionsType.Burnt)
            {
                int damageValue = mConditionService.ApplyBurnDamage(pet);

                // 受击表现
                yield return mPresentation.PetActionEffect(pet, MakeEffectName(ConditionsType.Burnt, "1"));
                yield return mPresentation.PetHpUpdate(pet, -damageValue);
            }
        }

        #region 公共方法  
     
        /// <summary>
        /// 阶段切换的方法
        /// </summary>
        /// <param name="newPhase"></param>
        private void TransitionTo(BattlePhase newPhase)
        {
            // Only this method changes the phase properties; each change is logged with the phase
            // it came from.
            PreviousPhase = CurrentPhase;
            CurrentPhase = newPhase;

            // 输出日志，方便调试    
            Debug.Log($"战斗阶段：{PreviousPhase} → {CurrentPhase}");
        }

        /// <summary>
        /// 添加行动
        /// </summary>
        /// <param name="action"></param>
        public void AddAction(IBattleAction action)
        {
            // No duplicate check is done; the order of enqueueing does not matter, because
            // ExecuteActions sorts by Priority.
            ActionQueue.Enqueue(action);
        }

        // 记录行动    
        private void RecordAction(IBattleAction action)
        {
            // 将行动记录到当前回合的历史中

            mDataContext.RoundHistory.Add(new RoundActionRecord
            {
                RoundNumber = mDataContext.RoundNumber,
                Team = action.Team,
                Action = action,
                ActionType = action.GetType().Name
            }
            );
        }

        // 战斗结束条件检查方法 
        public bool IsEndBattle()
        {
            // The enemy side is checked first, so if both teams are wiped out at once the result
            // is WON.
            if (mDataContext.EnemyTeam.FindAll(d => d.CanBattle()).Count <= 0)
            {
                mDataContext.BattleState = BattleState.WON;
                return true;
            }
            else if (mDataContext.PlayerTeam.FindAll(d => d.CanBattle()).Count <= 0)
            {
                mDataContext.BattleState = BattleState.LOST;
                return true;
            }

            // FLEE is kept and ends the battle. It has to be set by other code, because this
            // method never sets it.
            if (mDataContext.BattleState == BattleState.FLEE)
            {
                return true;
            }

            // Any other state is reset to START on every call, so this check also overwrites
            // earlier values.
            mDataContext.BattleState = BattleState.START;
            return false;
        }

        private string GetPetNickName(BattlePetData pet)
        {
            // Same fallback as in HandleEnemyDefeated: an empty nickname uses the localized config
            // name.
            if (pet.NickName == "")
            {
                return pet.GetInfoData().Name.Localized();
            }

            return pet.NickName;
        }

        /// <summary>
        /// 创建特效名称
        /// </summary>
        /// <param name="type"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private string MakeEffectName(ConditionsType type, string suffix)
        {
            // Joins the base effect name from the Conditions row with the condition name and
            // suffix: base E with Poisoned and "1" gives E_Poisoned_1.
            string efName = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[cfg.pet.BattleSkillActionType.Conditions].TargetEffect;
            return efName + "_" + type.ToString() + "_" + suffix;
        }

        #endregion
    }
}
