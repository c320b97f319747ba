/*
 * Ticks every unfinished child on each tick and keeps each child's last result in mChildrenStatus.
 * A child that has already succeeded or failed is not ticked again until the parallel node decides
 * or is reset. The success policy is checked before the failure policy. Any decision clears the
 * stored results so the next run starts every child fresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 并行节点（Parallel）- 同时执行所有子节点
    /// 
    /// 执行规则：
    /// - 所有子节点同时执行
    /// - 当所有子节点都返回 Success 时，返回 Success
    /// - 当任意子节点返回 Failure 时，返回 Failure
    /// - 如果都达到需要的成功数/失败数之前没有子节点完成，则返回 Running
    /// </summary>
    public class BTParallel : BTComposite
    {
        private BTParallelPolicy mSuccessPolicy;
        private BTParallelPolicy mFailurePolicy;
        /// <summary>
        /// Holds one entry per child, filled in Initialize from the current child count, so
        /// children added after Initialize have no entry.
        /// </summary>
        private List<BTStatus> mChildrenStatus;

        public BTParallel(string name, 
            BTParallelPolicy successPolicy = BTParallelPolicy.RequireAll,
            BTParallelPolicy failurePolicy = BTParallelPolicy.RequireOne) : base(name)
        {
            mSuccessPolicy = successPolicy;
            mFailurePolicy = failurePolicy;
            mChildrenStatus = new List<BTStatus>();
        }

        public override void Initialize(IBlackboard bb)
        {
            base.Initialize(bb);
            mChildrenStatus.Clear();
            for (int i = 0; i < mChildren.Count; i++)
            {
                mChildrenStatus.Add(BTStatus.Running);
            }
        }

        public override BTStatus Tick()
        {
            // An empty parallel node succeeds at once.
            if (mChildren.Count == 0)
            {
                return BTStatus.Success;
            }

            // Example with three children, RequireAll success and RequireOne failure: results
            // Success, Running, Failure give successCount 1 and failureCount 1. Success would need
            // 3, so the failure rule returns Failure. Under a RequireOne success policy, the same
            // results would return Success, because success is checked first.
            int successCount = 0;
            int failureCount = 0;

            // 执行所有未完成的子节点
            for (int i = 0; i < mChildren.Count; i++)
            {
                // Only children still marked Running are ticked. Finished ones keep their stored
                // result.
                if (mChildrenStatus[i] == BTStatus.Running)
                {
                    mChildrenStatus[i] = mChildren[i].Tick();
                }

                // 统计当前状态
                if (mChildrenStatus[i] == BTStatus.Success)
                {
                    successCount++;
                }
                else if (mChildrenStatus[i] == BTStatus.Failure)
                {
                    failureCount++;
                }
            }

            // 检查是否满足成功条件
            if (mSuccessPolicy == BTParallelPolicy.RequireAll && successCount == mChildren.Count)
            {
                ResetChildrenStatus();
                return BTStatus.Success;
            }
            else if (mSuccessPolicy == BTParallelPolicy.RequireOne && successCount > 0)
            {
                ResetChildrenStatus();
                return BTStatus.Success;
            }

            // 检查是否满足失败条件
            if (mFailurePolicy == BTParallelPolicy.RequireAll && failureCount == mChildren.Count)
            {
                ResetChildrenStatus();
                return BTStatus.Failure;
            }
            else if (mFailurePolicy == BTParallelPolicy.RequireOne && failureCount > 0)
            {
                ResetChildrenStatus();
                return BTStatus.Failure;
            }

            // Neither rule is met, for example Success plus Running under the default policies, so
            // the node stays Running with results kept.
            return BTStatus.Running;
        }

        private void ResetChildrenStatus()
        {
            for (int i = 0; i < mChildrenStatus.Count; i++)
            {
                mChildrenStatus[i] = BTStatus.Running;
            }
        }

        public override void Reset()
        {
            base.Reset();
            ResetChildrenStatus();
        }
    }
}
