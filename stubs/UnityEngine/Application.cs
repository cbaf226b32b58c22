// Stand-in for the engine's Application (UnityEngine): data folder, focus, quit and the log event, written from this project's callers.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static bool focused = true;

        public static string persistentDataPath => HeadlessHost.PersistentDataPath;
        public static bool isMobilePlatform => false;
        public static bool isFocused => focused;
        public static bool runInBackground { get; set; }

        public static void Quit() => HeadlessHost.QuitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
