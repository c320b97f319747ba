using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 行为树使用示例
    /// 
    /// 行为树结构：
    /// Selector (Root)
    /// ├── Sequence (Patrol)
    /// │   ├── Condition (HasTarget) - 从黑板读取是否有目标
    /// │   └── Action (Chase) - 追击目标
    /// └── Sequence (Idle) - 待机行为
    ///     ├── Log (Idle) - 输出开始待机日志
    ///     ├── Wait (Wait) - 等待2秒
    ///     ├── Action (DoSomething) - 计数，达到3次后成功
    ///     └── Log (Idle) - 输出待机完成日志
    /// 
    /// 使用方式：
    /// 1. 将 BTExample 组件挂载到 GameObject
    /// 2. 若没有 BTRunner 组件，BTExample 会自动添加
    /// </summary>
    public class BTExample : MonoBehaviour
    {
        private BTRunner mRunner;
        private int mCounter;

        private void Start()
        {
            // 获取或创建 BTRunner
            mRunner = GetComponent<BTRunner>();
            if (mRunner == null)
            {
                mRunner = gameObject.AddComponent<BTRunner>();
            }

            BTNode rootNode = BTBuilder.Create()
                .Selector("Root")
                    .Sequence("Patrol")
                        .Condition("HasTarget", () => mRunner.Blackboard.GetValue<bool>("HasTarget"))
                        .Action("Chase", () =>
                        {
                            Debug.Log("Chasing target...");
                            return BTStatus.Success;
                        })
                    .End()
                    // 待机行为
                    .Sequence("Idle")
                        .Log("Idle", "Starting idle behavior...")
                        .Wait("Wait", 2f)
                        .Action("DoSomething", () =>
                        {
                            mCounter++;
                            Debug.Log($"Idle action executed. Counter: {mCounter}");
                            if (mCounter < 3)
                            {
                                return BTStatus.Running;
                            }
                            return BTStatus.Success;
                        })
                        .Log("Idle", "Idle completed!")
                    .End()
                .End()
                .Build();

            // 设置根节点并开始执行
            mRunner.SetRoot(rootNode);
            mRunner.StartBT();
        }
    }
}
