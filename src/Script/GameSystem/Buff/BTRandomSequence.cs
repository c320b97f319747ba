/*
 * Sequence over a shuffled child order that is drawn in Initialize and on each Reset and stays
 * fixed in between. Tick walks the order from mCurrentChildIndex and resumes at the same child
 * after Running. It fails on the first Failure and succeeds once every child has succeeded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 随机顺序节点（RandomSequence）- 以随机顺序执行所有子节点
    /// 执行规则：
    /// - 每次执行时随机打乱子节点顺序
    /// - 按打乱后的顺序执行每个子节点
    /// - 如果所有子节点都成功，则返回 Success
    /// - 如果任何一个子节点失败，则返回 Failure
    /// </summary>
    public class BTRandomSequence : BTComposite
    {
        private List<int> mShuffledIndices;

        public BTRandomSequence(string name) : base(name)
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
                // With no children the node succeeds, like an ordinary sequence.
                return BTStatus.Success;
            }

            while (mCurrentChildIndex < mChildren.Count)
            {
                int childIndex = mShuffledIndices[mCurrentChildIndex];
                BTStatus status = mChildren[childIndex].Tick();

                if (status == BTStatus.Running)
                {
                    return BTStatus.Running;
                }
                else if (status == BTStatus.Failure)
                {
                    // After rewinding, the next tick starts again at the first shuffled child, in
                    // the same order until Reset reshuffles.
                    mCurrentChildIndex = 0;
                    return BTStatus.Failure;
                }
                else // Success
                {
                    mCurrentChildIndex++;
                }
            }

            mCurrentChildIndex = 0;
            return BTStatus.Success;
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
                // Same Fisher–Yates pass as the random selector: j is drawn from 0..i inclusive.
                // The order covers only the children present when it was drawn.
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
