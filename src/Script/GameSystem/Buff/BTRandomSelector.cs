/*
 * Selector that tries children in a shuffled order. The order is drawn in Initialize and again on
 * each Reset, and stays fixed between them. Tick walks it from mCurrentChildIndex, returns on the
 * first Success or Running, and fails once every child has failed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 随机选择节点（RandomSelector）- 随机选择一个子节点执行
    /// 执行规则：
    /// - 每次执行时随机选择一个子节点
    /// - 如果选中的子节点成功返回 Success，则返回 Success
    /// - 如果选中的子节点失败，则尝试下一个随机子节点
    /// - 如果所有子节点都失败，则返回 Failure
    /// </summary>
    public class BTRandomSelector : BTComposite
    {
        /// <summary>
        /// Permutation of child indexes. mCurrentChildIndex points into this list, not into
        /// mChildren.
        /// </summary>
        private List<int> mShuffledIndices;

        public BTRandomSelector(string name) : base(name)
        {
            mShuffledIndices = new List<int>();
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            ShuffleChildren();
        }

        public override BTStatus Tick()
        {
            if (mChildren.Count == 0)
            {
                // An empty random selector fails.
                return BTStatus.Failure;
            }

            while (mCurrentChildIndex < mChildren.Count)
            {
                int childIndex = mShuffledIndices[mCurrentChildIndex];
                BTStatus status = mChildren[childIndex].Tick();

                if (status == BTStatus.Running)
                {
                    return BTStatus.Running;
                }
                else if (status == BTStatus.Success)
                {
                    // Finishing only rewinds the position. The order is redrawn only through
                    // Reset, so runs without a Reset reuse the same order.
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

        private void ShuffleChildren()
        {
            mShuffledIndices.Clear();
            for (int i = 0; i < mChildren.Count; i++)
            {
                mShuffledIndices.Add(i);
            }

            // Fisher-Yates 洗牌算法
            for (int i = mShuffledIndices.Count - 1; i > 0; i--)
            {
                // Fisher–Yates step. Random.Range with int arguments excludes the upper bound, so
                // j runs from 0 to i. For 3 children, i=2 picks j in 0..2 and i=1 picks j in 0..1,
                // giving each of the 6 orders an equal chance.
                int j = UnityEngine.Random.Range(0, i + 1);
                int temp = mShuffledIndices[i];
                mShuffledIndices[i] = mShuffledIndices[j];
                mShuffledIndices[j] = temp;
            }
        }

        public override void Reset()
        {
            base.Reset();
            ShuffleChildren();
        }
    }
}
