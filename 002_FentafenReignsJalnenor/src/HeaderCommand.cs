/*
 * Console command "header" that reads or writes header values on the game model's current context.
 * Like the other console commands, it registers in Start and unregisters in OnDestroy. Both
 * subcommands accept the header as "all", an integer enum value, or a HeaderType name, tried in
 * that order. "set" also needs an integer value as its third parameter. Printed indices are
 * offsets from HeaderType.human, not raw enum values.
 */
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class HeaderCommand : MonoBehaviour
    {
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<INarrativeViewModel> m_NarrativeViewModel;
        private ServiceRef<global::NodeManager> m_NodeManager;
        protected void Start()
        {
            var consoleManager = Services.Get<IConsoleManager>(false);
            consoleManager?.RegisterCommand(this, CommandId, Execute, HelpDescription, HelpUsage);
        }

        protected void OnDestroy()
        {
            var consoleManager = Services.Get<IConsoleManager>(false);
            consoleManager?.UnregisterAllCommands(this);
            consoleManager?.CVars?.UnregisterAll(this);
        }

        public static string CommandId => "header";
        public static string HelpDescription => "Set a header value.";

        public static string HelpUsage =>
            UsageFormatter.Usage(new[]
                {
                    UsageFormatter.Line(CommandId, "set <headerID | index | all> value", "Sets a header value."),
                    UsageFormatter.Line(CommandId, "get <headerID | index | all> value", "Show current value of a header value"),
                });

        public bool Execute(IConsoleManager console, Command command)
        {
            if (m_GameModel.Ref == null)
            {
                console.Error("No game model");
                return false;
            }

            // Anything other than set or get prints the usage text and returns true.
            return command.GetParameter(0) switch
            {
                "set" => ExecuteSet(console, command),
                "get" => ExecuteGet(console, command),
                _ => ShowUsage(console, false),
            };
        }

        private static bool ShowUsage(IConsoleManager console, bool isError)
        {
            console.Print(HelpUsage);
            return !isError;
        }


        private bool ExecuteGet(IConsoleManager console, Command command)
        {
            // The literal "all" is caught here first; otherwise Enum.TryParse below would accept
            // it as the HeaderType.all member.
            if (command.GetParameter(1) == "all")
            {
                // Walks the HeaderType members in enum order, skipping the none and all members.
                var headers = EnumHelper.GetValues<HeaderType>(EnumHelper.SortModes.UsingEnumOrder);
                foreach (var header in headers)
                {
                    if (header == HeaderType.none || header == HeaderType.all) continue;
                    var index = (int)header;
                    // The shown number is the enum value minus HeaderType.human, so human prints
                    // as #0 and members with lower values print as negative numbers.
                    console.Print($"#{index - (int)HeaderType.human}: {header} = {m_GameModel.Ref.CurrentContext.GetHeaderValue(header)}");
                }

                return true;
            }
            else if (command.TryGetIntParameter(1, out int headerID))
            {
                var header = (HeaderType)headerID;
                console.Print($"#{headerID - (int)HeaderType.human}: {header} = {m_GameModel.Ref.CurrentContext.GetHeaderValue(header)}");
                return true;
            }
            else if (System.Enum.TryParse<HeaderType>(command.GetParameter(1), out var headerType))
            {
                var index = (int)headerType;
                console.Print($"#{index - (int)HeaderType.human}: {headerType} = {m_GameModel.Ref.CurrentContext.GetHeaderValue(headerType)}");
                return true;
            }

            console.Error("Unknown HeaderID: " + command.GetParameter(1));
            return false;
        }

        private bool ExecuteSet(IConsoleManager console, Command command)
        {
            // The value is parsed before the header argument is looked at, so a bad value fails
            // even for "all".
            if (!command.TryGetIntParameter(2, out int value))
            {
                console.Error("Invalid value: " + command.GetParameter(2));
                return false;
            }

            if (command.GetParameter(1) == "all")
            {
                var headers = EnumHelper.GetValues<HeaderType>(EnumHelper.SortModes.UsingEnumOrder);
                foreach (var header in headers)
                {
                    if (header == HeaderType.none || header == HeaderType.all) continue;
                    var index = (int)header;
                    // The old value is read and printed before SetHeaderValue overwrites it.
                    console.Print($"#{index - (int)HeaderType.human}: Setting {header} to {value} (from {m_GameModel.Ref.CurrentContext.GetHeaderValue(header)})");
                    m_GameModel.Ref.CurrentContext.SetHeaderValue(header, value);
                }

                return true;
            }
            else if (command.TryGetIntParameter(1, out int headerID))
            {
                var header = (HeaderType)headerID;
                console.Print($"#{headerID - (int)HeaderType.human}: Setting {header} to {value} (from {m_GameModel.Ref.CurrentContext.GetHeaderValue(header)})");
                m_GameModel.Ref.CurrentContext.SetHeaderValue(header, value);
                return true;
            }
            else if (System.Enum.TryParse<HeaderType>(command.GetParameter(1), out var headerType))
            {
                var index = (int)headerType;
                console.Print($"#{index - (int)HeaderType.human}: Setting {headerType} to {value} (from {m_GameModel.Ref.CurrentContext.GetHeaderValue(headerType)})");
                m_GameModel.Ref.CurrentContext.SetHeaderValue(headerType, value);
                return true;
            }

            // Reached only when the argument is neither "all", an integer, nor a HeaderType name.
            console.Error("Unknown HeaderID: " + command.GetParameter(1));
            return false;
        }
    }
}
