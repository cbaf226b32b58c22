// Stand-in for the studio framework's developer console (Scaffold.Console.IConsoleManager and its service), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Scaffold.Console
{
    public interface IConsoleManager
    {
        /// <summary>Registers a command under its id; the owner removes its commands with <see cref="UnregisterAllCommands"/>.</summary>
        void RegisterCommand(object owner, string id, Func<IConsoleManager, Command, bool> execute, string description, string usage);

        void UnregisterAllCommands(object owner);

        void Print(string text);

        void Error(string text);

        ConsoleFormatter Formatter { get; }

        ICVarManager CVars { get; }
    }

    /// <summary>
    /// The console service: runs typed lines. The first word names a registered command (which gets the rest as its
    /// parameters) or a console variable (alone it prints the value, with a value it sets it). Built in:
    /// <c>help [command]</c>, <c>cvars</c>, <c>monitor [id]</c> (lists the debug monitors or prints one's text), <c>log [count]</c> and
    /// <c>watches</c>. Output goes to standard output, rich text rendered for the terminal.
    /// Registers itself as <see cref="IConsoleManager"/> and <see cref="ICVarManager"/> in Awake.
    /// </summary>
    public class ConsoleManager : MonoBehaviour, IConsoleManager
    {
        sealed class Entry
        {
            public object Owner;
            public string Id;
            public Func<IConsoleManager, Command, bool> Execute;
            public string Description;
            public string Usage;
        }

        readonly List<Entry> m_Commands = new List<Entry>();
        readonly CVarManager m_CVars = new CVarManager();
        readonly ConsoleFormatter m_Formatter = new ConsoleFormatter();

        public ConsoleFormatter Formatter => m_Formatter;

        public ICVarManager CVars => m_CVars;

        void Awake()
        {
            Services.Register<IConsoleManager>(this);
            Services.Register<ICVarManager>(m_CVars);

            RegisterCommand(this, "help", Help, "Lists the commands, or shows one command's usage.",
                UsageFormatter.Usage(UsageFormatter.Line("help", "", "Lists the commands and variables."),
                                     UsageFormatter.Line("help", "<command>", "Shows the usage of the command.")));
            RegisterCommand(this, "cvars", ListCVars, "Lists the console variables and their values.",
                UsageFormatter.Usage(UsageFormatter.Line("cvars", "", "Lists the console variables."),
                                     UsageFormatter.Line("<cvar>", "[value]", "Prints a variable, or sets it to the value.")));
            RegisterCommand(this, "monitor", Monitor, "Lists the debug monitors, or prints one monitor's text.",
                UsageFormatter.Usage(UsageFormatter.Line("monitor", "", "Lists the active debug monitors."),
                                     UsageFormatter.Line("monitor", "<id>", "Prints the monitor's title and text.")));
            RegisterCommand(this, "log", ShowLog, "Prints the latest kept log entries.",
                UsageFormatter.Usage(UsageFormatter.Line("log", "[count]", "Prints the latest entries (20 by default) kept while logging to entries is on.")));
            RegisterCommand(this, "watches", Watches, "Prints the debug watches.",
                UsageFormatter.Usage(UsageFormatter.Line("watches", "", "Prints every watched name and its latest value.")));
        }

        void OnDestroy()
        {
            Services.Unregister<IConsoleManager>(this);
            Services.Unregister<ICVarManager>(m_CVars);
        }

        // HOST ---

        /// <summary>True when the line's first word names a command or a console variable of this console.</summary>
        public bool IsCommand(string line)
        {
            var command = Command.Parse(line);
            return command != null && (FindCommand(command.Id) != null || m_CVars.Find(command.Id) != null);
        }

        /// <summary>Runs a typed line; returns what the command returned, false for an unknown or failed one.</summary>
        public bool Execute(string line)
        {
            var command = Command.Parse(line);
            if (command == null)
            {
                return false;
            }

            var entry = FindCommand(command.Id);
            if (entry != null)
            {
                try
                {
                    return entry.Execute(this, command);
                }
                catch (Exception e)
                {
                    Error($"{command.Id} failed: {e}");
                    return false;
                }
            }

            var cvar = m_CVars.Find(command.Id);
            if (cvar != null)
            {
                return ExecuteCVar(cvar, command);
            }

            Error($"Unknown command: {command.Id} (type 'help' for the list)");
            return false;
        }

        // IConsoleManager ---

        public void RegisterCommand(object owner, string id, Func<IConsoleManager, Command, bool> execute, string description, string usage)
        {
            if (string.IsNullOrWhiteSpace(id) || execute == null)
            {
                return;
            }

            // A command registered again under the same id replaces the older one.
            m_Commands.RemoveAll(entry => string.Equals(entry.Id, id, StringComparison.OrdinalIgnoreCase));
            m_Commands.Add(new Entry { Owner = owner, Id = id, Execute = execute, Description = description, Usage = usage });
        }

        public void UnregisterAllCommands(object owner) => m_Commands.RemoveAll(entry => ReferenceEquals(entry.Owner, owner));

        public void Print(string text) => System.Console.Out.WriteLine(RichText.ToTerminal(text));

        public void Error(string text) => System.Console.Out.WriteLine(RichText.ToTerminal(m_Formatter.Error("error: " + text)));

        // BUILT-IN COMMANDS ---

        Entry FindCommand(string id) => m_Commands.FirstOrDefault(entry => string.Equals(entry.Id, id, StringComparison.OrdinalIgnoreCase));

        bool ExecuteCVar(CVar cvar, Command command)
        {
            if (command.NumParameters == 0)
            {
                Print($"{cvar.Id} = {cvar.ValueText}");
                return true;
            }

            if (!cvar.TrySetValueText(command.GetParameter(0), out var error))
            {
                Error($"{cvar.Id}: {error}");
                return false;
            }

            Print($"{cvar.Id} = {cvar.ValueText}");
            return true;
        }

        bool Help(IConsoleManager console, Command command)
        {
            if (command.NumParameters > 0)
            {
                var entry = FindCommand(command.GetParameter(0));
                if (entry == null)
                {
                    Error($"Unknown command: {command.GetParameter(0)}");
                    return false;
                }

                Print($"{entry.Id} - {entry.Description}");
                Print(entry.Usage);
                return true;
            }

            foreach (var entry in m_Commands.OrderBy(entry => entry.Id, StringComparer.OrdinalIgnoreCase))
            {
                Print($"{m_Formatter.Green(entry.Id)} - {entry.Description}");
            }

            return true;
        }

        bool ListCVars(IConsoleManager console, Command command)
        {
            foreach (var cvar in m_CVars.All.OrderBy(cvar => cvar.Id, StringComparer.OrdinalIgnoreCase))
            {
                Print($"{m_Formatter.Green(cvar.Id)} = {cvar.ValueText} - {cvar.Description}");
            }

            return true;
        }

        bool Monitor(IConsoleManager console, Command command)
        {
            if (command.NumParameters == 0)
            {
                foreach (var monitor in BaseDebugMonitor.All.OrderBy(monitor => monitor.Id, StringComparer.OrdinalIgnoreCase))
                {
                    Print($"{m_Formatter.Green(monitor.Id)} - {monitor.Title}");
                }

                return true;
            }

            var found = BaseDebugMonitor.Find(command.GetParameter(0));
            if (found == null)
            {
                Error($"Unknown monitor: {command.GetParameter(0)}");
                return false;
            }

            Print(RichText.Bold(found.Title));
            Print(found.GetText());
            return true;
        }

        bool ShowLog(IConsoleManager console, Command command)
        {
            var count = command.TryGetIntParameter(0, out var requested) ? Math.Max(0, requested) : 20;
            var entries = Log.Entries;
            for (var i = Math.Max(0, entries.Count - count); i < entries.Count; i++)
            {
                Print(entries[i]);
            }

            return true;
        }

        bool Watches(IConsoleManager console, Command command)
        {
            foreach (var watch in Scaffold.Debug.Watches.All)
            {
                Print($"{watch.Key}: {watch.Value}");
            }

            return true;
        }
    }
}
