// Stand-in for the studio framework's debug monitors (Scaffold.DebugMonitors.BaseDebugMonitor and Config), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scaffold.DebugMonitors
{
    /// <summary>
    /// A debug panel: a component whose text is built on demand by <see cref="GetLabel"/>. Enabled monitors are
    /// listed in <see cref="All"/>; the console's <c>monitor &lt;id&gt;</c> command prints one.
    /// </summary>
    public abstract class BaseDebugMonitor : MonoBehaviour
    {
        static readonly List<BaseDebugMonitor> s_Active = new List<BaseDebugMonitor>();

        public abstract string Id { get; }

        public virtual string Title => Id;

        protected abstract string GetLabel(Config config);

        /// <summary>The monitors that are enabled now.</summary>
        public static IEnumerable<BaseDebugMonitor> All => s_Active.Where(monitor => monitor != null).ToArray();

        /// <summary>The enabled monitor with the id (case-insensitive), or null.</summary>
        public static BaseDebugMonitor Find(string id) => All.FirstOrDefault(monitor => string.Equals(monitor.Id, id, StringComparison.OrdinalIgnoreCase));

        /// <summary>The monitor's current text (rich text).</summary>
        public string GetText() => GetLabel(new Config());

        void OnEnable()
        {
            if (!s_Active.Contains(this))
            {
                s_Active.Add(this);
            }
        }

        void OnDisable() => s_Active.Remove(this);
    }

    /// <summary>Formatting for a monitor's text: colours, bold, small print and sizes, as rich-text tags.</summary>
    public class Config
    {
        public enum Sizes
        {
            Tiny,
            ExtraSmall,
            Small,
        }

        public string Red(string text) => RichText.Colour(text, "red");

        public string Green(string text) => RichText.Colour(text, "green");

        public string Blue(string text) => RichText.Colour(text, "blue");

        public string Yellow(string text) => RichText.Colour(text, "yellow");

        public string White(string text) => RichText.Colour(text, "white");

        public string Grey(string text) => RichText.Colour(text, "grey");

        public string Bold(string text) => RichText.Bold(text);

        public string Error(string text) => Bold(Red(text));

        public string Small(string text) => BeginSize(Sizes.Small) + text + EndSize;

        public string BeginSize(Sizes size)
        {
            switch (size)
            {
                case Sizes.Tiny: return RichText.BeginSize(50);
                case Sizes.ExtraSmall: return RichText.BeginSize(65);
                default: return RichText.BeginSize(80);
            }
        }

        public string EndSize => RichText.EndSize;
    }
}
