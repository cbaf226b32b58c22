// Stand-in for the studio framework's logger (Scaffold.Log), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Scaffold
{
    /// <summary>
    /// Static logger. Each message goes, as switched on, to the engine console (UnityEngine.Debug), to an in-memory
    /// list of entries, and to a log file under the persistent data folder.
    /// </summary>
    public static class Log
    {
        /// <summary>Where a message is routed besides the usual outputs; the default keeps the usual routing.</summary>
        public enum Redirect
        {
            None,
        }

        public enum StackTraceLevels
        {
            None,
            All,
        }

        /// <summary>A set of output switches applied together with <see cref="SetConfig"/>.</summary>
        public class Config
        {
            public bool IsEnabled = true;
            public bool IsToUnityConsoleEnabled = true;
            public bool IsToLogEntriesEnabled;
            public bool IsToFileEnabled;
            public StackTraceLevels StackTraceLevel = StackTraceLevels.None;

            public static Config Default => new Config();
        }

        enum Level
        {
            Important,
            Warning,
            Error,
        }

        const int k_MaxEntries = 1000;
        const string k_FileName = "log.txt";

        static readonly List<string> s_Entries = new List<string>();
        static readonly HashSet<string> s_WarnedOnce = new HashSet<string>();

        public static bool IsEnabled { get; set; } = true;
        public static bool IsToUnityConsoleEnabled { get; set; } = true;
        public static bool IsToLogEntriesEnabled { get; set; }
        public static bool IsToFileEnabled { get; set; }
        public static StackTraceLevels StackTraceLevel { get; set; } = StackTraceLevels.None;

        /// <summary>The latest entries kept while <see cref="IsToLogEntriesEnabled"/> is on (console: <c>log</c>).</summary>
        internal static IReadOnlyList<string> Entries => s_Entries;

        public static void SetConfig(Config config)
        {
            IsEnabled = config.IsEnabled;
            IsToUnityConsoleEnabled = config.IsToUnityConsoleEnabled;
            IsToLogEntriesEnabled = config.IsToLogEntriesEnabled;
            IsToFileEnabled = config.IsToFileEnabled;
            StackTraceLevel = config.StackTraceLevel;
        }

        public static void Important(string message) => Write(Level.Important, message, null);

        public static void Warning(string message) => Write(Level.Warning, message, null);

        public static void Warning(string message, UnityEngine.Object context) => Write(Level.Warning, message, context);

        public static void Warning(string message, object context, object tag, Redirect redirect) => Write(Level.Warning, message, context);

        /// <summary>Logs a warning the first time this exact message is seen, and never again.</summary>
        public static void WarningOnce(string message)
        {
            if (s_WarnedOnce.Add(message ?? ""))
            {
                Write(Level.Warning, message, null);
            }
        }

        public static void Error(string message) => Write(Level.Error, message, null);

        public static void Error(string message, object context, object tag, Redirect redirect) => Write(Level.Error, message, context);

        static void Write(Level level, string message, object context)
        {
            if (!IsEnabled)
            {
                return;
            }

            var text = message ?? "";
            if (context is UnityEngine.Object obj && !ReferenceEquals(obj, null))
            {
                text = $"{text} ({obj.name})";
            }

            if (IsToUnityConsoleEnabled)
            {
                switch (level)
                {
                    case Level.Error: UnityEngine.Debug.LogError(text); break;
                    case Level.Warning: UnityEngine.Debug.LogWarning(text); break;
                    default: UnityEngine.Debug.Log(text); break;
                }
            }

            if (!IsToLogEntriesEnabled && !IsToFileEnabled)
            {
                return;
            }

            var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {text}";
            if (StackTraceLevel == StackTraceLevels.All)
            {
                entry += Environment.NewLine + Environment.StackTrace;
            }

            if (IsToLogEntriesEnabled)
            {
                s_Entries.Add(entry);
                if (s_Entries.Count > k_MaxEntries)
                {
                    s_Entries.RemoveAt(0);
                }
            }

            if (IsToFileEnabled)
            {
                try
                {
                    var folder = UnityEngine.Application.persistentDataPath;
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, k_FileName), entry + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not break the caller.
                }
            }
        }
    }
}
