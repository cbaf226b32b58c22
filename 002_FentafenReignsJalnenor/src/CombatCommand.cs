using System;
using System.Linq;
using Scaffold;
using Scaffold.Console;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows to load a combat
	/// </summary>
	public class CombatCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "combat"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Play combat minigame."; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "list", "See all available monster IDs."),
					UsageFormatter.Line(CommandId, "<monsterID>", "Start fight against <monsterId>. Eg: combat leshen")
				);
			}
		}

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel = default;
		[SerializeField] private ServiceRef<MinigameManager> m_MinigameManager = default;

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

			// Exactly one parameter is accepted: either "list" or a monster ID.
			if (command.NumParameters != 1)
			{
				return ShowUsage(console, isError: true);
			}
			
			if (command.GetParameter(0) == "list")
			{
				return ShowIDs(console, command);
			}

			return ExecuteFight(console, command);
		}
		
		private static bool ShowUsage(IConsoleManager console, bool isError)
		{
			console.Print(HelpUsage);

			return !isError;
		}

		/// <summary>
		/// Executes the 'list' subcommand.
		/// </summary>
		private bool ShowIDs(IConsoleManager console, Command command)
		{
			foreach (MinigameSettings minigame in m_MinigameManager.Ref.AllCombats)
			{
				console.Print(minigame.Id.ToString());
			}

			return true;
		}

		/// <summary>
		/// Starts a fight against the given monster.
		/// </summary>
		private bool ExecuteFight(IConsoleManager console, Command command)
		{
			var formatter = console.Formatter;

			// Parse the parameter
			if (command.TryGetStringParameter(0, out string monster))
			{
				// Monster IDs are parsed as BearerType, so a combat is keyed by the bearer it is
				// fought against.
				if (!Enum.TryParse(monster, out BearerType monsterID))
				{
					console.Error($"Unknown monsterID: '{monster}'");
					return false;
				}
				
				// A valid bearer name is not enough; it must also have a combat entry in the
				// minigame manager.
				if (!m_MinigameManager.Ref.AllCombats.Any(c => c.Id == monsterID))
				{
					console.Error($"No combat exists for monsterID: '{monsterID}'");
					return false;
				}

				// The three trailing arguments are passed as null, null and false for a
				// console-started fight.
				m_GameModel.Ref.TriggerCombat(monsterID, null, null, false);
				console.Print(formatter.Success($"Starting combat with {monsterID}"));
				return true;
			}
			
			return ShowUsage(console, true);
		}
	}
}
