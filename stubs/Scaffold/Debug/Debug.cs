// Stand-in for the studio framework's debug helpers (Scaffold.Debug: Watches and Assert), written from this project's callers.
using System.Collections.Generic;

namespace Scaffold.Debug
{
    /// <summary>Named values a script updates while it runs; the latest value of each is kept for display (console: <c>watches</c>).</summary>
    public static class Watches
    {
        static readonly SortedDictionary<string, string> s_Values = new SortedDictionary<string, string>();

        public static void Add(string name, string value) => s_Values[name] = value;

        internal static IEnumerable<KeyValuePair<string, string>> All => s_Values;
    }

    /// <summary>Framework assertion settings.</summary>
    public static class Assert
    {
        /// <summary>When set, a failed assertion is only logged, with no dialog to wait on (no dialogs exist headless).</summary>
        public static bool SuppressDialogs { get; set; }
    }
}
