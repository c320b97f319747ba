/*
 * Base for nodes wrapping one child, which comes from the constructor or from SetChild; SetChild
 * replaces any previous child. HasChild tells the builder whether the slot is still free.
 * Initialize passes the blackboard on to the child when one is set.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 装饰节点（Decorator）- 基类
    /// 装饰节点用于修改或控制单个子节点的执行
    /// </summary>
    public abstract class BTDecorator : BTNode
    {
        protected BTNode mChild;

        public BTDecorator(string name, BTNode child = null) : base(name)
        {
            mChild = child;
        }

        /// <summary>
        /// 设置子节点
        /// </summary>
        public void SetChild(BTNode child)
        {
            mChild = child;
        }

        /// <summary>
        /// 获取子节点
        /// </summary>
        public BTNode Child => mChild;

        /// <summary>
        /// 是否已有子节点
        /// </summary>
        public bool HasChild => mChild != null;

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            mChild?.Initialize(bb);
        }
    }
}
