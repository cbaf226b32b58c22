using System;
using System.Collections.Generic;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows manipulation of death progression.
	/// </summary>
	public class DeathsCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "deaths"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Unlock deaths."; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "list", "Lists the status of all deaths."),
					UsageFormatter.Line(CommandId, "met <deathID | index | all>", "Set a death as having been met."),
					UsageFormatter.Line(CommandId, "reset <deathID | index | all>", "Set a death as having not been met.")
				);
			}
		}

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel;
		[SerializeField] private ServiceRef<CompendiumViewModel> m_CompendiumVM;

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
			// Only the compendium reference is checked; SetDeathMet also needs the game model.
			if (m_CompendiumVM.Ref == null)
			{
				console.Error("No compendium view model");
				return false;
			}

			string subcommand = command.GetParameter(0);
			switch (subcommand)
			{
				case "list":
					return ExecuteList(console, command);
				case "met":
					return ExecuteMet(console, command);
				case "reset":
					return ExecuteReset(console, command);
				default:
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

		/// <summary>
		/// Executes the 'list' command.
		/// </summary>
		private bool ExecuteList(IConsoleManager console, Command command)
		{
			// List every deathID
			foreach (DeathType deathID in m_CompendiumVM.Ref.GetDeaths())
			{
				PrintDeath(console, deathID);
			}

			// Listing reports false even though it printed every death.
			return false;
		}
		
		/// <summary>
		/// Execute the 'met' command.
		/// </summary>
		private bool ExecuteMet(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Met every death
				foreach (DeathType deathID in m_CompendiumVM.Ref.GetDeaths())
				{
					SetDeathMet(deathID, isMet: true);
					PrintDeath(console, deathID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				// The integer is cast unchecked and used directly as an index into DeathsMet.
				DeathType deathID = (DeathType)index;
				SetDeathMet(deathID, isMet: true);
				PrintDeath(console, deathID);
				return true;
			}

			// Option <deathID>
			if (Enum.TryParse(command.GetParameter(1), out DeathType parsedDeathID))
			{
				SetDeathMet(parsedDeathID, isMet: true);
				PrintDeath(console, parsedDeathID);
				return true;
			}

			console.Error("Unknown DeathID: " + command.GetParameter(1));
			return false;
		}
		
		/// <summary>
		/// Execute the 'reset' command.
		/// </summary>
		private bool ExecuteReset(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Reset every death
				foreach (DeathType deathID in m_CompendiumVM.Ref.GetDeaths())
				{
					SetDeathMet(deathID, isMet: false);
					PrintDeath(console, deathID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				DeathType deathID = (DeathType)index;
				SetDeathMet(deathID, isMet: false);
				PrintDeath(console, deathID);
				return true;
			}

			// Option <deathID>
			if (Enum.TryParse(command.GetParameter(1), out DeathType parsedDeathID))
			{
				SetDeathMet(parsedDeathID, isMet: false);
				PrintDeath(console, parsedDeathID);
				return true;
			}

			console.Error("Unknown DeathID: " + command.GetParameter(1));
			return false;
		}

		// --------[ INTERALS ]--------

		private void PrintDeath(IConsoleManager console, DeathType deathID)
		{
			// Met state is read from the compendium but written to the current game, so the
			// printed colour shows what the compendium reports after the write.
			if (m_CompendiumVM.Ref.IsDeathMet(deathID))
			{
				console.Print(console.Formatter.Green($"#{(int)deathID}: {deathID}"));
			}
			else
			{
				console.Print(console.Formatter.Red($"#{(int)deathID}: {deathID}"));
			}
		}

		private void SetDeathMet(DeathType deathID, bool isMet)
		{
			// Writes straight into the current game's DeathsMet array, indexed by the death's
			// numeric value.
			m_GameModel.Ref.CurrentGame.DeathsMet[(int)deathID] = isMet;
		}
	}
}
