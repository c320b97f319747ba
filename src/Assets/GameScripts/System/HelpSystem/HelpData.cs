/*
 * Pairs a command's help text with the delegate that runs it.
 */
using System;
using UnityEngine;


namespace Torvibex
{
    [Serializable]
    public class CommandHandler
    {
        public string description;           // 指令描述
        public Action<string[]> handler;     // 指令处理逻辑
    }
}
