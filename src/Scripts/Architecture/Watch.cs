/*
 * Lets a class mark public instance fields with Watch(methodName) and call
 * FieldWatcher.HandleChanges on itself. A non-public instance method of that name then runs
 * whenever a marked field differs from the value seen on the previous call. Previous values are
 * kept in a static dictionary keyed by the target object.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Torvibex
{
    [Serializable, AttributeUsage(AttributeTargets.Field)]
    public class WatchAttribute : Attribute
    {
        public string MethodName { get; }
        public WatchAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    public static class FieldWatcher
    {
        // 存储每个实例的上一次值
        private static Dictionary<object, Dictionary<string, object>> _previousValues =
            new Dictionary<object, Dictionary<string, object>>();

        public static void HandleChanges(object target)
        {
            Type type = target.GetType();

            // 确保存储对象的状态
            if (!_previousValues.ContainsKey(target))
            {
                _previousValues[target] = new Dictionary<string, object>();
            }

            // 遍历所有字段
            foreach (var field in type.GetFields(
                BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetCustomAttribute<WatchAttribute>() is not { } attr)
                {
                    continue;
                }

                var currentValue = field.GetValue(target);
                var previousValues = _previousValues[target];

                // 检查值是否变化
                if (previousValues.TryGetValue(field.Name, out var oldValue) &&
                   !Equals(currentValue, oldValue))
                {
                    // 调用关联方法
                    type.GetMethod(attr.MethodName,
                        BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(target, null);
                }

                // 更新存储的值
                previousValues[field.Name] = currentValue;
            }
        }
    }
}
