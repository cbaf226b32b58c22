/*
 * Plays the game unattended and records each run to CSV files. Awake registers the component as a
 * service, turns the directive text assets into fixed yes/no answers per node, and seeds Unity's
 * random generator. After a one-second delay, Start hooks the no-nodes and achievement events and
 * starts a session. Each game resets the game state, reboots the app and runs a coroutine that
 * handles one app state per frame until ContinueLoop stops it. Errors, running out of nodes,
 * unhandled states and the normal loop end all go through Restart, which ends the game, counts it
 * and starts the next one. EndRun writes that game's CSV files and clears the data store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentafen.Reigns.Jalnenor.Combat;
using ReignsCore;
using ReignsCore.DoD;
using Scaffold;
using Scaffold.Achievements;
using Scaffold.SaveSlots;
using UnityEngine;
using Debug = Scaffold.Debug;
using Random = UnityEngine.Random;

namespace Fentafen.Reigns.Jalnenor.Automation
{
    public class AutomatedTesting : MonoBehaviour
    {


        [SerializeField]
        bool m_OpenResultsAfterComplete = true;
        [SerializeField]
        int m_NumGamesToPlay = 1;

        [SerializeField]
        private List<TextAsset> m_RawDirectives;
        /// <summary>
        /// Indexed by node index: 0 means no directive, 1 forces yes and -1 forces no.
        /// ParseDirectives replaces this array in Awake.
        /// </summary>
        int[] m_Directives = new int[ReignsConstants.nodeCount];

        /// <summary>
        /// Only values above 0 are used as the seed. Zero or the default of -1 pick a random seed
        /// in Awake.
        /// </summary>
        [SerializeField]
        int m_Seed = -1;

        [Tooltip("Affect the choice selection, 1 is always yes, -1 is always no and 0 is Random"), Range(-1, 1), SerializeField]
        float m_DecisionBias;
        [Tooltip("UNVERIFIED/WIP: If current node has been seen before, choose the other option that previously chosen.")]
        [SerializeField]

        bool m_SmartExplore;


        /// <summary>
        /// True while Services can return a registered instance, which holds from Awake until
        /// OnDestroy unregisters it.
        /// </summary>
        public static bool IsRunning => Services.Get<AutomatedTesting>(false) != null;

        [SerializeField]
        bool m_UntilEnd;

        /// <summary>
        /// The default of -1 turns off the day limit in ContinueLoop.
        /// </summary>
        [SerializeField]
        int m_UntilTotalDays = -1;
        /// <summary>
        /// Compared with the number of reigns finished in the current game. The default of -1 stops
        /// the loop on its first check unless an earlier check in ContinueLoop keeps it going.
        /// </summary>
        [SerializeField]
        int m_UntilDeathCount = -1;

        ServiceRef<ISaveSlotsManager> m_SaveSlotsManager;
        ServiceRef<IAppManager> m_AppManager;
        ServiceRef<IGameModel> m_GameModel;
        ServiceRef<NodeManager> m_NodeManager;
        ServiceRef<OrientationViewModel> m_OrientationVM;
        ServiceRef<ObjectiveSelectionViewModel> m_ObjectiveSelectionVM;

        AutomatedTestDataStore m_DataStore;
        /// <summary>
        /// Last answer given at each node (1 yes, -1 no, 0 never answered), read by smart
        /// exploration. Only HandleNarrative writes to it and nothing clears it, so alternation
        /// carries over from one game to the next within a session.
        /// </summary>
        readonly int[] m_PreviousDecision = new int[ReignsConstants.nodeCount];
        Coroutine m_RunCoroutine;
        int m_GameCount;
        int m_CurrentSeed;
        string m_FolderName;

        [SerializeField]
        bool m_IncludeAvailableNodes;
        [SerializeField]
        bool m_IncludeLinkData;

        /// <summary>
        /// Reset at the start of each game and incremented once per recorded narrative decision.
        /// </summary>
        int m_DecisionsMade;

        void Awake()
        {
            Services.Register(this);

            ParseDirectives();
            bool initSeed = m_Seed > 0;
            // The integer overload of Random.Range excludes its upper bound, so a generated seed
            // lies between 1 and int.MaxValue - 1. It is never 0, so a generated seed would also
            // pass the `m_Seed > 0` check if it were reused as m_Seed.
            m_CurrentSeed = initSeed ? m_Seed : UnityEngine.Random.Range(1, int.MaxValue);
            UnityEngine.Random.InitState(m_CurrentSeed);
        }

        IEnumerator Start()
        {
            // Waits one second before any hooks or the first game start.
            yield return new WaitForSeconds(1f);
            NodeManager.OnNoNodes += NodeManager_NoNodes;
            if (Services.Get<IAchievementsManager>(false) is {} achievementsManager)
            {
                achievementsManager.AchievementChanged += AchievementsManager_AchievementChanged;
            }
            // One folder per session, named by start time. Every game's CSV files for the session
            // go into it.
            m_FolderName = Path.Combine(Application.persistentDataPath, "Tests",GetTimestamp());
            StartTestSession();
        }
        private void OnDestroy()
        {
            Services.Unregister(this);
            NodeManager.OnNoNodes -= NodeManager_NoNodes;
            if (Services.Get<IAchievementsManager>(false) is {} achievementsManager)
            {
                achievementsManager.AchievementChanged -= AchievementsManager_AchievementChanged;
            }
        }

        void OnApplicationQuit()
        {
            // A non-null store means a game's data has not been written yet, so quitting still
            // saves it under this outcome.
            if (m_DataStore != null)
            {
                EndRun("Closed By User");
            }
        }


        void ParseDirectives()
        {
            m_Directives = new int[ReignsConstants.nodeCount];
            foreach (var asset in m_RawDirectives)
            {
                string[] lines = asset.text.Split('\n');
                foreach (string line in lines)
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0)
                        continue;
                    bool forceYes = trimmed.EndsWith("+");
                    int nodeIndex;
                    string key = trimmed;
                    // Every non-empty line must end in a one-character marker: "+" sets the node
                    // to always yes, anything else to always no. The number before it is the node
                    // index, so "42+" forces yes on node 42. If the parse fails, nodeIndex is 0 and node
                    // 0 gets the directive.
                    int.TryParse(key.Substring(0, key.Length - 1), out nodeIndex);
                    // A non-zero entry means an earlier line, possibly from another asset, already
                    // set this node. The later line wins.
                    if (m_Directives[nodeIndex] != 0)
                    {
                        Log.Warning("There are conflicting directives caused by " + asset.name + " and a previous directive. Value will be overwritten by new directive");
                    }
                    m_Directives[nodeIndex] = forceYes ? 1 : -1;
                }
            }
        }

        /// <summary>
        /// Stops the running game coroutine before starting another so that two games never drive
        /// the app at once. Removing the log handler here matters because PlayGame_Coroutine adds
        /// it again for the next game.
        /// </summary>
        void Restart(string outcome)
        {
            if (m_RunCoroutine != null)
            {
                StopCoroutine(m_RunCoroutine);
                m_RunCoroutine = null;
            }
            Application.logMessageReceived -= Application_LogMessageReceived;
            m_DataStore?.CloseCurrentReign(outcome);
            // The count rises before StartTestSession checks it, so file names are 1-based. With
            // m_NumGamesToPlay = 2, the first Restart sets the count to 1, writes Game_1 files and
            // starts game two. The second Restart sets it to 2, writes Game_2 files and starts
            // nothing.
            m_GameCount++;
            StartTestSession(outcome);
        }

        void StartTestSession(string outcome="")
        {
            // Turns on full logging with all stack traces for the games. The else branch restores
            // the default log config once all games have been played.
            Debug.Assert.SuppressDialogs = true;
            Log.IsEnabled = true;
            Log.IsToUnityConsoleEnabled = true;
            Log.IsToLogEntriesEnabled = true;
            Log.IsToFileEnabled = true;
            Log.StackTraceLevel = Log.StackTraceLevels.All;

            if (m_GameCount < m_NumGamesToPlay)
            {
                // The first game has nothing to save yet. Later calls write the previous game's
                // files before the app is rebooted.
                if(m_GameCount > 0)
                {
                    EndRun(string.IsNullOrEmpty(outcome) ? "Test Session Completed" : outcome);
                }
                GameModel.CurrentGame = new GameState();
                AppManager.Reboot();
                m_RunCoroutine = StartCoroutine(PlayGame_Coroutine());
            }
            else
            {
                Log.IsEnabled = true;
                Log.SetConfig(Log.Config.Default);
                // Only the call that reaches exactly the requested count writes the last game. Any
                // later Restart finds the count above it and writes nothing.
                if (m_GameCount == m_NumGamesToPlay)
                {
                    EndRun(string.IsNullOrEmpty(outcome) ? "Test Session Completed" : outcome);
                }
            }
        }

        void EndRun(string outcome)
        {
            if(m_DataStore == null)
            {
                Log.Error("DataStore was not initialised. No file saved.");
                return;
            }
            m_DataStore.CloseCurrentReign(outcome);
            // Spaces become underscores for the file name, so "Test session complete" gives
            // Game_1_Test_session_complete_Steps.csv.
            outcome = outcome.Replace(' ', '_');


            string fileName = $"Game_{m_GameCount}_{outcome}";
            WriteToFile(m_FolderName, fileName + "_Steps.csv", m_DataStore.ToStepsCsv());
            WriteToFile(m_FolderName, fileName + "_DeathSteps.csv", m_DataStore.ToStepsCsv(true));
            WriteToFile(m_FolderName, fileName + "_Stats.csv", m_DataStore.ToStatsCsv());
            WriteToFile(m_FolderName, fileName + "_Nodes.csv", m_DataStore.ToNodesCsv());
            WriteToFile(m_FolderName, fileName + "_Bearers.csv", m_DataStore.ToBearersCsv());
            WriteToFile(m_FolderName, fileName + "_Deeds.csv", m_DataStore.ToDeedsCsv());
            WriteToFile(m_FolderName, fileName + "_Combats.csv", m_DataStore.ToCombatsCsv());
            WriteToFile(m_FolderName, fileName + "_CustomVars.csv", m_DataStore.ToCustomVarsCsv());
            // Clearing the store makes the next PlayGame_Coroutine create a new one. It also stops
            // OnApplicationQuit from writing this game again.
            m_DataStore = null;
        }


        bool GetChoice()
        {
            // Gives a value in [-1, 1). With bias b the answer is yes when the value exceeds -b. So
            // a bias of 1 almost always says yes, -1 never does, and 0.5 says yes about three
            // quarters of the time.
            float choiceValue = Random.Range(-1, 1f);
            choiceValue += m_DecisionBias;

            if (m_SmartExplore)
            {
                int curNode = GameModel.CurrentNodeIndex;
                // Smart exploration overrides the bias whenever the node has been answered before:
                // it returns the opposite of the last answer and ignores choiceValue.
                switch (m_PreviousDecision[curNode])
                {
                    case 0: return choiceValue > 0;
                    case  1:
                        return false;
                    case -1:
                        return true;
                }
            }


            return choiceValue > 0;
        }

        /// <summary>
        /// The checks run in order: m_UntilEnd alone decides if set. Otherwise, with a day limit
        /// set, the loop continues while total days are below that limit. Past both checks, the loop
        /// continues while the reign count is below m_UntilDeathCount. With the default of -1 that
        /// check fails at once.
        /// </summary>
        bool ContinueLoop(bool reachedEnd, int loopCount)
        {
            if (m_UntilEnd)
            {
                return !reachedEnd;
            }
            else if(m_UntilTotalDays > 0)
            {
                if(GameModel.CurrentContext.GetTimeValue(TimeType.totaldays) < m_UntilTotalDays)
                {
                    return true;
                }
            }

            return loopCount < m_UntilDeathCount;
        }

        static string GetTimestamp()
        {

            // The format uses only hyphens and underscores between fields, so the result is valid
            // in folder and file names on common file systems.
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.ToLocalTime();
            return dateTime.ToString("yyyy-MM-dd_HH-mm-ss");
        }

        static bool WriteToFile(string directory, string filename, string data)
        {
            // Creating the directory happens outside the try, so any exception it throws is not
            // caught here. Only a failed write is logged and returns false.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string path = Path.Combine(directory, filename);
            try
            {
                File.WriteAllText(path, data);
                return true;
            }
            catch(Exception e)
            {
                Log.Error($"Failed to write to {path} with exception {e}");
                return false;
            }
        }

        IEnumerator PlayGame_Coroutine()
        {
            // A new store is created with the session timestamp, bias and seed. It records every
            // step until EndRun writes it out.
            if(m_DataStore == null)
            {
                m_DataStore = new AutomatedTestDataStore(GetTimestamp(), m_DecisionBias, m_CurrentSeed);
            }
            else
            {
                m_DataStore.StartNewReign();
            }

            yield return new WaitForEndOfFrame();

            // Errors, exceptions and asserts are captured only while a game runs. Each one ends
            // the game through Restart.
            Application.logMessageReceived += Application_LogMessageReceived;

            yield return new WaitForEndOfFrame();

            m_DecisionsMade = 0;

            bool reachedEnd = false;
            int loopCount = 0;

            // Each pass handles the current app state once and then yields a frame. State changes
            // made by the handlers are therefore seen on the next pass.
            while (ContinueLoop(reachedEnd, loopCount))
            {

                switch (AppManager.CurrentState)
                {
                    case AppStates.Splash:
                        // Splash and Combat wait until the end of the frame before acting. The
                        // other states act as soon as they are seen.
                        yield return new WaitForEndOfFrame();
                        HandleSplash();
                        break;
                    case AppStates.Title:
                        HandleTitle();
                        break;
                    case AppStates.Combat:
                        yield return new WaitForEndOfFrame();
                        HandleCombat();
                        break;
                    case AppStates.Narrative:
                        HandleNarrative();
                        break;
                    case AppStates.InterReign:
                        loopCount = HandleInterReign(loopCount);
                        break;
                    case AppStates.Ending:
                        // Only ends the loop when m_UntilEnd is set, since the other ContinueLoop
                        // checks ignore this flag.
                        reachedEnd = true;
                        break;
                    case AppStates.Orientation:
                        OrientationVM.NewReignTriggered();
                        break;
                    case AppStates.StartSelection:
                        ObjectiveSelectionVM.ObjectivesSelected();
                        break;
                    case AppStates.None:
                    case AppStates.UnlockSelection:
                    case AppStates.SongMap:
                    case AppStates.SongPuzzle:
                        // These states have no handler, so the game is ended and the next one
                        // started.
                        Log.Warning($"Automation is in {AppManager.CurrentState} state. It hasn't been implemented yet. Exiting...");
                        UnhandledState();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                yield return null;
            }
            // Reached only when ContinueLoop returns false, which ends this game with this
            // outcome.
            Restart("Test session complete");
        }
        void HandleSplash()
        {
            Services.Get<SplashScreenViewModel>().Complete();
        }

        void HandleTitle()
        {
            // Always starts a new game with argument 0.
            Services.Get<TitleViewModel>().CreateNewGame(0);
        }

        int HandleInterReign(int loopCount)
        {
            int nodeIndex = GameModel.CurrentNodeIndex;
            // The death type is the position of the current node in DeathData.nodeIndex. If the
            // node is at position 3, the type is (DeathType)3. If the node is absent, IndexOf
            // gives -1 and that value is cast.
            var deathType = (DeathType)Array.IndexOf(GameModel.DeathData.nodeIndex, nodeIndex);

            // Log the death
            var step = new DataStep(DataStep.Types.Death);
            step.PopulateDeathState(deathType);
            m_DataStore.LogStep(step);

            int[] deedIds = GameModel.CurrentGame.ActiveDeedIDs.ToArray();
            // ElementAtOrDefault gives 0 for a missing entry, so fewer than three active deeds
            // leave the rest as ObjectiveType 0.
            ObjectiveType deed1ID = (ObjectiveType)deedIds.ElementAtOrDefault(0);
            ObjectiveType deed2ID = (ObjectiveType)deedIds.ElementAtOrDefault(1);
            ObjectiveType deed3ID = (ObjectiveType)deedIds.ElementAtOrDefault(2);

            var interReignVM = Services.Get<InterReignViewModel>();

            // Steps the inter-reign screen until it reports Complete so that RunScore and
            // RunMultiplier can be read before leaving.
            while (interReignVM.CurrentState != InterReignState.Complete)
            {
                interReignVM.Continue();
            }
            int score = interReignVM.RunScore;
            float multiplier = interReignVM.RunMultiplier;

            int length = GameModel.CurrentGame.LastPopulatedLegacy.ReignLength;
            int totalDays = GameModel.CurrentContext.GetCustomVarValue(CustomType.IN_CUSTOMTYPE_TOTALDAYS);
            var interReignStep = new DataStep(DataStep.Types.InterReign);
            interReignStep.PopulateInterReign(GameModel,deed1ID,deed2ID,deed3ID, length,  GameModel.CurrentContext.NumBearersMet, score, multiplier, totalDays);
            m_DataStore.LogStep(interReignStep);


            // Continue past InterReign
            interReignVM.Continue();

            // After 35 or more total days, the sanctuary custom variable is set to 1 before the
            // next reign begins.
            if(totalDays >= 35)
            {
                GameModel.CurrentContext.SetCustomVarValue(CustomType.IN_CUSTOMTYPE_SANCTUARYTAKEN, 1);
            }

            // Returns the count of finished reigns, which ContinueLoop compares with
            // m_UntilDeathCount.
            return ++loopCount;
        }

        void HandleSongTransition()
        {
        }
        void HandleCombat()
        {
            MinigameManager minigame = Services.Get<MinigameManager>();

            var step = new DataStep(DataStep.Types.Combat);
            // If there is no minigame or no settings, the default id is logged. The minigame is
            // then exited at once, so combat is never actually played.
            step.PopulateCombatState(minigame?.Settings?.Id ?? default);
            m_DataStore.LogStep(step);

            minigame?.ExitMinigame();
        }


        void HandleNarrative()
        {
            if (GameModel.CurrentNodeIndex == -1) {
                Log.Warning("Node is -1");
                return;
            }
            // Node indices must be below ReignsConstants.nodeCount, the length of m_Directives. A
            // non-zero directive decides the answer, and only 0 falls through to GetChoice.
            int directiveValue = m_Directives[GameModel.CurrentNodeIndex];
            bool pickYes = directiveValue switch {
                > 0 => true,
                < 0 => false,
                _ => GetChoice()
            };
            string linkInfo = "";
            // linkInfo stays empty whatever this flag is. The flag only produces a one-time
            // warning.
            if (m_IncludeLinkData)
            {
                Log.WarningOnce("includeLinkData needs to be re-implemented after DoD refactor ");
            }

            // While narration is running, the answer advances the story without being logged,
            // counted or stored for smart exploration.
            if (GameModel.ProcessingNarration)
            {
                GameModel.GetNextNode(pickYes);
                return;
            }
            
            string availableCountData = "";
            if (m_IncludeAvailableNodes)
            {
                // Integrate outcome of current node into Context
                var contextY = new Context(GameModel.CurrentContext);
                // Each branch works on its own copy of the context, so the predictions leave the
                // live game state unchanged.
                contextY = GameModel.IntegrateOutcomes(contextY, NodeManager.nodeData.yes[GameModel.CurrentNodeIndex].values).Item1;
                var yesSelectionInfo = NodeManager.Select(contextY, GameModel.CurrentGame.NodeLocks);


                var contextN = new Context(GameModel.CurrentContext);
                contextN = GameModel.IntegrateOutcomes(contextN, NodeManager.nodeData.no[GameModel.CurrentNodeIndex].values).Item1;
                var noSelectionInfo = NodeManager.Select(contextN, GameModel.CurrentGame.NodeLocks);


                int yesCount = yesSelectionInfo.availableNodes.Count(e => e);
                int noCount = noSelectionInfo.availableNodes.Count(e => e);

                // With 3 nodes available after yes and 5 after no, this gives ", Yes:3, No:5".
                availableCountData = $", {availableCountData}Yes:{yesCount}, No:{noCount}";



                if (m_DataStore == null)
                {
                    UnityEngine.Debug.Log("null datastore");
                    return;
                }

                m_DataStore.LogPoolIDs(yesSelectionInfo.availableNodes);
                m_DataStore.LogPoolIDs(noSelectionInfo.availableNodes);


                // If either answer would leave no playable node, the link elements of both answers
                // are logged and a NoNodes step is recorded. The game then restarts before any
                // choice is applied.
                if (yesCount == 0 || noCount == 0)
                {
                    availableCountData = "";
                    var yesLinkElements = Array.FindAll(NodeManager.nodeData.yes[GameModel.CurrentNodeIndex].values,
                        (e) => e.type == DataElementType.link);
                    if (yesLinkElements.Length > 0)
                    {
                        Log.Warning($"yesLinkElements: {yesLinkElements.Length}");
                        foreach (var entity in yesLinkElements)
                        {
                            Log.Warning($"Link: {entity.uid} ( {entity.value} )");
                        }
                        Log.Warning("-------------------------------------------");
                    }

                    var noLinkElements = Array.FindAll(NodeManager.nodeData.no[GameModel.CurrentNodeIndex].values,
                        (e) => e.type == DataElementType.link);
                    if (noLinkElements.Length > 0)
                    {
                        Log.Warning($"noLinkElements: {noLinkElements.Length}");
                        foreach (var entity in noLinkElements)
                        {
                            Log.Warning($"Link: {entity.uid} ( {entity.value} )");
                        }
                        Log.Warning("-------------------------------------------");
                    }
                    UnityEngine.Debug.Log("HIT SITUATION WHERE NO NODES WAS POSSIBLE!");
                    string description = $"id:{GameModel.CurrentNodeIndex}, deck: NOT IMPLEMENTED, left:{pickYes.ToString()}{availableCountData}{linkInfo}";
                    var step = new DataStep(DataStep.Types.NoNodes){Description = description};
                    m_DataStore.LogStep(step);
                    NodeManager_NoNodes(null);
                    return;
                }
            }


            int curNode = GameModel.CurrentNodeIndex;
            var bearerType = NodeManager.nodeData.bearerType[curNode];
            var bearerVariation = NodeManager.nodeData.bearerVariation[curNode];

            // A node without its own bearer takes the bearer from the current snapshot, if the
            // snapshot has one.
            if (bearerType == BearerType.none && GameModel.CurrentGame.Snapshot != null && GameModel.CurrentGame.Snapshot.bearer != BearerType.none)
            {
                bearerType = GameModel.CurrentGame.Snapshot.bearer;
            }

            var nodeStep = new DataStep(DataStep.Types.Node);
            nodeStep.PopulateNodeState(curNode, bearerType, bearerVariation, pickYes);
            nodeStep.PopulateGameState(GameModel);
            m_DataStore.LogStep(nodeStep);

            m_DataStore.LogNodeID(curNode);
            // Logs the bearer name, or the node's bearer trait when no bearer was found.
            m_DataStore.LogNodeBearer(bearerType == BearerType.none ? NodeManager.nodeData.bearerTrait[curNode].ToString() : bearerType.ToString());
            // Recorded only for decisions that are applied here, so smart exploration knows what
            // this node last got.
            m_PreviousDecision[curNode] = pickYes ? 1 : -1;
            m_DecisionsMade++;
            GameModel.GetNextNode(pickYes);
        }


        void UnhandledState()
        {
            Restart("UnhandledState");
        }

        void Application_LogMessageReceived(string message, string stackTrace, LogType type)
        {
            // Warnings and plain log messages are ignored. Only errors, exceptions and asserts end
            // the game.
            if (type != LogType.Exception && type != LogType.Error && type != LogType.Assert)
                return;
            var step = new DataStep(type == LogType.Assert ? DataStep.Types.Assert : (type == LogType.Exception ? DataStep.Types.Exception : DataStep.Types.Error)) 
                { Description = message };
            this.m_DataStore.LogStep(step);
            // Restart removes this handler, so errors logged before the next game adds it again
            // are not recorded.
            Restart("Error");
        }
        void NodeManager_NoNodes(SelectionResult selectionResult)
        {
            // Bound to the static NodeManager.OnNoNodes event and also called directly by
            // HandleNarrative with null. The argument is never read.
            Restart("RanOutOfNodes");
        }

        void AchievementsManager_AchievementChanged(Achievement achievement, bool isAchieved)
        {
            // Only newly gained achievements are recorded. Losses are skipped.
            if(!isAchieved)
            {
                return;
            }

            var step = new DataStep(DataStep.Types.Achievement){Description = achievement.Id};
            this.m_DataStore.LogStep(step);
        }

        /// <summary>
        /// These properties give access through the stored ServiceRef fields by reading their Ref
        /// property.
        /// </summary>
        ISaveSlotsManager SaveSlotsManager => m_SaveSlotsManager.Ref;
        IAppManager AppManager => m_AppManager.Ref;
        IGameModel GameModel => m_GameModel.Ref;
        NodeManager NodeManager => m_NodeManager.Ref;
        OrientationViewModel OrientationVM => m_OrientationVM.Ref;
        ObjectiveSelectionViewModel ObjectiveSelectionVM => m_ObjectiveSelectionVM.Ref;

    }
}
