/*
 * Base for nodes with an ordered child list that subclasses tick in list order. Initialize passes
 * the blackboard down the whole subtree. Reset rewinds mCurrentChildIndex and resets each child
 * recursively.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 复合节点（Composite）- 基类
    /// 复合节点管理多个子节点
    /// </summary>
    public abstract class BTComposite : BTNode
    {
        protected List<BTNode> mChildren = new List<BTNode>();
        /// <summary>
        /// Position of the child to tick next. Subclasses resume here after a Running result.
        /// </summary>
        protected int mCurrentChildIndex = 0;

        public BTComposite(string name) : base(name)
        {
        }

        /// <summary>
        /// 添加子节点
        /// </summary>
        public void AddChild(BTNode child)
        {
            mChildren.Add(child);
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            foreach (var child in mChildren)
            {
                child.Initialize(bb);
            }
        }

        public override void Reset()
        {
            mCurrentChildIndex = 0;
            foreach (var child in mChildren)
            {
                child.Reset();
            }
        }
    }
}
