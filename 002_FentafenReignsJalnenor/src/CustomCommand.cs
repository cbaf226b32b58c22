using System;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows manipulation of custom vars.
	/// </summary>
	public class CustomCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "custom"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Set a custom var."; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "list", "List all custom vars"),
					UsageFormatter.Line(CommandId, "<customID>", "Show current value of the custom var"),
					UsageFormatter.Line(CommandId, "<customID> <value>", "Set the value of the custom var")
				);
			}
		}

		/// <summary>
		/// Number of custom vars listed by the 'list' subcommand.
		/// </summary>
		private const int CustomVarCount = ReignsConstants.customCount;

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel;
		[SerializeField] private ServiceRef<INarrativeViewModel> m_NarrativeViewModel;
		[SerializeField] private ServiceRef<NodeManager> m_NodeManager;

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
			if (m_GameModel.Ref == null)
			{
				console.Error("No game model");
				return false;
			}

			// List command
			if (command.NumParameters == 1 && command.GetParameter(0) == "list")
			{
				return ExecuteList(console, command);
			}

			switch (command.NumParameters)
			{
				case 1:
					return ExecuteGet(console, command);
				case 2:
					return ExecuteSet(console, command);
				default:
					// Three or more parameters show the usage and report success.
					return ShowUsage(console, isError: false);
			}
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
			for (int i = 0; i < CustomVarCount; i++)
			{
				// Indices are cast without checking that each one is a defined CustomType value.
				CustomType customID = (CustomType)i;
				int value = m_GameModel.Ref.CurrentContext.GetCustomVarValue(customID);
				console.Print($"{customID} = {value}");
			}

			return true;
		}

		private bool ExecuteGet(IConsoleManager console, Command command)
		{
			if (!Enum.TryParse(command.GetParameter(0), out CustomType customID))
			{
				console.Error("Unknown CustomID: " + command.GetParameter(0));
				return false;
			}

			int value = m_GameModel.Ref.CurrentContext.GetCustomVarValue(customID);
			console.Print(console.Formatter.Green($"{customID} = {value}"));

			return true;
		}

		private bool ExecuteSet(IConsoleManager console, Command command)
		{
			if (!Enum.TryParse(command.GetParameter(0), out CustomType customID))
			{
				console.Error("Unknown CustomID: " + command.GetParameter(0));
				return false;
			}

			// Only whole numbers are accepted; a value outside the int range fails the parse and
			// nothing is written.
			if (!int.TryParse(command.GetParameter(1), out int value))
			{
				console.Error("Invalid value: " + command.GetParameter(1));
				return false;
			}

			m_GameModel.Ref.CurrentContext.SetCustomVarValue(customID, value);
			console.Print(console.Formatter.Green($"{customID} set to {value}"));

			return true;
		}
	}
}
