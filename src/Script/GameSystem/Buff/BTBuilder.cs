/*
 * Builds a behavior tree through chained calls, keeping one stack of open composites and one of
 * open decorators. Composite methods attach the new node and push it, so later nodes become its
 * children. Decorator methods attach and push, so the next node becomes the decorator's single
 * child. Leaf methods only attach. End pops the innermost open decorator, or the innermost
 * composite when no decorator is open, and Build returns the first node attached at top level. For
 * example, Selector().Inverter().Condition(...).End().End() gives a selector whose only child is
 * an inverter wrapping the condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 行为树构建器 - 链式调用API（使用栈管理复合节点层级）
    /// </summary>
    public class BTBuilder
    {
        /// <summary>
        /// Open composites. The top one receives each node that no decorator claims.
        /// </summary>
        private Stack<BTComposite> mCompositeStack;
        /// <summary>
        /// Open decorators. The top one claims the next node only while it has no child.
        /// </summary>
        private Stack<BTDecorator> mDecoratorStack;
        /// <summary>
        /// The first node attached while no composite is open.
        /// </summary>
        private BTNode mRoot;

        public BTBuilder()
        {
            mCompositeStack = new Stack<BTComposite>();
            mDecoratorStack = new Stack<BTDecorator>();
        }

        /// <summary>
        /// 创建新的行为树
        /// </summary>
        public static BTBuilder Create()
        {
            return new BTBuilder();
        }

        // ==================== 复合节点 ====================

        /// <summary>
        /// 添加顺序节点
        /// </summary>
        public BTBuilder Sequence(string name = "Sequence")
        {
            var node = new BTSequence(name);
            AddNode(node);
            // AddNode runs before the push, so the sequence is attached to the enclosing container
            // first. It then stays the target for following nodes until End pops it.
            mCompositeStack.Push(node);
            return this;
        }

        /// <summary>
        /// 添加选择节点
        /// </summary>
        public BTBuilder Selector(string name = "Selector")
        {
            var node = new BTSelector(name);
            AddNode(node);
            mCompositeStack.Push(node);
            return this;
        }

        /// <summary>
        /// 添加并行节点
        /// </summary>
        public BTBuilder Parallel(string name = "Parallel", 
            BTParallelPolicy successPolicy = BTParallelPolicy.RequireAll,
            BTParallelPolicy failurePolicy = BTParallelPolicy.RequireOne)
        {
            // Defaults: succeed only when every child succeeds, and fail as soon as one child
            // fails.
            var node = new BTParallel(name, successPolicy, failurePolicy);
            AddNode(node);
            mCompositeStack.Push(node);
            return this;
        }

        /// <summary>
        /// 添加随机选择节点
        /// </summary>
        public BTBuilder RandomSelector(string name = "RandomSelector")
        {
            var node = new BTRandomSelector(name);
            AddNode(node);
            mCompositeStack.Push(node);
            return this;
        }

        /// <summary>
        /// 添加随机顺序节点
        /// </summary>
        public BTBuilder RandomSequence(string name = "RandomSequence")
        {
            var node = new BTRandomSequence(name);
            AddNode(node);
            mCompositeStack.Push(node);
            return this;
        }

        // ==================== 装饰节点 ====================

        /// <summary>
        /// 添加反转节点
        /// </summary>
        public BTBuilder Inverter(string name = "Inverter")
        {
            var decorator = new BTInverter(name);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加重复节点
        /// </summary>
        public BTBuilder Repeater(string name = "Repeater", int repeatCount = -1)
        {
            // A repeatCount of -1, like any value of 0 or below, makes the repeater run without
            // limit.
            var decorator = new BTRepeater(name, repeatCount);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加直到失败节点
        /// </summary>
        public BTBuilder UntilFail(string name = "UntilFail")
        {
            var decorator = new BTUntilFail(name);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加直到成功节点
        /// </summary>
        public BTBuilder UntilSuccess(string name = "UntilSuccess")
        {
            var decorator = new BTUntilSuccess(name);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加时间限制节点
        /// </summary>
        public BTBuilder TimeLimit(string name, float timeLimit, bool useUnscaledTime = false)
        {
            var decorator = new BTTimeLimit(name, timeLimit, useUnscaledTime);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加始终成功节点
        /// </summary>
        public BTBuilder AlwaysSuccess(string name = "AlwaysSuccess")
        {
            var decorator = new BTAlwaysSuccess(name);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加始终失败节点
        /// </summary>
        public BTBuilder AlwaysFailure(string name = "AlwaysFailure")
        {
            var decorator = new BTAlwaysFailure(name);
            AddDecorator(decorator);
            return this;
        }

        /// <summary>
        /// 添加冷却节点
        /// </summary>
        public BTBuilder Cooldown(string name, float cooldownTime, bool useUnscaledTime = false)
        {
            var decorator = new BTCooldown(name, cooldownTime, useUnscaledTime);
            AddDecorator(decorator);
            return this;
        }

        // ==================== 条件节点 ====================

        /// <summary>
        /// 添加通用条件节点
        /// </summary>
        public BTBuilder Condition(string name, Func<bool> condition)
        {
            // Leaf nodes are attached but never pushed, so the next call still targets the same
            // container.
            var node = new BTGeneralCondition(name, condition);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加黑板条件节点（通过委托）
        /// </summary>
        public BTBuilder BlackboardCondition(string name, string key, Func<bool> condition)
        {
            var node = new BTBlackboardCondition(name, key, condition);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加黑板条件节点（检查值相等）
        /// </summary>
        public BTBuilder BlackboardCondition(string name, string key, object expectedValue)
        {
            var node = new BTBlackboardCondition(name, key, expectedValue);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加黑板条件节点（检查布尔值）
        /// </summary>
        public BTBuilder BlackboardCondition(string name, string key, bool expectedValue)
        {
            var node = new BTBlackboardCondition(name, key, expectedValue);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加黑板条件节点（检查数值）
        /// </summary>
        public BTBuilder BlackboardCondition(string name, string key, int expectedValue)
        {
            var node = new BTBlackboardCondition(name, key, expectedValue);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加黑板条件节点（检查浮点数值）
        /// </summary>
        public BTBuilder BlackboardCondition(string name, string key, float expectedValue)
        {
            var node = new BTBlackboardCondition(name, key, expectedValue);
            AddNode(node);
            return this;
        }

        // ==================== 动作节点 ====================

        /// <summary>
        /// 添加通用动作节点
        /// </summary>
        public BTBuilder Action(string name, Func<BTStatus> action)
        {
            var node = new BTGeneralAction(name, action);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加等待节点
        /// </summary>
        public BTBuilder Wait(string name, float waitTime, bool useUnscaledTime = false)
        {
            var node = new BTWait(name, waitTime, useUnscaledTime);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加日志节点
        /// </summary>
        public BTBuilder Log(string name, string message, LogType logType = LogType.Log)
        {
            var node = new BTLog(name, message, logType);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加设置黑板值节点
        /// </summary>
        public BTBuilder SetBlackboardValue(string name, string key, object value)
        {
            var node = new BTSetBlackboardValue(name, key, value);
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 添加设置黑板值节点（通过委托）
        /// </summary>
        public BTBuilder SetBlackboardValue(string name, Action<IBlackboard> setAction)
        {
            var node = new BTSetBlackboardValue(name, setAction);
            AddNode(node);
            return this;
        }

        // ==================== 构建方法 ====================

        /// <summary>
        /// 结束当前复合节点/装饰器的构建（关闭当前容器）
        /// </summary>
        public BTBuilder End()
        {
            // Decorators close before composites. While a decorator is on its stack, End pops it
            // and leaves the composite stack alone. So in Inverter().Sequence().Action(...).End(),
            // that End closes the inverter and the sequence stays open.
            if (mDecoratorStack.Count > 0)
            {
                // 移除最后的装饰器（表示装饰器已完成）
                mDecoratorStack.Pop();
            }
            else if (mCompositeStack.Count > 0)
            {
                // 结束当前复合节点
                mCompositeStack.Pop();
            }
            return this;
        }

        /// <summary>
        /// 将节点作为子节点添加到当前容器中
        /// </summary>
        public BTBuilder Spawn(BTNode node)
        {
            // Attaches a prebuilt node, such as a subtree from another builder, by the same rules
            // as a leaf. The node is not pushed.
            AddNode(node);
            return this;
        }

        /// <summary>
        /// 构建完成
        /// </summary>
        public BTNode Build()
        {
            // Throws only when nothing was attached. Otherwise it returns the root, even if
            // composites or decorators are still open.
            if (mRoot == null)
            {
                throw new InvalidOperationException("Cannot build behavior tree: no nodes added");
            }
            return mRoot;
        }

        // ==================== 私有方法 ====================

        private void AddNode(BTNode node)
        {
            // A decorator on top of the stack takes the node only while its slot is empty. Once it
            // is filled, further nodes fall through to the innermost open composite, although the
            // decorator stays on its stack until End.
            if (mDecoratorStack.Count > 0)
            {
                // 当前在装饰器中，将节点作为装饰器的子节点
                var decorator = mDecoratorStack.Peek();
                if (!decorator.HasChild)
                {
                    decorator.SetChild(node);
                }
                else
                {
                    // 装饰器已有子节点，将节点添加到装饰器的父组合节点
                    AddToParent(node);
                }
            }
            else
            {
                AddToParent(node);
            }
        }

        private void AddToParent(BTNode node)
        {
            // The node becomes the composite's next child in call order, which is the order
            // sequences and selectors tick their children.
            if (mCompositeStack.Count > 0)
            {
                // 将节点作为当前复合节点的子节点
                var composite = mCompositeStack.Peek();
                composite.AddChild(node);
            }
            else
            {
                // 如果没有复合节点，设置为根节点
                if (mRoot == null)
                {
                    // With nothing open, only the first node becomes the root. A later top-level
                    // node is not attached anywhere and raises no error.
                    mRoot = node;
                }
            }
        }

        private void AddDecorator(BTDecorator decorator)
        {
            // AddNode runs before the push so the decorator is attached to the outer container, or
            // becomes the root, instead of being offered to itself.
            AddNode(decorator);
            mDecoratorStack.Push(decorator);
        }
    }
}
