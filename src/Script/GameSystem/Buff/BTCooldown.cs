/*
 * Gates a child by time. The child is ticked on the first run after construction, Initialize or
 * Reset. After that it is ticked only when at least mCooldownTime seconds have passed since the
 * last tick that got through, and the node returns Failure in between.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 冷却节点（Cooldown）- 子节点执行后有冷却时间
    /// 
    /// 执行规则：
    /// - 执行子节点
    /// - 如果子节点还在冷却中，则直接返回 Failure
    /// - 如果子节点执行成功/失败，则开始冷却
    /// </summary>
    public class BTCooldown : BTDecorator
    {
        private float mCooldownTime;
        private float mLastExecuteTime;
        private bool mUseUnscaledTime;
        private bool mIsFirstRun;

        public BTCooldown(string name, float cooldownTime, bool useUnscaledTime = false, BTNode child = null) 
            : base(name, child)
        {
            mCooldownTime = cooldownTime;
            mUseUnscaledTime = useUnscaledTime;
            mIsFirstRun = true;
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            mIsFirstRun = true;
        }

        public override BTStatus Tick()
        {
            // Without a child the node always fails.
            if (mChild == null)
            {
                return BTStatus.Failure;
            }

            float currentTime = mUseUnscaledTime ? Time.unscaledTime : Time.time;
            float elapsed = currentTime - mLastExecuteTime;
            
            // Example with a 5 second cooldown: a tick at t=1 runs the child, t=3 gives Failure
            // (elapsed 2), and t=6 runs it again (elapsed 5). The time is recorded on every pass,
            // so a child returning Running is ticked again only after another full cooldown.
            if (mIsFirstRun || elapsed >= mCooldownTime)
            {
                mIsFirstRun = false;
                mLastExecuteTime = currentTime;
                return mChild.Tick();
            }

            return BTStatus.Failure;
        }

        public override void Reset()
        {
            base.Reset();
            mIsFirstRun = true;
        }
    }
}
