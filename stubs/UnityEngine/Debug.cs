// Stand-in for UnityEngine (Debug, LogType): log lines go to Console.Out, written from the game's calls.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.Out.WriteLine("[Exception] " + exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }
}
