/*
 * Decorators that wrap the single mChild from BTDecorator and remap its status on each Tick. A
 * child that returns Running keeps every decorator Running. With no child, Inverter, UntilFail and
 * UntilSuccess return Failure, while AlwaysSuccess and AlwaysFailure return their fixed result.
 * Reset only forwards to the child.
 */
namespace Torvibex
{
    /// <summary>
    /// 取反节点 - Success 与 Failure 互换
    /// </summary>
    public class BTInverter : BTDecorator
    {
        public BTInverter(string name, BTNode child = null) : base(name, child)
        {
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
            // Only finished results are swapped. For example, a child's Success becomes Failure
            // here.
            return status == BTStatus.Success ? BTStatus.Failure : BTStatus.Success;
        }

        public override void Reset()
        {
            mChild?.Reset();
        }
    }

    /// <summary>
    /// 直到失败节点 - 重复执行子节点，子节点失败时返回 Success
    /// </summary>
    public class BTUntilFail : BTDecorator
    {
        public BTUntilFail(string name, BTNode child = null) : base(name, child)
        {
        }

        public override BTStatus Tick()
        {
            if (mChild == null)
            {
                return BTStatus.Failure;
            }

            var status = mChild.Tick();
            if (status == BTStatus.Failure)
            {
                return BTStatus.Success;
            }
            if (status == BTStatus.Success)
            {
                // The child is reset so the next Tick starts it fresh. It runs at most once per
                // Tick, so a child that always succeeds keeps this node Running for good.
                mChild.Reset();
            }
            return BTStatus.Running;
        }

        public override void Reset()
        {
            mChild?.Reset();
        }
    }

    /// <summary>
    /// 直到成功节点 - 重复执行子节点，子节点成功时返回 Success
    /// </summary>
    public class BTUntilSuccess : BTDecorator
    {
        public BTUntilSuccess(string name, BTNode child = null) : base(name, child)
        {
        }

        public override BTStatus Tick()
        {
            if (mChild == null)
            {
                return BTStatus.Failure;
            }

            var status = mChild.Tick();
            if (status == BTStatus.Success)
            {
                return BTStatus.Success;
            }
            if (status == BTStatus.Failure)
            {
                // The same loop as BTUntilFail with the roles swapped. A failed child is reset and
                // retried on the next Tick.
                mChild.Reset();
            }
            return BTStatus.Running;
        }

        public override void Reset()
        {
            mChild?.Reset();
        }
    }

    /// <summary>
    /// 始终成功节点 - 子节点结束后总是返回 Success
    /// </summary>
    public class BTAlwaysSuccess : BTDecorator
    {
        public BTAlwaysSuccess(string name, BTNode child = null) : base(name, child)
        {
        }

        public override BTStatus Tick()
        {
            // The && skips Tick when there is no child, which then yields Success directly.
            return mChild != null && mChild.Tick() == BTStatus.Running ? BTStatus.Running : BTStatus.Success;
        }

        public override void Reset()
        {
            mChild?.Reset();
        }
    }

    /// <summary>
    /// 始终失败节点 - 子节点结束后总是返回 Failure
    /// </summary>
    public class BTAlwaysFailure : BTDecorator
    {
        public BTAlwaysFailure(string name, BTNode child = null) : base(name, child)
        {
        }

        public override BTStatus Tick()
        {
            // Mirrors BTAlwaysSuccess: any finished result, or a missing child, becomes Failure.
            return mChild != null && mChild.Tick() == BTStatus.Running ? BTStatus.Running : BTStatus.Failure;
        }

        public override void Reset()
        {
            mChild?.Reset();
        }
    }
}
