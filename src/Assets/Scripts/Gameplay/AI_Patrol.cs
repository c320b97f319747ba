/*
 * Drives an NPC between three behaviours: chasing the player, resting after a chase, and walking a
 * looped list of patrol points. A behavior tree runs these, and its actions read and write flags
 * and timers on the BTRunner blackboard. Start adds the runner, seeds the blackboard keys and only
 * then builds the tree, because the tree's conditions read those keys. Each action switches the
 * active plot-sequence node by name, and SwitchToNode stops the previous node's sequence before
 * starting the next. Patrol legs move through NPC.AutoMove and chase steering through the
 * NavMeshAgent, and each is stopped when the behaviour changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvibex
{
    /// <summary>
    /// 巡逻追击AI行为 - 使用行为树模式
    /// 自动巡逻并检测玩家，发现玩家后追击
    /// </summary>
    public class AI_Patrol : MonoBehaviour
    {
        #region Private Fields

        /// <summary>
        /// When false, LogState returns at once and stops updating the remembered state, so repeat
        /// filtering resumes from whatever was last logged.
        /// </summary>
        [Header("Debug")]
        [SerializeField] private bool mEnableDebugLog = true;

        /// <summary>
        /// Points are visited in list order and wrap back to the first. An empty list leaves the
        /// NPC idle in the Patrol branch. Each entry is read without a null check when it becomes
        /// the target.
        /// </summary>
        [Header("Patrol Settings")]
        [SerializeField] private List<Transform> mPatrolPoints = new List<Transform>(); // 巡逻点列表
        /// <summary>
        /// Passed as the speed to NPC.AutoMove for each leg toward a patrol point.
        /// </summary>
        [SerializeField] private float mPatrolSpeed = 1f; // 巡逻速度
        /// <summary>
        /// Seconds counted down in WaitTimer after reaching a point, before the patrol index
        /// advances.
        /// </summary>
        [SerializeField] private float mWaitTimeAtPoint = 1f; // 每个巡逻点等待时间

        /// <summary>
        /// Entries are looked up by NodeName, and the tree's actions use the names "Chase",
        /// "WaitAfterChase" and "Patrol". An entry with any other name is only reached through the
        /// public start and stop methods or StopAllPlotSequences.
        /// </summary>
        [Header("Plot Sequence Settings")]
        [SerializeField] private List<PlotSequenceConfig> mPlotSequenceConfigs = new List<PlotSequenceConfig>(); // PlotSequence配置列表

        [Header("Chase Settings")]
        [SerializeField] private float mDetectRange = 5f; // 检测范围
        /// <summary>
        /// Applied to the NavMeshAgent speed; values above 1 also pick the "Run" animation instead
        /// of "Walk".
        /// </summary>
        [SerializeField] private float mChaseSpeed = 2f; // 追击速度
        /// <summary>
        /// The chase ends as a success once the distance to the player is at or below this, checked
        /// on every DoChase tick.
        /// </summary>
        [SerializeField] private float mChaseSuccessDistance = 1f; // 追击成功距离
        /// <summary>
        /// Measured from when the chase began, not from when the player was last in range, because
        /// ChaseTimer is reset only on chase start.
        /// </summary>
        [SerializeField] private float mChaseTimeLimit = 5f; // 追击时间限制（超时则放弃追击）
        /// <summary>
        /// Copied into WaitTimer by EndChase. While it counts down, the Chase branch is blocked, so
        /// the player is not re-chased at once.
        /// </summary>
        [SerializeField] private float mWaitTimeAfterChase = 2f; // 追击结束后等待时间
        /// <summary>
        /// Seconds between SetDestination calls in ChaseCoroutine; for example, 0.3 refreshes the
        /// path about three times a second.
        /// </summary>
        [SerializeField] private float mTargetUpdateInterval = 0.3f; // 追击目标位置更新间隔

        /// <summary>
        /// Awake only logs when this is missing, and later movement calls use it without checking.
        /// </summary>
        private NPC mNPC;
        /// <summary>
        /// Added in Start and disabled right away; the tree is started through StartBT.
        /// </summary>
        private BTRunner mBTRunner;
        /// <summary>
        /// Holds IsWaitingAtPoint, IsChasing, IsWaitingAfterChase, WaitTimer and ChaseTimer.
        /// WaitTimer serves both patrol waiting and post-chase waiting.
        /// </summary>
        private Blackboard mBlackboard;
        
        // 巡逻相关
        private int mCurrentPatrolIndex = 0;
        
        // Log相关
        private string mCurrentState = "None";
        
        // 移动相关
        private Coroutine mCurrentCoroutine;

        // 追击相关
        private float mLastTargetUpdateTime = 0f;
        /// <summary>
        /// The running ChaseCoroutine, cleared by EndChase. It is kept apart from
        /// mCurrentCoroutine, which holds patrol movement.
        /// </summary>
        private Coroutine mChaseCoroutine;
        
        // PlotSequence协程相关
        private Dictionary<string, Coroutine> mPlotSequenceCoroutines = new Dictionary<string, Coroutine>();
        /// <summary>
        /// Name of the node whose plot sequence SwitchToNode last started. Empty means none, which
        /// lets the next SwitchToNode start even the same name again.
        /// </summary>
        private string mCurrentActiveNode = ""; // 当前激活的节点名称
        
        #endregion

        #region Private Methods

        /// <summary>
        /// 初始化
        /// </summary>
        void Awake()
        {
            mNPC = GetComponent<NPC>();
            if (mNPC == null)
            {
                Debug.LogError("[AI_Patrol] NPC component not found!");
                return;
            }
        }

        /// <summary>
        /// 启动行为树
        /// </summary>
        void Start()
        {
            mBTRunner = gameObject.AddComponent<BTRunner>();
            // 禁用 BTRunner 自动运行
            mBTRunner.enabled = false;
            // The runner's blackboard is taken before seeding so the keys below exist when the
            // tree's conditions first read them.
            mBlackboard = mBTRunner.Blackboard;
            
            // 初始化黑板数据
            mBlackboard.SetValue("IsWaitingAtPoint", false);
            mBlackboard.SetValue("IsChasing", false);
            mBlackboard.SetValue("IsWaitingAfterChase", false);
            mBlackboard.SetValue("WaitTimer", 0f);
            mBlackboard.SetValue("ChaseTimer", 0f);
            
            // Built and started last, after every key is set.
            BuildBehaviorTree();
        }
        
        /// <summary>
        /// 输出状态日志（带去重）
        /// </summary>
        private void LogState(string state)
        {
            if (!mEnableDebugLog) return;
            
            // Only a change of text is logged. The patrol-wait message embeds the remaining time,
            // so it is logged again each time its formatted value changes.
            if (mCurrentState != state)
            {
                mCurrentState = state;
                Debug.Log($"[AI_Patrol] {gameObject.name} -> {state}");
            }
        }

        #region PlotSequence Management

        /// <summary>
        /// 切换到指定节点并启动PlotSequence
        /// </summary>
        private void SwitchToNode(string nodeName)
        {
            // Calling with the active name does nothing, which lets actions call this every tick
            // without restarting their sequence.
            if (mCurrentActiveNode == nodeName)
                return;

            // 停止之前的节点
            if (!string.IsNullOrEmpty(mCurrentActiveNode))
            {
                // The previous node's coroutine and sequence are stopped first so this path never
                // leaves two node sequences running.
                StopPlotSequence(mCurrentActiveNode);
            }

            mCurrentActiveNode = nodeName;
            StartPlotSequence(nodeName);
        }

        /// <summary>
        /// 启动指定节点的PlotSequence
        /// </summary>
        public void StartPlotSequence(string nodeName)
        {
            var config = GetConfig(nodeName);
            if (config == null || config.PlotSequence == null) return;
            
            // A node that already holds a coroutine handle is not started twice. Only
            // StopPlotSequence clears the handle, so after a non-looping coroutine ends on its
            // own, the node does not restart until it is stopped.
            if (mPlotSequenceCoroutines.ContainsKey(nodeName) && mPlotSequenceCoroutines[nodeName] != null) return;
            // Also skips when the sequence itself already reports Running, even if no handle is
            // stored here.
            if (config.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.Running) return;
            
            mPlotSequenceCoroutines[nodeName] = StartCoroutine(PlotSequenceCoroutine(config));
        }
        
        /// <summary>
        /// 停止指定节点的PlotSequence
        /// </summary>
        public void StopPlotSequence(string nodeName)
        {
            // The handle is set to null rather than removed, so StartPlotSequence's check sees the
            // node as free.
            if (mPlotSequenceCoroutines.TryGetValue(nodeName, out Coroutine coroutine) && coroutine != null)
            {
                StopCoroutine(coroutine);
                mPlotSequenceCoroutines[nodeName] = null;
            }
            
            var config = GetConfig(nodeName);
            // The sequence itself is also told to stop when it reports Running, whether or not
            // this class held a coroutine for it.
            if (config != null && config.PlotSequence != null &&
                config.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.Running)
            {
                config.PlotSequence.StopSequence();
            }
        }
        
        /// <summary>
        /// 停止所有PlotSequence
        /// </summary>
        public void StopAllPlotSequences()
        {
            foreach (var config in mPlotSequenceConfigs)
            {
                // Stops every configured node, not only the active one.
                StopPlotSequence(config.NodeName);
            }
            // Clearing the active name makes the next SwitchToNode start its sequence even if the
            // name matches the one just stopped.
            mCurrentActiveNode = "";
        }

        /// <summary>
        /// 获取指定节点的配置
        /// </summary>
        private PlotSequenceConfig GetConfig(string nodeName)
        {
            // Returns the first config whose NodeName matches, or null when none does.
            return mPlotSequenceConfigs.Find(c => c.NodeName == nodeName);
        }
        
        /// <summary>
        /// PlotSequence协程
        /// </summary>
        private IEnumerator PlotSequenceCoroutine(PlotSequenceConfig config)
        {
            // With Loop false, the body runs once: a sequence that is not Running is triggered,
            // and the coroutine ends 0.5 s later. With Loop true, it polls every 0.5 s and
            // re-triggers the sequence each time it is Completed, Stopped or None, until
            // StopPlotSequence ends the coroutine.
            do
            {
                if (config.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.Completed ||
                    config.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.Stopped ||
                    config.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.None)
                {
                    config.PlotSequence.TriggerSequence();
                }
                yield return new WaitForSeconds(0.5f);
            } while (config.Loop);
        }

        #endregion

        #region Behavior Tree

        /// <summary>
        /// 构建行为树 - 直接构建所有节点
        /// </summary>
        private void BuildBehaviorTree()
        {
            // Chase is entered when the player is in range or IsChasing is already set, so an
            // ongoing chase continues after the player leaves range until DoChase ends it. The
            // IsWaitingAfterChase condition blocks Chase during the cooldown and lets
            // WaitAfterChase run. Patrol has no condition and is the fallback.
            BTNode root = BTBuilder.Create()
                // 优先级1: 追击（Sequence）- 有最高优先级中断其他行为
                .Selector("Root")
                    .Sequence("Chase")
                        .Condition("ShouldChase", () => IsPlayerInDetectRange() || mBlackboard.GetValue<bool>("IsChasing"))
                        .Condition("NotWaitingAfterChase", () => !mBlackboard.GetValue<bool>("IsWaitingAfterChase"))
                        .Action("DoChase", DoChase)
                    .End()

                    // 优先级2: 追击结束后等待（Sequence）
                    .Sequence("WaitAfterChase")
                        .Condition("IsWaitingAfterChase", () => mBlackboard.GetValue<bool>("IsWaitingAfterChase"))
                        .Action("DoWaitAfterChase", DoWaitAfterChase)
                    .End()

                    // 优先级3: 巡逻（Sequence）
                    .Sequence("Patrol")
                        .Action("DoPatrol", DoPatrol)
                    .End()
                .End()
                .Build();
            
            mBTRunner.SetRoot(root);
            // Started only after SetRoot, so the runner has a tree to run.
            mBTRunner.StartBT();
        }

        private bool IsPlayerInDetectRange()
        {
            if (Player.Instance == null) return false;
            
            float distance = Vector3.Distance(transform.position, Player.Instance.transform.position);
            // The range check is inclusive and uses 3D distance. With no Player instance, the
            // player counts as out of range.
            return distance <= mDetectRange;
        }

        #region Chase Action

        private BTStatus DoChase()
        {
            // First tick of a chase: resets the timer and drops any patrol wait, so the shared
            // WaitTimer is not read as a patrol countdown later. It then stops patrol movement,
            // switches to the Chase sequence and starts steering.
            if (!mBlackboard.GetValue<bool>("IsChasing"))
            {
                LogState("开始追击");
                mBlackboard.SetValue("IsChasing", true);
                mBlackboard.SetValue("ChaseTimer", 0f);
                mBlackboard.SetValue("IsWaitingAtPoint", false);
                mLastTargetUpdateTime = 0f;
                
                StopCurrentCoroutine();
                SwitchToNode("Chase");
                
                mChaseCoroutine = StartCoroutine(ChaseCoroutine());
            }
            
            // A missing player still ends through EndChase, so the cooldown starts just as it does
            // after a timeout.
            if (Player.Instance == null)
            {
                EndChase(false);
                return BTStatus.Failure;
            }
            
            float chaseTimer = mBlackboard.GetValue<float>("ChaseTimer");
            // Adds one frame's delta per call, so the limit is measured in seconds only if DoChase
            // runs once per frame; for example, 5 s at 60 fps is about 300 ticks.
            chaseTimer += Time.deltaTime;
            mBlackboard.SetValue("ChaseTimer", chaseTimer);
            
            float distanceToTarget = Vector3.Distance(transform.position, Player.Instance.transform.position);
            // Success is checked before timeout, so reaching the player on the timeout tick counts
            // as a success.
            if (distanceToTarget <= mChaseSuccessDistance)
            {
                Debug.Log("追击成功！");
                EndChase(true);
                return BTStatus.Success;
            }
            
            if (chaseTimer >= mChaseTimeLimit)
            {
                Debug.Log("追击超时，放弃追击");
                EndChase(false);
                return BTStatus.Failure;
            }
            
            LogState("追击中");
            return BTStatus.Running;
        }

        private IEnumerator ChaseCoroutine()
        {
            // The wait ends once the agent is on the NavMesh. A missing or inactive agent also
            // ends it at once, so the coroutine does not hang.
            var navAgent = mNPC.SelfNavMeshAgent;
            
            // 等待 NavMesh 上下文准备好
            yield return new WaitUntil(() => {
                if (navAgent == null || !navAgent.isActiveAndEnabled) return true; // 退出等待
                if (!navAgent.isOnNavMesh) return false;
                return true;
            });

            if (navAgent != null)
            {
                if (!navAgent.enabled) navAgent.enabled = true;
                navAgent.isStopped = false;
                navAgent.speed = mChaseSpeed;
                // With the default speed of 2 this plays "Run"; a speed of exactly 1 or below
                // plays "Walk".
                mNPC.SetAnimation(mChaseSpeed > 1.0f ? "Run" : "Walk", true);
            }

            // Loops while the blackboard flag is set; EndChase clears the flag and also stops this
            // coroutine directly.
            while (mBlackboard.GetValue<bool>("IsChasing"))
            {
                // Ends steering without ending the chase; DoChase sees the missing player on its
                // next tick.
                if (Player.Instance == null) yield break;
                
                // 确保每次移动前都检查状态
                if (navAgent != null && navAgent.enabled && navAgent.isOnNavMesh)
                {
                    // The destination is refreshed only while the agent is enabled and on the
                    // NavMesh; otherwise the loop just waits for the next interval.
                    navAgent.SetDestination(Player.Instance.transform.position);
                }
                
                yield return new WaitForSeconds(mTargetUpdateInterval);
            }
        }
        
        private void EndChase(bool success)
        {
            // Cleared first so ChaseCoroutine's loop condition also fails if the coroutine is
            // still running.
            mBlackboard.SetValue("IsChasing", false);
            
            if (mChaseCoroutine != null)
            {
                StopCoroutine(mChaseCoroutine);
                mChaseCoroutine = null;
            }
            
            mNPC.StopAutoMove();
            // Every ending, success or not, starts the same cooldown of mWaitTimeAfterChase
            // seconds.
            mBlackboard.SetValue("IsWaitingAfterChase", true);
            mBlackboard.SetValue("WaitTimer", mWaitTimeAfterChase);
        }

        #endregion

        #region WaitAfterChase Action

        private BTStatus DoWaitAfterChase()
        {
            // Safe to call every tick because SwitchToNode ignores the active name.
            SwitchToNode("WaitAfterChase");
            LogState("追击后等待");
            float waitTimer = mBlackboard.GetValue<float>("WaitTimer");
            waitTimer -= Time.deltaTime;
            mBlackboard.SetValue("WaitTimer", waitTimer);
            
            // For example, a WaitTimer of 2 reaches zero after about 120 ticks at 60 fps. Clearing
            // the flag lets Chase or Patrol run on the next tick.
            if (waitTimer <= 0f)
            {
                mBlackboard.SetValue("IsWaitingAfterChase", false);
                return BTStatus.Success;
            }
            
            return BTStatus.Running;
        }

        #endregion

        #region Patrol Action

        private BTStatus DoPatrol()
        {
            // Leaving patrol stops movement and every plot sequence and returns Failure. Any
            // patrol wait is dropped rather than resumed.
            if (IsPlayerInDetectRange())
            {
                LogState("检测到玩家，中断巡逻");
                StopCurrentCoroutine();
                StopAllPlotSequences();
                mBlackboard.SetValue("IsWaitingAtPoint", false);
                return BTStatus.Failure;
            }
            
            // Returns Running so the tree stays in Patrol and idles instead of failing.
            if (mPatrolPoints.Count == 0)
            {
                LogState("无巡逻点");
                return BTStatus.Running;
            }
            
            SwitchToNode("Patrol");
            
            float waitTimer = mBlackboard.GetValue<float>("WaitTimer");
            
            // The wait is checked before distance, so the NPC waits the full time even if pushed
            // off the point.
            if (mBlackboard.GetValue<bool>("IsWaitingAtPoint"))
            {
                LogState($"巡逻点等待中 (剩余: {waitTimer:F1}s)");
                
                waitTimer -= Time.deltaTime;
                mBlackboard.SetValue("WaitTimer", waitTimer);
                
                if (waitTimer <= 0f)
                {
                    mBlackboard.SetValue("IsWaitingAtPoint", false);
                    // The index wraps: with 3 points, index 2 advances to 0.
                    mCurrentPatrolIndex = (mCurrentPatrolIndex + 1) % mPatrolPoints.Count;
                }
                
                return BTStatus.Running;
            }
            
            Transform targetPoint = mPatrolPoints[mCurrentPatrolIndex];
            
            // Arrival means within 0.5 units in 3D, so height difference counts toward the
            // distance.
            if (Vector3.Distance(transform.position, targetPoint.position) < 0.5f)
            {
                LogState($"到达巡逻点 {mCurrentPatrolIndex}");
                mBlackboard.SetValue("IsWaitingAtPoint", true);
                mBlackboard.SetValue("WaitTimer", mWaitTimeAtPoint);
                return BTStatus.Running;
            }
            
            LogState($"前往巡逻点 {mCurrentPatrolIndex}: {targetPoint.name}");
            
            // Only one movement coroutine runs at a time. If AutoMove ends short of the point, the
            // handle is cleared and the next tick starts a fresh leg.
            if (mCurrentCoroutine == null)
            {
                mCurrentCoroutine = StartCoroutine(MoveToTargetCoroutine(targetPoint.position, mPatrolSpeed));
            }
            
            return BTStatus.Running;
        }

        #endregion

        #region Movement

        private IEnumerator MoveToTargetCoroutine(Vector3 target, float speed)
        {
            // The handle is cleared here only when AutoMove completes; StopCurrentCoroutine clears
            // it when the move is cut short.
            yield return mNPC.AutoMove(target, speed);
            mCurrentCoroutine = null;
        }
        
        private void StopCurrentCoroutine()
        {
            if (mCurrentCoroutine != null)
            {
                StopCoroutine(mCurrentCoroutine);
                mCurrentCoroutine = null;
            }
            // Called even when no coroutine is held, so any NPC movement in progress is stopped
            // too.
            mNPC.StopAutoMove();
        }

        #endregion

        #endregion

        #region Debug

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            // Yellow shows the detect radius, green marks each non-null patrol point, and red
            // shows the chase success radius.
            Gizmos.DrawWireSphere(transform.position, mDetectRange);
            
            Gizmos.color = Color.green;
            foreach (var point in mPatrolPoints)
            {
                if (point != null)
                {
                    Gizmos.DrawWireSphere(point.position, 0.3f);
                }
            }
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, mChaseSuccessDistance);
        }

        #endregion

        #endregion
    }
}
