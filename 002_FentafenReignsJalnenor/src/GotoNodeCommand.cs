/*
 * Console command "node" that shows or changes the current narrative node. The component registers
 * itself with the console manager in Start and removes its commands and CVars in OnDestroy.
 * Execute first checks for a game model, then routes on the first parameter to the status or goto
 * handler; anything else prints the usage text.
 */
using System.Linq;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class GotoNodeCommand : MonoBehaviour
    {
        private ServiceRef<IGameModel>                  m_GameModel;
        private ServiceRef<INarrativeViewModel>         m_NarrativeViewModel;
        private ServiceRef<global::NodeManager>         m_NodeManager;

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

        public static string CommandId        => "node";
        public static string HelpDescription  => "Jump to specific node.";

        public static string HelpUsage =>
            UsageFormatter.Usage(new[]
                                 {
                                     UsageFormatter.Line(CommandId, "status", "Show current node index."),
                                     UsageFormatter.Line(CommandId, "goto <nodeID>", "Skip to node ID"),
                                 });

        public bool Execute(IConsoleManager console, Command command)
        {
            if (m_GameModel.Ref == null)
            {
                console.Error("No game model");
                return false;
            }

            // A missing or unknown subcommand prints usage and still returns true, because
            // ShowUsage is called with isError false.
            return command.GetParameter(0) switch
                   {
                       "status" => ExecuteStatus(console, command),
                       "goto" => ExecuteGoto(console, command),
                       _ => ShowUsage(console, false),
                   };
        }

        private static bool ShowUsage(IConsoleManager console, bool isError)
        {
            console.Print(HelpUsage);
            return !isError;
        }

        private bool ExecuteStatus(IConsoleManager console, Command command)
        {
            var currentNodeIndex = m_GameModel.Ref.CurrentNodeIndex;

            // A negative index is printed as an error, and zero or a positive index as a success.
            if (currentNodeIndex >= 0)
            {
                console.Print(console.Formatter.Success(currentNodeIndex.ToString()));
            }
            else
            {
                console.Print(console.Formatter.Error(currentNodeIndex.ToString()));
            }

            return true;
        }

        private bool ExecuteGoto(IConsoleManager console, Command command)
        {
            var formatter = console.Formatter;

            // Exactly two parameters are needed, "goto" and the id, as in "node goto 12".
            if (command.NumParameters != 2)
            {
                console.Error("Invalid parameters");
                return false;
            }

            if (!command.TryGetIntParameter(1, out var newNodeID))
            {
                console.Error($"Invalid parameter: {command.GetParameter(1)}");
                return false;
            }

            // ElementAtOrDefault yields false for any id outside the valid array, negatives
            // included, so out-of-range ids are rejected here along with ids flagged false.
            if(!m_NodeManager.Ref.nodeData.valid.ElementAtOrDefault(newNodeID))
            {
                console.Error($"Invalid node ID: {newNodeID} - Check spreadsheet for valid IDs");
                return false;
            }

            // The new node is selected through the narrative view model rather than written to the
            // game model directly.
            m_NarrativeViewModel.Ref.SelectNewNode(newNodeID);
            console.Print(formatter.Green($"Goto node ID: {newNodeID} success"));
            return true;
        }
    }
}
