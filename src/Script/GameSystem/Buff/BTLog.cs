/*
 * Writes its message to the Unity console once, then reports Success on every tick until Reset
 * clears mLogged. Inside a looping tree it therefore prints once per reset rather than once per
 * frame.
 */
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 日志输出节点 - 用于调试行为树
    /// 输出一次日志信息，重置后可再次输出
    /// </summary>
    public class BTLog : BTNode
    {
        private string mMessage;
        private LogType mLogType;
        private bool mLogged;

        public BTLog(string name, string message, LogType logType = LogType.Log) : base(name)
        {
            mMessage = message;
            mLogType = logType;
            mLogged = false;
        }

        public override BTStatus Tick()
        {
            // 重置前只输出一次日志
            if (!mLogged)
            {
                // Only Log, Warning and Error are printed. Any other LogType prints nothing but
                // still marks the node as logged and succeeds.
                switch (mLogType)
                {
                    case LogType.Log:
                        Debug.Log(mMessage);
                        break;
                    case LogType.Warning:
                        Debug.LogWarning(mMessage);
                        break;
                    case LogType.Error:
                        Debug.LogError(mMessage);
                        break;
                }
                mLogged = true;
            }
            return BTStatus.Success;
        }

        public override void Reset()
        {
            mLogged = false;
        }
    }
}
