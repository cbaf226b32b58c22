// Stand-in for the engine's Debug and LogType (UnityEngine): log lines go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each line gets a type prefix, except plain logs, and the context's name in brackets; Unity's
    /// Debug adds neither to the message.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, Object context, string stackTrace = "")
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type + ": ";
            string where = Object.IsNull(context) ? "" : $" ({context.name})";
            Console.Out.WriteLine(prefix + text + where);
            if (type == LogType.Exception && stackTrace.Length > 0) Console.Out.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
