/*
 * Wraps a caller-supplied function as a leaf whose status is whatever the function returns. It may
 * therefore report Running across several ticks, and a null function yields Failure.
 */
using System;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 通用动作节点 - 执行委托方法
    /// 用于执行自定义的动作逻辑
    /// </summary>
    public class BTGeneralAction : BTNode
    {
        private Func<BTStatus> mAction;

        public BTGeneralAction(string name, Func<BTStatus> action) : base(name)
        {
            mAction = action;
        }

        public override BTStatus Tick()
        {
            return mAction?.Invoke() ?? BTStatus.Failure;
        }
    }
}
