/*
 * Reads a game-state flag from GameStateSystem generically, choosing GetBool, GetInt, GetFloat or
 * GetString according to T.
 */
using QFramework;
using System;
using UnityEngine;

namespace Torvibex
{
    public class Query_GetGameStateFlag<T> : AbstractQuery<T>
    {
        public string Key;
        public T DefaultValue;

        protected override T OnDo()
        {
            // A null or empty Key skips the system entirely and returns DefaultValue.
            if (string.IsNullOrEmpty(Key))
            {
                return DefaultValue;
            }

            GameStateSystem system = this.GetSystem<GameStateSystem>();
            try
            {
                // 根据泛型类型动态调用对应方法
                if (typeof(T) == typeof(bool))
                {
                    // Casting through object is needed because T is only known to be bool at run
                    // time.
                    return (T)(object)system.GetBool(Key);
                }
                if (typeof(T) == typeof(int))
                {
                    return (T)(object)system.GetInt(Key);
                }
                if (typeof(T) == typeof(float))
                {
                    return (T)(object)system.GetFloat(Key);
                }
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)system.GetString(Key);
                }
                // Any other T, such as long or double, throws here and is caught below. Callers
                // then get DefaultValue and a logged error rather than an exception.
                throw new NotSupportedException($"不支持的类型：{typeof(T).Name}");
            }
            catch (Exception ex)
            {
                Debug.LogError($" {Key}: {ex.Message}");
                return DefaultValue;
            }
        }
    }
}
