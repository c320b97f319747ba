/*
 * Writes to the blackboard and always succeeds. The delegate form takes priority and receives the
 * node's blackboard; otherwise the stored key and value are written with SetValue. Either way the
 * write repeats on every tick, and the blackboard is read at tick time rather than at
 * construction.
 */
using System;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 设置黑板值节点 - 用于在黑板上设置值
    /// </summary>
    public class BTSetBlackboardValue : BTNode
    {
        private string mKey;
        private object mValue;
        private Action<IBlackboard> mSetAction;

        /// <summary>
        /// 通过键值对设置
        /// </summary>
        public BTSetBlackboardValue(string name, string key, object value) : base(name)
        {
            mKey = key;
            mValue = value;
        }

        /// <summary>
        /// 通过委托设置
        /// </summary>
        public BTSetBlackboardValue(string name, Action<IBlackboard> setAction) : base(name)
        {
            mSetAction = setAction;
        }

        public override BTStatus Tick()
        {
            if (mSetAction != null)
            {
                mSetAction.Invoke(mBlackboard);
            }
            else
            {
                mBlackboard.SetValue(mKey, mValue);
            }
            return BTStatus.Success;
        }
    }
}
