/*
 * Console command "victories" that lists or changes which combats count as won. The win state is
 * kept as flags in CurrentGame.CombatWins, indexed by BearerType value. The compendium view model
 * supplies the combat list used by "list" and by the "all" form of won and reset. A single combat
 * can also be named by its integer value or its BearerType name. Each change is printed right
 * after it is made, green when won and red when not.
 */
using System.Collections.Generic;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class VictoriesCommand : MonoBehaviour
    {
        private ServiceRef<IGameModel> m_GameModel;
        /// <summary>
        /// Source of the combat list for "list" and for the "all" forms.
        /// </summary>
        private ServiceRef<CompendiumViewModel> m_CompendiumVM;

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

        public static string CommandId => "victories";
        public static string HelpDescription => "Unlock victories.";

        public static string HelpUsage =>
            UsageFormatter.Usage(new[]
                {
                    UsageFormatter.Line(CommandId, "list", "Lists the status of all victories."),
                    UsageFormatter.Line(CommandId, "won (<bearerID> | <index> | all)", "Set a combat as having been won."),
                    UsageFormatter.Line(CommandId, "reset (<bearerID> | <index> | all)", "Set a combat to not won."),
                });

        public bool Execute(IConsoleManager console, Command command)
        {
            // Execute requires the compendium view model, because it supplies the combat list.
            if (m_CompendiumVM.Ref == null)
            {
                console.Error("No compendium view model");
                return false;
            }

            // Unrecognised subcommands print usage and return true.
            return command.GetParameter(0) switch
            {
                "list" => ExecuteList(console, command),
                "won" => ExecuteWon(console, command),
                "reset" => ExecuteReset(console, command),
                _ => ShowUsage(console, false),
            };
        }

        private static bool ShowUsage(IConsoleManager console, bool isError)
        {
            console.Print(HelpUsage);
            return !isError;
        }


        private bool ExecuteList(IConsoleManager console, Command command)
        {
            foreach(var combat in GetCombats())
            {
                PrintVictory(console, combat);
            }

            return false;
        }

        private bool ExecuteWon(IConsoleManager console, Command command)
        {
            // The literal "all" is tested first, then an integer, then a BearerType name, so
            // numeric text always selects a combat by raw enum value.
            if (command.GetParameter(1) == "all")
            {
                foreach (var combat in GetCombats())
                {
                    SetVictoryWon(combat, true);
                    PrintVictory(console, combat);
                }

                return true;
            }
            else if (command.TryGetIntParameter(1, out int bearerID))
            {
                // The integer is cast directly, so "won 4" sets CombatWins[4] whether or not the
                // compendium lists that combat.
                var combat = (BearerType)bearerID;
                SetVictoryWon(combat, true);
                PrintVictory(console, combat);
                return true;
            }
            else if (System.Enum.TryParse<BearerType>(command.GetParameter(1), out var combatType))
            {
                SetVictoryWon(combatType, true);
                PrintVictory(console, combatType);
                return true;
            }

            // Reached when the argument matches none of the three forms.
            console.Error("Unknown BearerID: " + command.GetParameter(1));
            return false;
        }

        /// <summary>
        /// Mirrors ExecuteWon but writes false instead of true.
        /// </summary>
        private bool ExecuteReset(IConsoleManager console, Command command)
        {
            if (command.GetParameter(1) == "all")
            {
                foreach (var combat in GetCombats())
                {
                    SetVictoryWon(combat, false);
                    PrintVictory(console, combat);
                }

                return true;
            }
            else if (command.TryGetIntParameter(1, out int bearerID))
            {
                var combat = (BearerType)bearerID;
                SetVictoryWon(combat, false);
                PrintVictory(console, combat);
                return true;
            }
            else if (System.Enum.TryParse<BearerType>(command.GetParameter(1), out var combatType))
            {
                SetVictoryWon(combatType,false);
                PrintVictory(console, combatType);
                return true;
            }

            console.Error("Unknown BearerID: " + command.GetParameter(1));
            return false;
        }

        /// <summary>
        /// The fights that exist, as the compendium lists their victories, so "all" touches only
        /// those slots.
        /// </summary>
        private IEnumerable<BearerType> GetCombats()
        {
            return m_CompendiumVM.Ref.GetCombats();
        }

        /// <summary>
        /// The flag is read at print time, so printing after SetVictoryWon shows the new state.
        /// </summary>
        private void PrintVictory(IConsoleManager console, BearerType bearerID)
        {
            console.Print(m_GameModel.Ref.CurrentGame.CombatWins[(int)bearerID]
                ? console.Formatter.Green($"#{(int)bearerID}: {bearerID}")
                : console.Formatter.Red($"#{(int)bearerID}: {bearerID}"));
        }

        /// <summary>
        /// Every won and reset path, whether for "all" or a single id, ends here and writes the
        /// flag at the enum's integer value.
        /// </summary>
        private void SetVictoryWon(BearerType bearerID, bool isWon)
        {
            m_GameModel.Ref.CurrentGame.CombatWins[(int)bearerID] = isWon;
        }
    }
}
