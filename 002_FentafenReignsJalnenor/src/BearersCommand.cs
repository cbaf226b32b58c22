/*
 * Registers a "bearers" console command that reads and edits two things per bearer: an unlock
 * value stored in the current game context and a "met" flag. Start hands Execute to the console
 * service if one exists, and OnDestroy unregisters every command and console variable owned by
 * this component. Execute dispatches on the first parameter. The met, unmet, unlock and lock
 * handlers each try "all", then an integer index, then an enum name, in that order, and print the
 * bearer's status line after each change. Unlock state is read from the game model, while met
 * state is read back through the compendium view model.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows manipulation of bearer progression.
	/// </summary>
	public class BearersCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "bearers"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Unlock bearers."; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "list", "Lists the status of all bearers."),
					UsageFormatter.Line(CommandId, "met (<bearerID> | <index> | all)", "Set a bearer as having been met."),
					UsageFormatter.Line(CommandId, "unmet (<bearerID> | <index> | all)", "Set a bearer as having not been met."),
					UsageFormatter.Line(CommandId, "unlock (<bearerID> | <index> | all)", "Unlocks a bearer, allowing it to be played."),
					UsageFormatter.Line(CommandId, "lock (<bearerID> | <index> | all)", "Locks a bearer, preventing it from being played")
				);
			}
		}

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel;
		/// <summary>
		/// Only this reference is null-checked in Execute; the game model reference is dereferenced
		/// by every subcommand without a check.
		/// </summary>
		[SerializeField] private ServiceRef<CompendiumViewModel> m_CompendiumVM;

		// --------[ INITIALIZATION ]--------

		protected void Start()
		{
			IConsoleManager console = Services.Get<IConsoleManager>(false);
			// With no console service present, the null-conditional skips registration and the
			// command never becomes available.
			console?.RegisterCommand(this, CommandId, Execute, HelpDescription, HelpUsage);
		}

		protected void OnDestroy()
		{
			IConsoleManager console = Services.Get<IConsoleManager>(false);
			if (console == null) { return; }

			// Removal is keyed by owner, so no command id is needed here; CVars may be null, hence
			// the conditional on the next line.
			console.UnregisterAllCommands(this);
			console.CVars?.UnregisterAll(this);
		}

		// --------[ CONSOLE ]--------

		/// <summary>
		/// Executes a console command.
		/// </summary>
		public bool Execute(IConsoleManager console, Command command)
		{
			if (m_CompendiumVM.Ref == null)
			{
				console.Error("No compendium view model");
				return false;
			}

			// Any first parameter other than the five subcommand names reaches the default branch,
			// which prints usage and returns true because isError is false.
			string subcommand = command.GetParameter(0);
			switch (subcommand)
			{
				case "list":
					return ExecuteList(console, command);
				case "met":
					return ExecuteMet(console, command);
				case "unmet":
					return ExecuteUnmet(console, command);
				case "unlock":
					return ExecuteUnlock(console, command);
				case "lock":
					return ExecuteLock(console, command);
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

		private bool ExecuteList(IConsoleManager console, Command command)
		{
			foreach (BearerType bearerID in GetBearers())
			{
				PrintBearer(console, bearerID);
			}

			return false;
		}

		private bool ExecuteMet(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Met every bearer
				foreach (BearerType bearerID in GetBearers())
				{
					// GetBearers leaves out the none and all sentinels, so "met all" only touches
					// real bearers.
					SetBearerMet(bearerID, isMet: true);
					PrintBearer(console, bearerID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				// The integer is cast straight to BearerType, and PrintBearer then uses it as an
				// index into the context's bearer array. Because this branch runs before
				// Enum.TryParse, numeric text is always handled here.
				BearerType bearerID = (BearerType)index;
				SetBearerMet(bearerID, isMet: true);
				PrintBearer(console, bearerID);
				return true;
			}

			// Option <bearerID>
			if (Enum.TryParse(command.GetParameter(1), out BearerType parsedBearerID))
			{
				// Enum.TryParse matches names case-sensitively here, so "all" was already taken by
				// the branch above but "none" would be accepted.
				SetBearerMet(parsedBearerID, isMet: true);
				PrintBearer(console, parsedBearerID);
				return true;
			}

			console.Error("Unknown BearerID: " + command.GetParameter(1));
			return false;
		}

		private bool ExecuteUnmet(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Unmet every bearer
				foreach (BearerType bearerID in GetBearers())
				{
					// Same "all" / index / name order as ExecuteMet, with the flag cleared instead
					// of set.
					SetBearerMet(bearerID, isMet: false);
					PrintBearer(console, bearerID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				BearerType bearerID = (BearerType)index;
				SetBearerMet(bearerID, isMet: false);
				PrintBearer(console, bearerID);
				return true;
			}

			// Option <bearerID>
			if (Enum.TryParse(command.GetParameter(1), out BearerType parsedBearerID))
			{
				SetBearerMet(parsedBearerID, isMet: false);
				PrintBearer(console, parsedBearerID);
				return true;
			}

			console.Error("Unknown BearerID: " + command.GetParameter(1));
			return false;

		}

		private bool ExecuteUnlock(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Unlock every bearer
				foreach (BearerType bearerID in GetBearers())
				{
					// Unlocking writes the raw value 1; PrintBearer treats any value above 0 as
					// Unlocked.
					SetBearerAvailable(bearerID, value: 1);
					PrintBearer(console, bearerID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				BearerType bearerID = (BearerType)index;
				SetBearerAvailable(bearerID, value: 1);
				PrintBearer(console, bearerID);
				return true;
			}

			// Option <bearerID>
			if (Enum.TryParse(command.GetParameter(1), out BearerType parsedBearerID))
			{
				SetBearerAvailable(parsedBearerID, value: 1);
				PrintBearer(console, parsedBearerID);
				return true;
			}

			console.Error("Unknown BearerID: " + command.GetParameter(1));
			return false;
		}

		private bool ExecuteLock(IConsoleManager console, Command command)
		{
			// Special option: all
			if (command.GetParameter(1) == "all")
			{
				// Lock every bearer
				foreach (BearerType bearerID in GetBearers())
				{
					// Locking writes 0, which PrintBearer shows as "Locked (0)".
					SetBearerAvailable(bearerID, value: 0);
					PrintBearer(console, bearerID);
				}
				return true;
			}

			// Option <index>
			if (command.TryGetIntParameter(1, out int index))
			{
				BearerType bearerID = (BearerType)index;
				SetBearerAvailable(bearerID, value: 0);
				PrintBearer(console, bearerID);
				return true;
			}

			// Option <bearerID>
			if (Enum.TryParse(command.GetParameter(1), out BearerType parsedBearerID))
			{
				SetBearerAvailable(parsedBearerID, value: 0);
				PrintBearer(console, parsedBearerID);
				return true;
			}

			console.Error("Unknown BearerID: " + command.GetParameter(1));
			return false;
		}

		// --------[ INTERALS ]--------

		private IEnumerable<BearerType> GetBearers()
		{
			// Ascending order keeps "list" and the "all" loops in numeric enum order.
			foreach (var bearerID in EnumHelper.GetValues<BearerType>(EnumHelper.SortModes.Ascending))
			{
				// The none and all sentinels are skipped so they are neither listed nor written by
				// the "all" options.
				if (bearerID == BearerType.none || bearerID == BearerType.all) { continue; }
				yield return bearerID;
			}
		}

		private void PrintBearer(IConsoleManager console, BearerType bearerID)
		{
			System.Text.StringBuilder logBuilder = new();
			logBuilder.Append($"#{(int)bearerID}: {bearerID}: ");
			// The status comes from the sign of the stored value. For example, value 1 prints
			// "Unlocked (1)" and value 0 prints "Locked (0)".
			logBuilder.Append(m_GameModel.Ref.CurrentContext.bearer[(int)bearerID].value > 0 ? console.Formatter.Green("Unlocked") : console.Formatter.Red("Locked"));
			logBuilder.Append($" ({m_GameModel.Ref.CurrentContext.bearer[(int)bearerID].value})");
			logBuilder.Append(" | ");
			// Met status is read from the compendium view model, not from the context that
			// SetBearerMet writes to.
			logBuilder.Append(m_CompendiumVM.Ref.HasMetBearer(bearerID) ? console.Formatter.Green("Met") : console.Formatter.Red("Not Met"));

			console.Print(logBuilder.ToString());
		}

		private void SetBearerMet(BearerType bearerID, bool isMet)
		{
			m_GameModel.Ref.CurrentContext.SetBearerMet(bearerID, isMet);
		}

		private void SetBearerAvailable(BearerType bearerID, int value)
		{
			// Writes directly into the context's bearer array at the enum's integer value.
			m_GameModel.Ref.CurrentContext.bearer[(int)bearerID].value = value;
		}
	}
}
