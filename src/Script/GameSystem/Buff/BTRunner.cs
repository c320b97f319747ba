/*
 * Drives a behavior tree from a Unity component. Awake finds or adds the Blackboard, and SetRoot
 * hands it to the tree through Initialize. StartBT resets the tree and sets mIsRunning, so the
 * update callback chosen by mUpdateType ticks the root once per call. When the root finishes, the
 * tree is reset and run again if mLoop is set; otherwise the runner stops. PauseBT and ResumeBT
 * toggle ticking without touching tree state, while StopBT also resets it.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 行为树执行器 - 负责驱动行为树执行
    /// </summary>
    public class BTRunner : MonoBehaviour
    {
        public enum UpdateType
        {
            Update,
            FixedUpdate,
            LateUpdate
        }

        /// <summary>
        /// Start auto-starts only when a root was set before Start runs. A root set later needs an
        /// explicit StartBT.
        /// </summary>
        [SerializeField] private bool mAutoStart = true;
        [SerializeField] private UpdateType mUpdateType = UpdateType.Update;
        [SerializeField] private bool mPauseWhenGamePaused = true;
        [SerializeField] private bool mLoop = true;

        private BTNode mRoot;
        private BTStatus mCurrentStatus = BTStatus.Success;
        private Blackboard mBlackboard;
        private bool mIsRunning = false;

        /// <summary>
        /// 获取行为树根节点
        /// </summary>
        public BTNode Root => mRoot;

        /// <summary>
        /// 获取黑板数据
        /// </summary>
        public Blackboard Blackboard => mBlackboard;

        /// <summary>
        /// 获取当前执行状态
        /// </summary>
        public BTStatus CurrentStatus => mCurrentStatus;

        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool IsRunning => mIsRunning;

        private void Awake()
        {
            // 尝试从 GameObject 获取或创建 Blackboard
            mBlackboard = GetComponent<Blackboard>();
            if (mBlackboard == null)
            {
                mBlackboard = gameObject.AddComponent<Blackboard>();
            }
        }

        private void Start()
        {
            if (mAutoStart && mRoot != null)
            {
                StartBT();
            }
        }

        private void Update()
        {
            // Only the callback that matches mUpdateType ticks. The tree therefore advances once
            // per frame, once per physics step, or once per late frame.
            if (mUpdateType == UpdateType.Update && mIsRunning)
            {
                Tick();
            }
        }

        private void FixedUpdate()
        {
            if (mUpdateType == UpdateType.FixedUpdate && mIsRunning)
            {
                Tick();
            }
        }

        private void LateUpdate()
        {
            if (mUpdateType == UpdateType.LateUpdate && mIsRunning)
            {
                Tick();
            }
        }

        /// <summary>
        /// 设置行为树根节点
        /// </summary>
        public void SetRoot(BTNode root)
        {
            mRoot = root;
            // Initialize receives whatever mBlackboard holds, which Awake fills. Called before
            // Awake, SetRoot would pass null.
            mRoot.Initialize(mBlackboard);
        }

        /// <summary>
        /// 开始执行行为树
        /// </summary>
        public void StartBT()
        {
            if (mRoot == null)
            {
                Debug.LogWarning("[BTRunner] Cannot start: root node is null");
                return;
            }

            mIsRunning = true;
            mCurrentStatus = BTStatus.Running;
            // Reset clears any progress left from an earlier run before the first tick.
            mRoot.Reset();
        }

        /// <summary>
        /// 停止执行行为树
        /// </summary>
        public void StopBT()
        {
            mIsRunning = false;
            mCurrentStatus = BTStatus.Success;
            if (mRoot != null)
            {
                mRoot.Reset();
            }
        }

        /// <summary>
        /// 暂停执行行为树
        /// </summary>
        public void PauseBT()
        {
            // Ticking stops, but child indexes, counters and start times are kept. Time-based
            // nodes read the game clock, so time they measure keeps passing while paused.
            mIsRunning = false;
        }

        /// <summary>
        /// 恢复执行行为树
        /// </summary>
        public void ResumeBT()
        {
            if (mRoot != null)
            {
                // Resuming does nothing when no root is set.
                mIsRunning = true;
            }
        }

        /// <summary>
        /// 执行一次行为树逻辑
        /// </summary>
        private void Tick()
        {
            // With mPauseWhenGamePaused set, a timeScale of 0 skips the tick entirely and leaves
            // CurrentStatus unchanged.
            if (mPauseWhenGamePaused && Time.timeScale == 0f)
            {
                return;
            }

            if (mRoot == null)
            {
                return;
            }

            mCurrentStatus = mRoot.Tick();

            if (mCurrentStatus != BTStatus.Running)
            {
                // Looping resets the whole tree in the same tick it finished. CurrentStatus then
                // reads Running, and the final Success or Failure is not kept.
                if (mLoop)
                {
                    mRoot.Reset();
                    mCurrentStatus = BTStatus.Running;
                }
                else
                {
                    // Without looping, the final status stays in CurrentStatus and ticking stops
                    // until StartBT is called again.
                    mIsRunning = false;
                }
            }
        }

        /// <summary>
        /// 重新启动行为树
        /// </summary>
        public void RestartBT()
        {
            // StopBT resets the tree and sets the status to Success, then StartBT resets it again
            // and marks it Running.
            StopBT();
            StartBT();
        }
    }
}
