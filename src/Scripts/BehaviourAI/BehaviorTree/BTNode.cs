namespace Torvibex
{
    /// <summary>
    /// 行为树节点 - 基类
    /// </summary>
    public abstract class BTNode
    {
        protected string mName;
        protected IBlackboard mBlackboard;

        protected BTNode(string name)
        {
            mName = name;
        }

        /// <summary>
        /// 绑定黑板
        /// </summary>
        public virtual void Initialize(IBlackboard bb)
        {
            mBlackboard = bb;
        }

        /// <summary>
        /// 执行一次，返回 Running/Success/Failure
        /// </summary>
        public abstract BTStatus Tick();

        /// <summary>
        /// 重置节点的运行状态
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
