/*
 * Exposes an "appstate" console command that either lists the AppStates values or switches the app
 * into one of them. Start registers Execute with the console manager, and OnDestroy removes every
 * command and console variable this component owns. Execute picks the list, switch or usage branch
 * from the first parameter.
 */
using System.Collections.Generic;
using Scaffold;
using Scaffold.Console;

namespace Fentafen.Reigns.Jalnenor
{
	//------------------------------------------------------------------------
	public class AppStateCommand : UnityEngine.MonoBehaviour
	{
		ServiceRef<IGameModel> m_GameModel;
		ServiceRef<CompendiumViewModel> m_CompendiumVM;

		public static string CommandId => "appstate";

		public static string HelpDescription => "Switch app states.";

		public static string HelpUsage => UsageFormatter.Usage(
			UsageFormatter.Line(CommandId, "list", "Lists the possible app states."),
			UsageFormatter.Line(CommandId, "<state>", "Switch to the specified state."));

		//------------------------------------------------------------------------
		protected void Start()
		{
			var console = Services.Get<IConsoleManager>(false);
			// The ?. skips registration when no console manager is returned, so the component
			// still runs without a console.
			console?.RegisterCommand(this, CommandId, Execute, HelpDescription, HelpUsage);
		}

        //------------------------------------------------------------------------
		protected void OnDestroy()
		{
			var console = Services.Get<IConsoleManager>(false);
			console?.UnregisterAllCommands(this);
			console?.CVars?.UnregisterAll(this);
		}

        //------------------------------------------------------------------------
		public bool Execute(IConsoleManager console, Command command)
		{
			// Every branch, including the usage text, is blocked when the compendium view model is
			// unavailable.
			if(m_CompendiumVM.Ref == null)
			{
				console.Error("No compendium view model");
				return false;
			}

			// "list" is matched exactly before any enum parsing, so it is never treated as a state
			// name. Any other first parameter is tried as a state, and with no parameters control
			// falls through to the usage text.
			if(command.GetParameter(0) == "list")
			{
				return ExecuteList(console, command);
			}
			else if(command.NumParameters > 0)
			{
				return ExecuteState(console, command);
			}

			// Passing isError as false makes ShowUsage report success.
			return ShowUsage(console, false);
		}

        //------------------------------------------------------------------------
        private static bool ShowUsage(IConsoleManager console, bool isError)
		{
			console.Print(HelpUsage);
			return !isError;
		}

        //------------------------------------------------------------------------
        private bool ExecuteList(IConsoleManager console, Command command)
		{
			foreach(var state in GetStates())
			{
				PrintState(console, state);
			}
			return false;
		}

        //------------------------------------------------------------------------
        private bool ExecuteState(IConsoleManager console, Command command)
		{
			AppStates appState;
			// Enum.TryParse is case-sensitive here, and a numeric string such as "2" also parses,
			// even to a value that no member has.
			if(System.Enum.TryParse(command.GetParameter(0), out appState))
			{
				SetState(console, appState);
				return true;
			}

			console.Error($"Unknown AppState: {command.GetParameter(0)}");
			return false;
		}

        //------------------------------------------------------------------------
		IEnumerable<AppStates> GetStates()
		{
			return EnumHelper.GetValues<AppStates>();
		}

		//------------------------------------------------------------------------
		void PrintState(IConsoleManager console, AppStates state)
		{
			var manager = Services.Get<AppManager>(false);
			// The active state is printed in green; if no AppManager is registered, nothing is
			// highlighted.
			console.Print(manager?.CurrentState==state ? console.Formatter.Green($"{state}") : $"{state}");
		}

		//------------------------------------------------------------------------
		void SetState(IConsoleManager console, AppStates state)
		{
			// The message is printed before the switch, so when IAppManager isn't an AppManager
			// the switch is skipped but the message still appears.
			console.Print($"Switching state to '{state}'");
			(Services.Get<IAppManager>(false) as AppManager)?.SetState_Debug(state);
		}
	}
}
