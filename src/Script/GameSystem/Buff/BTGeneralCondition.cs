/*
 * Wraps a caller-supplied predicate as a leaf that returns Success when it yields true and Failure
 * otherwise. A null predicate counts as false, and the node never returns Running.
 */
using System;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 通用条件节点 - 执行自定义条件委托
    /// </summary>
    public class BTGeneralCondition : BTNode
    {
        private Func<bool> mCondition;

        public BTGeneralCondition(string name, Func<bool> condition) : base(name)
        {
            mCondition = condition;
        }

        public override BTStatus Tick()
        {
            bool result = mCondition?.Invoke() ?? false;
            return result ? BTStatus.Success : BTStatus.Failure;
        }
    }
}
