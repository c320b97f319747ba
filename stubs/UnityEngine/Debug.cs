// Stand-in for UnityEngine (Debug, LogType): log lines go to Console.Out, written from the game's calls.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.Out.WriteLine("[Exception] " + exception);
    }
}
