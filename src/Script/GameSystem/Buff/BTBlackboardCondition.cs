/*
 * Turns a boolean test into a behavior-tree result. Each constructor builds one Func<bool>, and
 * Tick maps true to Success and false to Failure. The typed constructors read the node's
 * blackboard inside the delegate, so the value is looked up when the node ticks, not when it is
 * built. In those typed forms a missing key always gives Failure.
 */
using System;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 黑板条件节点 - 用于从黑板读取值并判断条件
    /// </summary>
    public class BTBlackboardCondition : BTNode
    {
        private string mKey;
        private Func<bool> mCondition;

        /// <summary>
        /// 通过委托指定条件
        /// </summary>
        public BTBlackboardCondition(string name, string key, Func<bool> condition) : base(name)
        {
            mKey = key;
            mCondition = condition;
        }

        /// <summary>
        /// 通过键值对指定相等性条件
        /// </summary>
        public BTBlackboardCondition(string name, string key, object expectedValue) : base(name)
        {
            mKey = key;
            mCondition = () =>
            {
                if (!mBlackboard.HasValue(mKey))
                {
                    return false;
                }
                object actualValue = mBlackboard.GetValue<object>(mKey);
                // Stored null matches only an expected null. For example, stored null against
                // expected 5 gives false, while stored 5 against expected 5 goes through Equals
                // and gives true.
                return actualValue?.Equals(expectedValue) ?? expectedValue == null;
            };
        }

        /// <summary>
        /// 布尔值条件
        /// </summary>
        public BTBlackboardCondition(string name, string key, bool expectedValue) : base(name)
        {
            mKey = key;
            mCondition = () =>
            {
                return mBlackboard.HasValue(mKey) && mBlackboard.GetValue<bool>(mKey) == expectedValue;
            };
        }

        /// <summary>
        /// 数值条件
        /// </summary>
        public BTBlackboardCondition(string name, string key, int expectedValue) : base(name)
        {
            mKey = key;
            mCondition = () =>
            {
                return mBlackboard.HasValue(mKey) && mBlackboard.GetValue<int>(mKey) == expectedValue;
            };
        }

        /// <summary>
        /// 浮点数条件
        /// </summary>
        public BTBlackboardCondition(string name, string key, float expectedValue) : base(name)
        {
            mKey = key;
            mCondition = () =>
            {
                // Floats count as equal within 0.0001. A stored 1.00005 matches an expected 1.0
                // (difference 0.00005), but 1.0002 does not.
                return mBlackboard.HasValue(mKey) && Mathf.Abs(mBlackboard.GetValue<float>(mKey) - expectedValue) < 0.0001f;
            };
        }

        public override BTStatus Tick()
        {
            // A null delegate yields Failure instead of throwing.
            bool result = mCondition?.Invoke() ?? false;
            return result ? BTStatus.Success : BTStatus.Failure;
        }
    }
}
