/*
 * Registers a "deedeffect" console command that lists deeds from the game model's objective data
 * and adds or removes their effects through the deed effect manager. A deed is identified by its
 * position in the objective arrays, and the valid flags, uids and localised titles are all looked
 * up with that same index. Add and remove accept either an integer index or a string. The string
 * matches a deed's uid exactly or its localised title ignoring case, and both paths end in
 * PerformAdd or PerformRemove, which print a success or error line. Removeall walks the valid,
 * active deeds and reports how many removals succeeded.
 */
using Scaffold;
using Scaffold.Console;
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Console command that allows to add/remove deed effects
	/// </summary>
	public class DeedEffectCommand : MonoBehaviour
	{
		// --------[ CONSTANTS ]--------

		/// <summary>
		/// The name of the command.
		/// </summary>
		public static string CommandId { get { return "deedeffect"; } }

		/// <summary>
		/// Description of the command to use when sorting and showing helps.
		/// </summary>
		public static string HelpDescription { get { return "Add/remove a deed effect"; } }

		/// <summary>
		/// Detailed description of how to use the command to show when on 'help {CommandId}'.
		/// </summary>
		public static string HelpUsage
		{
			get
			{
				return UsageFormatter.Usage(
					UsageFormatter.Line(CommandId, "ids", "See all available deeds to try."),
					UsageFormatter.Line(CommandId, "add <deedId>", "Applies a deed to the run"),
					UsageFormatter.Line(CommandId, "remove <deedId>", "Removes a deed from the run"), 
					UsageFormatter.Line(CommandId, "removeall", "Removes all active deeds from the run")
				);
			}
		}

		// --------[ FIELDS ]--------

		[SerializeField] private ServiceRef<IGameModel> m_GameModel = default;
		/// <summary>
		/// Used to test, add and remove effects by objective index, and dereferenced without a null
		/// check by every subcommand except usage.
		/// </summary>
		[SerializeField] private ServiceRef<DeedEffectManager> m_DeedEffectManager;
		/// <summary>
		/// The only source of deed titles. If it is missing, GetDeedTitle yields null, titles print
		/// empty and title matching never succeeds.
		/// </summary>
		[SerializeField] private ServiceRef<LocalisationManager> m_LocalisationManager;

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
			// Only the game model is checked; the deed effect manager is assumed present.
			if (m_GameModel.Ref == null)
			{
				console.Error("No game model");
				return false;
			}

			string subcommand = command.GetParameter(0);
			switch (subcommand)
			{
				case "ids":
					return ShowDeeds(console, command);
				case "add":
					return AddDeedEffect(console, command);
				case "remove":
					return RemoveDeedEffect(console, command);
				case "removeall":
					return RemoveAllDeedEffects(console, command);
				default:
					// An unknown or missing subcommand prints usage and returns true, since
					// isError is false.
					return ShowUsage(console, isError: false);
			}
		}
		
		private static bool ShowUsage(IConsoleManager console, bool isError)
		{
			console.Print(HelpUsage);

			return !isError;
		}

		private bool ShowDeeds(IConsoleManager console, Command command)
		{
			var formatter = console.Formatter;
			var objectiveData = m_GameModel.Ref.ObjectiveData;
			// The length of valid bounds the index range, and uid is read at the same indices.
			for (int i = 0; i < objectiveData.valid.Length; i++)
			{
				if (!objectiveData.valid[i])
				{
					continue;
				}

				string deedID = GetDeedID(i);
				string deedTitle = GetDeedTitle(i);

				string deedString = $"{i}: {deedID} [{deedTitle}]";
				// Active deeds are highlighted in green. For example, "4: <uid> [<title>]" appears
				// in green if index 4 has an active effect.
				if (IsDeedActive(i))
				{
					deedString = formatter.Green(deedString);
				}
				
				console.Print(deedString);
			}

			return true;
		}

		private bool AddDeedEffect(IConsoleManager console, Command command)
		{
			var formatter = console.Formatter;
			// A numeric parameter is used directly as the objective index, without the valid check
			// that name lookup applies.
			if (command.TryGetIntParameter(1, out int index))
			{
				return PerformAdd(console, index);
			}

			if (command.TryGetStringParameter(1, out string deedID))
			{
				var objectiveData = m_GameModel.Ref.ObjectiveData;
				for (int i = 0; i < objectiveData.valid.Length; i++)
				{
					if (!objectiveData.valid[i])
					{
						continue;
					}

					string testID = objectiveData.uid[i];
					string testTitle = GetDeedTitle(i);

					// The uid comparison is ordinal and case-sensitive, while the title comparison
					// ignores case. The first valid index that matches wins.
					if (deedID == testID || string.Equals(deedID, testTitle, StringComparison.InvariantCultureIgnoreCase))
					{
						return PerformAdd(console, i);
					}
				}
				
				console.Print(formatter.Error("Unknown deed effect: " + deedID));
				return false;
			}
			
			// Reached when parameter 1 cannot be read as a string; usage is printed and false
			// returned.
			return ShowUsage(console, isError: true);
		}

		private bool RemoveDeedEffect(IConsoleManager console, Command command)
		{
			var formatter = console.Formatter;
			if (command.TryGetIntParameter(1, out int index))
			{
				return PerformRemove(console, index);
			}

			if (command.TryGetStringParameter(1, out string deedID))
			{
				// FindDeed applies the same uid-then-title matching as the loop in AddDeedEffect
				// and returns -1 when nothing matches.
				index = FindDeed(deedID);
				if (index >= 0)
				{
					return PerformRemove(console, index);
				}
				
				console.Print(formatter.Error("Unknown deed effect: " + deedID));
				return false;
			}
			
			return ShowUsage(console, isError: true);
		}
		
		private bool RemoveAllDeedEffects(IConsoleManager console, Command command)
		{
			var formatter = console.Formatter;

			var objectiveData = m_GameModel.Ref.ObjectiveData;
			int count = 0;
			for (int i = 0; i < objectiveData.valid.Length; i++)
			{
				// Only valid, currently active deeds are attempted. The count rises only when
				// Remove reports success, so three active deeds with one failed removal prints "2
				// deed effects removed".
				if (objectiveData.valid[i] && IsDeedActive(i))
				{
					if (m_DeedEffectManager.Ref.Remove(i))
					{
						string deedID = GetDeedID(i);
						string deedTitle = GetDeedTitle(i);

						console.Print(formatter.Success($"Removed deed effect: #{i}: {deedID}: {deedTitle}"));
						count++;
					}
				}
			}

			console.Print(formatter.Success($"{count} deed effects removed"));
			return true;
		}
		
		private string GetDeedID(int index)
		{
			var objectiveData = m_GameModel.Ref.ObjectiveData;
			return objectiveData.uid[index];
		}
		
		private string GetDeedTitle(int index)
		{
			// Both the localisation manager and its returned data are null-propagated, so a
			// missing entry gives a null title rather than an exception.
			var deedData = m_LocalisationManager.Ref?.GetObjectiveLoc(index);
			return deedData?.GetTitle();
		}
		
		private bool IsDeedActive(int index)
		{
			// Only the boolean is used; the out value from Has is discarded.
			return m_DeedEffectManager.Ref.Has(index, out _);
		}
		
		private int FindDeed(string deedID)
		{
			var objectiveData = m_GameModel.Ref.ObjectiveData;
			for (int i = 0; i < objectiveData.valid.Length; i++)
			{
				if (!objectiveData.valid[i])
				{
					continue;
				}

				// An exact uid hit returns before the localised title is fetched.
				if (deedID == objectiveData.uid[i])
				{
					return i;
				}
				
				string deedTitle = GetDeedTitle(i);
				if (string.Equals(deedID, deedTitle, StringComparison.InvariantCultureIgnoreCase))
				{
					return i;
				}
			}

			// -1 signals no match to RemoveDeedEffect.
			return -1;
		}
		
		private bool PerformAdd(IConsoleManager console, int index)
		{
			var formatter = console.Formatter;

			// The ID and title are fetched before TryAdd, so the same text appears in both the
			// success and the failure message.
			string deedID = GetDeedID(index);
			string deedTitle = GetDeedTitle(index);

			if (m_DeedEffectManager.Ref.TryAdd(index))
			{
				console.Print(formatter.Success($"Added deed effect: #{index}: {deedID}: {deedTitle}"));
				return true;
			}
			
			console.Print(formatter.Error($"Failed to add deed effect: #{index}: {deedID}: {deedTitle}"));
			return false;
		}
		
		private bool PerformRemove(IConsoleManager console, int index)
		{
			var formatter = console.Formatter;

			string deedID = GetDeedID(index);
			string deedTitle = GetDeedTitle(index);

			// Success and failure are decided solely by the manager's Remove result, and the
			// method returns that same outcome.
			if (m_DeedEffectManager.Ref.Remove(index))
			{
				console.Print(formatter.Success($"Removed deed effect: #{index}: {deedID}: {deedTitle}"));
				return true;
			}
			
			console.Print(formatter.Error($"Failed to remove deed effect: #{index}: {deedID}: {deedTitle}"));
			return false;
		}
	}
}
