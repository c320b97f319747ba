/*
 * Runs children in order until one fails. Success moves on to the next child within the same tick.
 * Running returns and resumes at that child on the next tick. Failure, or finishing every child,
 * rewinds to the first child. An empty sequence succeeds.
 */
namespace Torvibex
{
    /// <summary>
    /// 顺序节点（Sequence）- 按顺序执行所有子节点直到失败
    /// 执行规则：
    /// - 按顺序执行每个子节点
    /// - 如果子节点返回 Success，则继续执行下一个子节点
    /// - 如果子节点返回 Failure，则停止执行并返回 Failure
    /// - 如果所有子节点都返回 Success，则返回 Success
    /// </summary>
    public class BTSequence : BTComposite
    {
        public BTSequence(string name) : base(name)
        {
        }

        public override BTStatus Tick()
        {
            if (mChildren.Count == 0)
            {
                return BTStatus.Success;
            }

            while (mCurrentChildIndex < mChildren.Count)
            {
                var child = mChildren[mCurrentChildIndex];
                var status = child.Tick();

                if (status == BTStatus.Running)
                {
                    return BTStatus.Running;
                }
                else if (status == BTStatus.Failure)
                {
                    mCurrentChildIndex = 0;
                    return BTStatus.Failure;
                }
                else // Success
                {
                    // Example with A, B, C: A succeeds and B is ticked in the same tick. If B
                    // returns Running, the sequence returns Running, and on the next tick A is
                    // skipped and B is ticked again.
                    mCurrentChildIndex++;
                }
            }

            mCurrentChildIndex = 0;
            return BTStatus.Success;
        }
    }
}
