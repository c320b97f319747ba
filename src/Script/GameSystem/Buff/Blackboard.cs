/*
 * Stores values by string key as object and reads them back typed through a pattern match. A read
 * of the wrong type counts as a miss. Observers are per-key delegate chains, fired only by
 * SetValue with the new value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 黑板 - 挂在行为树物体上的共享数据存储（BTRunner 自动添加）
    /// </summary>
    public class Blackboard : MonoBehaviour, IBlackboard
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        private readonly Dictionary<string, System.Action<object>> mObservers = new Dictionary<string, System.Action<object>>();

        public int Count => mValues.Count;

        public T GetValue<T>(string key)
        {
            // A missing key or a type mismatch both give default(T). For example, an int 5 read as
            // float returns 0f, because a boxed int is not a float.
            return GetValueOrDefault(key, default(T));
        }

        public void SetValue<T>(string key, T value)
        {
            mValues[key] = value;
            // Observers hear only SetValue, never RemoveValue or Clear. They get the value boxed
            // as object.
            if (mObservers.TryGetValue(key, out var callback))
            {
                callback?.Invoke(value);
            }
        }

        public bool HasValue(string key)
        {
            return mValues.ContainsKey(key);
        }

        public void RemoveValue(string key)
        {
            mValues.Remove(key);
        }

        public void Clear()
        {
            // Clears values only; observers stay registered.
            mValues.Clear();
        }

        public void AddObserver(string key, System.Action<object> callback)
        {
            mObservers.TryGetValue(key, out var callbacks);
            // Delegate combining treats a missing entry as null, so the first add stores the
            // callback alone. Adding the same callback twice makes it run twice.
            mObservers[key] = callbacks + callback;
        }

        public void RemoveObserver(string key, System.Action<object> callback)
        {
            if (mObservers.TryGetValue(key, out var callbacks))
            {
                // Removing the last callback leaves a null entry, which SetValue's ?.Invoke
                // tolerates.
                mObservers[key] = callbacks - callback;
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            // The is T test also rejects a stored null, so a null value reads as a miss.
            if (mValues.TryGetValue(key, out var obj) && obj is T t)
            {
                value = t;
                return true;
            }
            value = default(T);
            return false;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            return TryGetValue(key, out T value) ? value : defaultValue;
        }

        public IEnumerable<string> GetAllKeys()
        {
            return mValues.Keys;
        }
    }
}
