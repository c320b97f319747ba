/*
 * Returns Running until a fixed time has passed since its first tick, then Success. The start time
 * is taken on the first tick after construction, Initialize or Reset.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 等待节点 - 等待指定时间
    /// </summary>
    public class BTWait : BTNode
    {
        private float mWaitTime;
        private float mStartTime;
        private bool mUseUnscaledTime;
        private bool mIsStarted;

        public BTWait(string name, float waitTime, bool useUnscaledTime = false) : base(name)
        {
            mWaitTime = waitTime;
            mUseUnscaledTime = useUnscaledTime;
            mIsStarted = false;
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            mIsStarted = false;
        }

        public override BTStatus Tick()
        {
            if (!mIsStarted)
            {
                mStartTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
                mIsStarted = true;
            }

            float currentTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
            // Example with waitTime 2 and a first tick at t=10: a tick at 11.5 returns Running and
            // one at 12 returns Success. Success then repeats until Reset, because mIsStarted
            // stays true.
            if (currentTime - mStartTime >= mWaitTime)
            {
                return BTStatus.Success;
            }

            return BTStatus.Running;
        }

        public override void Reset()
        {
            mIsStarted = false;
        }
    }
}
