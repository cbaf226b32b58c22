/*
 * Console command "songpuzzle" for inspecting and unlocking song puzzles while testing. "ids"
 * lists the distinct puzzle types in the game model's song puzzle data, and "available" lists the
 * slots of CurrentGame.SongPuzzleState that are above zero. "reveal" and "revealall" unlock
 * puzzles by marking one randomly chosen answer of each selected puzzle as met, either a death in
 * DeathsMet or a deed in ObjectivesState. They then ask the game model to recompute which puzzles
 * are available. The component registers with the console in Start and unregisters in OnDestroy.
 */
using System.Linq;
using Scaffold;
using Scaffold.Console;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class SongPuzzleCommand : MonoBehaviour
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

        public static string CommandId        => "songpuzzle";
        public static string HelpDescription  => "Commands for testing song puzzles";

        public static string HelpUsage =>
            UsageFormatter.Usage(new[]
                                 {
                                     UsageFormatter.Line(CommandId, "ids", "List all song IDs"),
                                     UsageFormatter.Line(CommandId, "available", "List all available song ids"),
                                     UsageFormatter.Line(CommandId, "reveal <songPuzzleID>", "Reveal song puzzle with ID"),
                                     UsageFormatter.Line(CommandId, "revealall", "Reveal all song puzzles"),
                                 });

        public bool Execute(IConsoleManager console, Command command)
        {
            if (m_GameModel.Ref == null)
            {
                console.Error("No game model");
                return false;
            }

            // Any other first parameter prints usage and returns true.
            return command.GetParameter(0) switch
                   {
                       "ids" => ExecuteIDs(console, command),
                       "available" => ExecuteAvailable(console, command),
                       "reveal" => ExecuteRevealID(console, command),
                       "revealall" => ExecuteRevealAll(console, command),
                       _ => ShowUsage(console, false),
                   };
        }

        private static bool ShowUsage(IConsoleManager console, bool isError)
        {
            console.Print(HelpUsage);
            return !isError;
        }


        private bool ExecuteIDs(IConsoleManager console, Command command)
        {
            // Distinct collapses data rows that share a type, so each type prints once.
            foreach (var songPuzzleType in m_GameModel.Ref.SongPuzzleData.type.Distinct().ToArray())
            {
                // Skips SongPuzzleType.all and the zero value, so neither appears in the list.
                if (songPuzzleType != SongPuzzleType.all && (int)songPuzzleType != 0)
                {
                    console.Print($"{songPuzzleType.ToString()} - ({(int)songPuzzleType})");
                }
            }

            console.Print("----");
            return true;
        }

        private bool ExecuteAvailable(IConsoleManager console, Command command)
        {
            // Each index is cast to SongPuzzleType for display, and any entry above zero counts as
            // available.
            for (int i = 0; i < m_GameModel.Ref.CurrentGame.SongPuzzleState.Length; i++)
            {
                if (m_GameModel.Ref.CurrentGame.SongPuzzleState[i] > 0)
                {
                    console.Print($"{(SongPuzzleType)i} - ({i})");
                }
            }

            // All returns true on an empty array, so a game with no song puzzle state also prints
            // NONE AVAILABLE.
            if (m_GameModel.Ref.CurrentGame.SongPuzzleState.All(e => e==0))
            {
                console.Print("NONE AVAILABLE");
            }
            
            return true;
        }

        private bool ExecuteRevealAll(IConsoleManager console, Command command)
        {
            // Walks every data row, skipping rows flagged invalid or with an empty answer list.
            for (int i = 0; i < m_GameModel.Ref.SongPuzzleData.valid.Length; i++)
            {
                if (m_GameModel.Ref.SongPuzzleData.valid[i] == false) continue;
                var answerValues = m_GameModel.Ref.SongPuzzleData.answer[i].values;
                if (answerValues.Length <= 0) continue;
                
                // Only one random answer per puzzle is marked, so repeated runs may mark different
                // deaths or deeds; answer types other than Death and Deed fall through the switch
                // without a change.
                var answer = answerValues.RandomElement();

                switch (answer.type)
                {
                    case AnswerType.Death:
                        m_GameModel.Ref.CurrentGame.DeathsMet[answer.id] = true;
                        break;
                    case AnswerType.Deed:
                        m_GameModel.Ref.CurrentGame.ObjectivesState[answer.id] = 1;
                        break;
                }
            }

            // Called once after all rows are processed, so the recompute sees every flag set in
            // the loop.
            m_GameModel.Ref.DetermineAvailableSongPuzzles();
            console.Print($"All song puzzles now available");
            return true;
        }
        

        private bool ExecuteRevealID(IConsoleManager console, Command command)
        {
            if (!command.TryGetIntParameter(1, out int songPuzzleID))
            {
                console.Error("Invalid songpuzzleID - Could not parse nodeId to int");
                return false;   
            }
            
            // If no row has this type, the loop marks nothing and the command still returns true.
            console.Print($"Making '{(SongPuzzleType)songPuzzleID}' available");

            // Rows are matched by type alone, and each matching row gets its own random answer
            // marked; for example, two rows of type 7 can mark two answers.
            for (int i = 0; i < m_GameModel.Ref.SongPuzzleData.valid.Length; i++)
            {
                if ((int)m_GameModel.Ref.SongPuzzleData.type[i] != songPuzzleID) continue;
                
                var answerValues = m_GameModel.Ref.SongPuzzleData.answer[i].values;
                if (answerValues.Length <= 0) continue;
                
                var answer = answerValues.RandomElement();

                switch (answer.type)
                {
                    case AnswerType.Death:
                        m_GameModel.Ref.CurrentGame.DeathsMet[answer.id] = true;
                        break;
                    case AnswerType.Deed:
                        m_GameModel.Ref.CurrentGame.ObjectivesState[answer.id] = 1;
                        break;
                }
            }

            m_GameModel.Ref.DetermineAvailableSongPuzzles();
            return true;
        }
    }
}
