using System;
using System.Collections.Generic;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows to play an ending.
	/// </summary>
	public class EndingCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "ending"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Play an ending."; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "list", "Lists the possible ending IDs."),
					UsageFormatter.Line(CommandId, "(<endingID>|<index>)", "Switch to the specified ending.")
				);
			}
		}

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel = default;
		[SerializeField] private ServiceRef<EndingViewModel> m_EndingVM = default;

		// --------[ INITIALIZATION ]--------

		protected void Start()
		{
			IConsoleManager console = Services.Get<IConsoleManager>(false);
			console?.RegisterCommand(this, CommandId, Execute, HelpDescription, HelpUsage);
		}

		protected void OnDestroy()
		{
			IConsoleManager console = Services.Get<IConsoleManager>(false);
			if (console == null) { return; }

			console.UnregisterAllCommands(this);
			console.CVars?.UnregisterAll(this);
		}

		// --------[ CONSOLE ]--------

		/// <summary>
		/// Executes a console command.
		/// </summary>
		public bool Execute(IConsoleManager console, Command command)
		{
			// List command
			if (command.GetParameter(0) == "list")
			{
				return ExecuteList(console, command);
			}

			// Any single non-"list" argument is treated as an ending; more arguments show the
			// usage.
			if (command.NumParameters == 1)
			{
				return ExecuteState(console, command);
			}

			return ShowUsage(console, isError: false);
		}

		/// <summary>
		/// Show the usage (false) or usage-error (true).
		/// </summary>
		private static bool ShowUsage(IConsoleManager console, bool isError)
		{
			console.Print(HelpUsage);
			return !isError;
		}

		private bool ExecuteList(IConsoleManager console, Command command)
		{
			foreach (EndingType endingID in GetEndingIDs())
			{
				console.Print($"#{(int)endingID}: {endingID}");
			}

			// Listing reports false even though it printed every ending.
			return false;
		}

		private bool ExecuteState(IConsoleManager console, Command command)
		{
			var endingID = EndingType.None;

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				endingID = (EndingType)index;
				RunEnding(console, endingID);
				return true;
			}

			// Enum.TryParse also accepts numeric strings, so "3" still resolves to ending 3 here.
			if (Enum.TryParse(command.GetParameter(0), out endingID))
			{
				RunEnding(console, endingID);
				return true;
			}

			console.Error("Unknown AppState: " + command.GetParameter(0));
			return false;
		}

		// --------[ INTERALS ]--------

		private IEnumerable<EndingType> GetEndingIDs()
		{
			return EnumHelper.GetValues<EndingType>(EnumHelper.SortModes.Ascending);
		}

		private void RunEnding(IConsoleManager console, EndingType endingID)
		{
			if (m_EndingVM.Ref == null)
			{
				console.Error("No Ending View Model");
				return;
			}

			console.Print($"Running ending '{endingID}'");
			// The ending is set on the view model before the state switch so the ending state
			// finds it in place.
			m_EndingVM.Ref.CurrentEnding = endingID;

			(Services.Get<IAppManager>(false) as AppManager)?.SetState_Debug(AppStates.Ending);
		}
	}
}
