/*
 * Interface for a key-value store shared between behavior tree nodes. It offers typed get and set,
 * key checks, key enumeration, and per-key observer callbacks that receive the value as object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 黑板接口 - 用于行为树共享数据存储
    /// </summary>
    public interface IBlackboard
    {
        // 数据操作
        T GetValue<T>(string key);
        void SetValue<T>(string key, T value);
        bool HasValue(string key);
        void RemoveValue(string key);
        void Clear();

        // 事件观察者模式
        void AddObserver(string key, System.Action<object> callback);
        void RemoveObserver(string key, System.Action<object> callback);

        // 辅助方法
        bool TryGetValue<T>(string key, out T value);
        T GetValueOrDefault<T>(string key, T defaultValue);
        IEnumerable<string> GetAllKeys();
        int Count { get; }
    }
}
