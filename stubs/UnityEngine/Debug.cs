// Stand-in for the Unity engine's Debug, LogType and StackTraceUtility: logs written to the console.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Debug
    {
        static void Write(LogType type, string text)
        {
            string prefix = type switch { LogType.Log => "[Log] ", LogType.Warning => "[Warning] ", LogType.Exception => "[Exception] ", _ => "[Error] " };
            Console.Out.WriteLine(prefix + text);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which ties the log entry to
        /// that object so the editor can highlight it.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            var stack = string.Join("\n", (exception.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.Coroutines.")));
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (stack.Length > 0 ? "\n" + stack : ""));
        }
    }

    public class StackTraceUtility
    {
        public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, true).ToString();
    }
}
