/*
 * Tries children in order until one succeeds. On Running it returns, and the next tick resumes at
 * the same child without re-ticking earlier ones. On Success, or when all children fail, it
 * rewinds to the first child. An empty selector fails.
 */
namespace Torvibex
{
    /// <summary>
    /// 选择节点（Selector）- 按顺序执行子节点直到第一个成功
    /// 执行规则：
    /// - 按顺序执行每个子节点
    /// - 如果子节点返回 Success，则返回 Success
    /// - 如果子节点返回 Failure，则继续执行下一个子节点
    /// - 如果所有子节点都返回 Failure，则返回 Failure
    /// </summary>
    public class BTSelector : BTComposite
    {
        public BTSelector(string name) : base(name)
        {
        }

        public override BTStatus Tick()
        {
            if (mChildren.Count == 0)
            {
                return BTStatus.Failure;
            }

            while (mCurrentChildIndex < mChildren.Count)
            {
                var child = mChildren[mCurrentChildIndex];
                var status = child.Tick();

                if (status == BTStatus.Running)
                {
                    return BTStatus.Running;
                }
                else if (status == BTStatus.Success)
                {
                    // Example with children A, B, C: A fails and B returns Running, so the tick
                    // returns Running. The next tick starts at B, and if B succeeds the index goes
                    // back to 0.
                    mCurrentChildIndex = 0;
                    return BTStatus.Success;
                }
                else // Failure
                {
                    mCurrentChildIndex++;
                }
            }

            mCurrentChildIndex = 0;
            return BTStatus.Failure;
        }
    }
}
