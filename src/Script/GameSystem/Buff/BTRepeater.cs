/*
 * Reruns its child. Each time the child finishes with Success or Failure the count goes up, and
 * while more runs are due the child is reset and the repeater reports Running. The child's own
 * result is not passed on.
 */
namespace Torvibex
{
    /// <summary>
    /// 重复节点（Repeater）- 重复执行子节点指定次数或无限次
    /// 
    /// 执行规则：
    /// - 如果 repeatCount 小于等于 0，则无限次执行
    /// - 如果 repeatCount 大于 0，则执行指定次数后返回 Success
    /// - 子节点返回 Success 或 Failure 都计为完成一次并继续重复
    /// - 子节点返回 Running 时返回 Running
    /// </summary>
    public class BTRepeater : BTDecorator
    {
        private int mRepeatCount;
        private int mCurrentCount;
        private bool mInfinite;

        public BTRepeater(string name, int repeatCount = -1, BTNode child = null) : base(name, child)
        {
            mRepeatCount = repeatCount;
            // Any repeatCount of 0 or below means no limit, so the node never returns Success by
            // itself.
            mInfinite = repeatCount <= 0;
            mCurrentCount = 0;
        }

        public override BTStatus Tick()
        {
            if (mChild == null)
            {
                return BTStatus.Failure;
            }

            var status = mChild.Tick();

            if (status == BTStatus.Running)
            {
                return BTStatus.Running;
            }

            mCurrentCount++;

            // Example with repeatCount 3: the first two completions bring mCurrentCount to 1 and 2
            // and return Running, and the third returns Success. The count goes back to zero only
            // through Reset.
            if (mInfinite || mCurrentCount < mRepeatCount)
            {
                mChild.Reset();
                return BTStatus.Running;
            }

            return BTStatus.Success;
        }

        public override void Reset()
        {
            base.Reset();
            mCurrentCount = 0;
        }
    }
}
