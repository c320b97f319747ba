/*
 * Fails its child once too much time has passed; until then, the child's own result is passed
 * through. The clock starts at Initialize and at each Reset, not at the first tick, so time spent
 * before the node is reached counts toward the limit.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 时间限制节点（TimeLimit）- 在指定时间内执行，超时返回 Failure
    /// 
    /// 执行规则：
    /// - 在指定时间限制内执行子节点
    /// - 如果子节点在时间限制内返回 Success/Failure，则返回相应结果
    /// - 如果超过时间限制，则返回 Failure
    /// </summary>
    public class BTTimeLimit : BTDecorator
    {
        private float mTimeLimit;
        private float mStartTime;
        private bool mUseUnscaledTime;

        public BTTimeLimit(string name, float timeLimit, bool useUnscaledTime = false, BTNode child = null) 
            : base(name, child)
        {
            mTimeLimit = timeLimit;
            mUseUnscaledTime = useUnscaledTime;
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            mStartTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
        }

        public override BTStatus Tick()
        {
            if (mChild == null)
            {
                return BTStatus.Failure;
            }

            float currentTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
            float elapsed = currentTime - mStartTime;

            // Example with a 3 second limit reset at t=10: a tick at 12.5 returns the child's
            // result, and a tick at 13 resets the child and returns Failure. The start time is not
            // renewed on that Failure, so later ticks keep failing until Reset.
            if (elapsed >= mTimeLimit)
            {
                mChild.Reset();
                return BTStatus.Failure;
            }

            return mChild.Tick();
        }

        public override void Reset()
        {
            base.Reset();
            mStartTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
        }
    }
}
