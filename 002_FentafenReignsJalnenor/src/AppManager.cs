/*
 * Drives the app's screen flow with a MonsterLove state machine over AppStates. For each state, an
 * Enter method shows a view model and subscribes to its events, and a matching Exit method
 * unsubscribes and hides it. The event handlers call ChangeState, so the flow moves from view to
 * view without any polling. Most Enter methods save first; LoadGame restores a saved game plus the
 * saved app state. The m_WasFileLoaded flag carries one load over to the next Narrative_Enter,
 * which then refreshes from the loaded game instead of starting a new one.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using Fentafen.Reigns.Jalnenor.Automation;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using Scaffold.Platform;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public sealed class AppManager : MonoBehaviour, IAppManager
    {
        // Service References
        ServiceRef<CheatsComponent> m_Cheats;

        /// <summary>
        /// SaveGame writes only while a slot is open: LoadGame opens one, and GoToTitle and Reboot
        /// close it.
        /// </summary>
        ServiceRef<SavesManager> m_SavesManager;

        ServiceRef<IGameModel> m_GameModel;


        ServiceRef<SplashScreenViewModel> m_SplashScreenViewModel;

        ServiceRef<TitleViewModel> m_TitleViewModel;

        ServiceRef<INarrativeViewModel> m_NarrativeViewModel;

        ServiceRef<InterReignViewModel> m_InterReignViewModel;

        ServiceRef<CompendiumViewModel> m_CompendiumViewModel;

        ServiceRef<ObjectiveSelectionViewModel> m_ObjectiveSelectionViewModel;

        ServiceRef<EndingViewModel> m_EndingViewModel;

        ServiceRef<SongMapViewModel> m_SongMapViewModel;

        ServiceRef<SongPuzzleViewModel> m_SongPuzzleViewModel;

        ServiceRef<OrientationViewModel> m_OrientationViewModel;

        // Effect Overlays
        ServiceRef<EffectOverlayViewModel> m_EffectOverlayViewModel;

        // State Machines
        StateMachine<AppStates> m_StateMachine;

        // Current game state
        bool m_WasFileLoaded;


        /// <summary>
        /// Registering here, before any Start runs, lets other components look up IAppManager
        /// during their own Start.
        /// </summary>
        void Awake()
        {
            Services.Register<IAppManager>(this);

            // MonsterLove binds methods on this component named <State>_Enter and <State>_Exit to
            // each AppStates value by name, so renaming one of them silently detaches it from its
            // state.
            m_StateMachine = new StateMachine<AppStates>(this);

            // With runInBackground off, Unity stops updating the app while it is unfocused.
            Application.runInBackground = false;
        }

        System.Collections.IEnumerator Start()
        {
            m_StateMachine.ChangeState(AppStates.None);
            m_StateMachine.ChangeState(AppStates.None);

            // Subscribing after the initial None changes means StateMachine_Changed runs only for
            // later transitions.
            m_StateMachine.Changed += StateMachine_Changed;

            // The first real state is entered only at the end of the first frame, after this
            // frame's Start calls have run.
            yield return new WaitForEndOfFrame();

            Init();
        }

        void OnDestroy()
        {
            Services.Unregister<IAppManager>(this);
        }

        /// <summary>
        /// Only a loss of focus saves, and only mid-narrative; gaining focus changes nothing.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                return;
            }

            if (CurrentState == AppStates.Narrative)
            {
                SaveGame();
            }
        }

        void OnApplicationQuit()
        {
            if (m_StateMachine.State == AppStates.Narrative)
            {
                SaveGame();
            }
        }

        public AppStates CurrentState => m_StateMachine.State;
        public AppStates LastState => m_StateMachine.LastState;
        /// <summary>
        /// Goes through the normal transition, so the current state's Exit and the new state's
        /// Enter both run.
        /// </summary>
        public void SetState_Debug(AppStates state) => m_StateMachine.ChangeState(state);

        /// <summary>
        /// Order matters: the save must come before CloseSlot, because SaveGame does nothing once
        /// the slot is closed. Then every view is hidden, deed effects are cleared, and the Title
        /// transition runs the current state's Exit.
        /// </summary>
        public void GoToTitle()
        {
            if (m_StateMachine.State == AppStates.Narrative)
            {
                SaveGame();
            }

            m_SavesManager.Ref.CloseSlot();

            m_TitleViewModel.Ref.Close();
            m_InterReignViewModel.Ref.Hide();
            m_CompendiumViewModel.Ref.Close();
            m_ObjectiveSelectionViewModel.Ref.Hide();
            m_EndingViewModel.Ref.Hide();
            m_SongMapViewModel.Ref.Hide();
            m_SongPuzzleViewModel.Ref.Hide();
            m_OrientationViewModel.Ref.Hide();
            m_EffectOverlayViewModel.Ref.Hide();

            // The active deed effects are cleared here; LoadGame re-applies the saved ones when a
            // slot is opened again.
            m_GameModel.Ref.RemoveAllActiveDeedEffects();

            m_StateMachine.ChangeState(AppStates.Title);
        }

        /// <summary>
        /// Opens the slot and reads the saved game and app state, then re-applies the deed effects.
        /// It finishes by entering the saved state, or Ending when the cheat asks for it. The open
        /// slot also lets later SaveGame calls write.
        /// </summary>
        public void LoadGame(int slotID)
        {
            SavesManager savesManager = m_SavesManager.Ref;

            // Without a SavesManager, nothing is loaded and the state is left unchanged.
            if (savesManager == null)
            {
                return;
            }

            savesManager.OpenSlot(slotID);

            savesManager.LoadGameState(out GameState lastSavedGameState, out AppStates lastSavedAppState);

            // An empty slot starts from a fresh GameState.
            if (lastSavedGameState == null)
            {
                lastSavedGameState = new GameState();
            }

            // Narrative_Enter reads this flag once and clears it.
            m_WasFileLoaded = true;

            m_GameModel.Ref.CurrentGame = lastSavedGameState;

            // Restore active deeds
            IGameModel gameModel = m_GameModel.Ref;
            // The saved flags are kept so the loop can read them after the array is swapped. For
            // example, saved flags {false, true, true} lead to TryAdd(1) and then TryAdd(2).
            bool[] oldDeedEffects = gameModel.CurrentGame.ActiveDeedEffects;
            // The array is replaced with an empty one so TryAdd can re-apply each saved effect,
            // which rebuilds the effects from scratch. Indices past the deed count in an old save
            // would be replayed into an array of that count.
            gameModel.CurrentGame.ActiveDeedEffects = new bool[System.Enum.GetNames(typeof(ObjectiveType)).Length];

            for (int i = 0; i < oldDeedEffects.Length; i++)
            {
                if (oldDeedEffects[i])
                {
                    Services.Get<DeedEffectManager>().TryAdd(i);
                }
            }

            // The selection UI receives the saved flags array itself, not the rebuilt one.
            Services.Get<ObjectiveSelectionViewModel>().SetSelection(oldDeedEffects);

            gameModel.CheckNewGame();

            // PostEnding does nothing on enter or exit, so a save taken there resumes in Narrative
            // instead.
            if (lastSavedAppState == AppStates.PostEnding)
            {
                lastSavedAppState = AppStates.Narrative;
            }
            // Song puzzles are worked out before entering Ending when the cheat forces an ending;
            // a missing cheats component counts as false.
            if (m_Cheats.Ref?.GameFlow.TriggerEnding ?? false)
            {
                m_GameModel.Ref.DetermineAvailableSongPuzzles();
                m_StateMachine.ChangeState(AppStates.Ending);
            }
            else
            {
                // Most states save on entry, and that save now goes to the slot just opened.
                m_StateMachine.ChangeState(lastSavedAppState);
            }
        }

        /// <summary>
        /// Writes the current game together with the current app state, which is what LoadGame
        /// later restores. It returns silently under automated testing, when there is no
        /// SavesManager, or when no slot is open.
        /// </summary>
        public void SaveGame()
        {
            if (AutomatedTesting.IsRunning)
            {
                return;
            }

            SavesManager savesManager = m_SavesManager.Ref;

            if (savesManager == null)
            {
                return;
            }

            if (!savesManager.IsOpen)
            {
                return;
            }

            Log.Important($"Saving: {m_StateMachine.State}");
            // A failed save is only logged, and the flow carries on.
            if (!savesManager.SaveGameState(m_GameModel.Ref.CurrentGame, m_StateMachine.State))
            {
                Log.Error("Error saving game state");
            }
        }

        /// <summary>
        /// Closes the slot before anything else, so no save is written on this path, including the
        /// SaveGame inside GoToTitle.
        /// </summary>
        public void Reboot()
        {
            m_SavesManager.Ref.CloseSlot();

            // Once the splash objects were destroyed, the splash cannot be shown again.
            if (m_SplashScreenViewModel.Ref == null)
            {
                GoToTitle();
                return;
            }

            m_StateMachine.ChangeState(AppStates.Splash);
        }

        void Init()
        {
            // With no cheats component, the app starts at the splash.
            m_StateMachine.ChangeState(m_Cheats.Ref?.GameFlow.SkipSplashScreen ?? false ? AppStates.Title : AppStates.Splash);
        }

        void StateMachine_Changed(AppStates state)
        {
            // Resets the time scale on every transition, so a scale left by one state never
            // carries into the next.
            Time.timeScale = 1;
        }

        void Splash_Enter()
        {
            var splashScreenVM = m_SplashScreenViewModel.Ref;

            splashScreenVM.Show();
            splashScreenVM.Completed += SplashVM_Complete;
        }

        void SplashVM_Complete()
        {
            GoToTitle();
        }

        /// <summary>
        /// Runs on any transition out of Splash, including the GoToTitle reached from
        /// SplashVM_Complete. The handler is removed before the objects are destroyed.
        /// </summary>
        void Splash_Exit()
        {
            var splashScreenVM = m_SplashScreenViewModel.Ref;
            var splashScreen = Services.Get<SplashScreenView>();

            splashScreenVM.Completed -= SplashVM_Complete;

            splashScreenVM.Hide();

            // The splash screen is shown once per run; both the view model and the view are
            // destroyed here. Reboot goes straight to the title afterwards.
            Destroy(splashScreenVM.gameObject);
            Destroy(splashScreen.gameObject);
        }

        /// <summary>
        /// Assets are unloaded and collected on both entering and leaving the title, so textures
        /// from the previous screen and from the title itself are freed.
        /// </summary>
        void Title_Enter()
        {
            // Clear Scenery Textures
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            Services.Get<BackgroundMusicManager>().Ref()?.PlayTitle();

            m_TitleViewModel.Ref.Open();
        }

        void Title_Exit()
        {
            m_TitleViewModel.Ref.Close();

            // Clear textures
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Saves, then either refreshes from a just-loaded file or calls Init. Init therefore runs
        /// on every non-load entry, including re-entry after combat. Its subscriptions are removed
        /// in Narrative_Exit, and each Enter must stay paired with an Exit, or the handlers would
        /// fire twice.
        /// </summary>
        void Narrative_Enter()
        {
            SaveGame();

            IGameModel gameModel = m_GameModel.Ref;
            INarrativeViewModel narrativeViewModel = m_NarrativeViewModel.Ref;
            EffectOverlayViewModel effectOverlayViewModel = m_EffectOverlayViewModel.Ref;
            BackgroundMusicManager bgMusicManager = Services.Get<BackgroundMusicManager>();

            if (m_WasFileLoaded)
            {
                gameModel.RequireRefreshFromLoad();
                m_WasFileLoaded = false;

                // A loaded game with CurrentNodeIndex -1 is initialised like a new game.
                if (gameModel.CurrentNodeIndex == -1)
                {
                    gameModel.Init();
                }
            }
            else
            {
                gameModel.Init();
            }

            bool canShowInAppReviewUI = Services.Get<IPlatformManager>()?.CanShowInAppReviewUI ?? false;
            // Stores 1 or 0 in a custom variable, so narrative content can tell whether the review
            // prompt is available.
            gameModel.CurrentContext.SetCustomVarValue(CustomType.show_rate_game, canShowInAppReviewUI ? 1 : 0);

            narrativeViewModel.ResumeNarrative();

            gameModel.OnDeath += Narrative_OnDeath;
            gameModel.OnEndRequest += Narrative_OnEnding;
            gameModel.CombatTriggered += Narrative_CombatTriggered;
            gameModel.OnCombatCompleted += Narrative_CombatCompleted;
            gameModel.OnRateGame += Narrative_RateGame;

            effectOverlayViewModel.Ref()?.Show();
        }

        void Narrative_OnDeath()
        {
            m_StateMachine.ChangeState(AppStates.InterReign);
        }

        /// <summary>
        /// An auto-won fight does not change state here.
        /// </summary>
        void Narrative_CombatTriggered(BearerType combatID, string winID, string lossID, bool isNarrative, bool autoWin)
        {
            if (!autoWin)
            {
                m_StateMachine.ChangeState(AppStates.Combat);
            }
        }

        void Narrative_OnEnding()
        {
            m_StateMachine.ChangeState(AppStates.Ending);
        }

        void Narrative_RateGame()
        {
            Services.Get<IPlatformManager>()?.ShowInAppReviewUI();
        }

        /// <summary>
        /// Removes all five handlers, so model events raised in other states cannot trigger
        /// narrative transitions.
        /// </summary>
        void Narrative_Exit()
        {
            IGameModel gameModel = m_GameModel.Ref;
            INarrativeViewModel narrativeViewModel = m_NarrativeViewModel.Ref;
            EffectOverlayViewModel effectOverlayViewModel = m_EffectOverlayViewModel.Ref;

            gameModel.OnDeath -= Narrative_OnDeath;
            gameModel.OnEndRequest -= Narrative_OnEnding;
            gameModel.CombatTriggered -= Narrative_CombatTriggered;
            gameModel.OnCombatCompleted -= Narrative_CombatCompleted;
            gameModel.OnRateGame -= Narrative_RateGame;

            narrativeViewModel.ExitNarrative();

            effectOverlayViewModel.Hide();
        }

        /// <summary>
        /// The save happens before CompleteReign, so it holds the game as it was before the reign
        /// was completed.
        /// </summary>
        void InterReign_Enter()
        {
            SaveGame();

            var gameModel = m_GameModel.Ref;
            var vm = m_InterReignViewModel.Ref;

            Services.Get<BackgroundManager>().EnterInterReigns();
            Services.Get<BackgroundMusicManager>().Ref()?.PlayInterReign();

            gameModel.CompleteReign();

            vm.Show();
            vm.OnComplete += InterReign_Complete;
            vm.OnEnding += InterReign_Ending;
        }

        /// <summary>
        /// Shared by InterReign_Complete and Ending_Completed: deed effects are cleared before the
        /// new reign is prepared.
        /// </summary>
        void PrepareNextRun()
        {
            IGameModel gameModel = m_GameModel.Ref;

            gameModel.RemoveAllActiveDeedEffects();
            gameModel.PrepareNewReign();
        }

        void InterReign_Complete()
        {
            // Prepare next run
            PrepareNextRun();

            // The same rule is used after the song map and the song puzzle: zero available puzzles
            // leads to StartSelection, and any other count leads to Orientation.
            if (Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles() == 0)
            {
                m_StateMachine.ChangeState(AppStates.StartSelection);
                return;
            }

            m_StateMachine.ChangeState(AppStates.Orientation);
        }

        void InterReign_Ending()
        {
            m_StateMachine.ChangeState(AppStates.Ending);
        }

        void InterReign_Exit()
        {
            var vm = m_InterReignViewModel.Ref;

            vm.Hide();
            vm.OnComplete -= InterReign_Complete;
            vm.OnEnding -= InterReign_Ending;

            m_EffectOverlayViewModel.Ref?.Hide();
        }

        /// <summary>
        /// A cheat can override the ending; without a cheats component, the ending falls back to
        /// None.
        /// </summary>
        void Ending_Enter()
        {
            // Allow cheat changed ending
            if (m_Cheats.Ref?.GameFlow.TriggerEnding ?? false)
            {
                m_EndingViewModel.Ref.CurrentEnding = m_Cheats.Ref?.GameFlow.Ending ?? EndingType.None;
            }

            // Save ending to memory first
            SaveGame();

            var vm = m_EndingViewModel.Ref;

            vm.OnComplete += Ending_Completed;
            vm.Show();
        }

        /// <summary>
        /// The two neutral endings carry on into Orientation. Every other ending, None included,
        /// goes to PostEnding and saves that state, then GoToTitle closes the slot. GoToTitle saves
        /// again only from Narrative, so this adds no second save.
        /// </summary>
        void Ending_Completed()
        {
            PrepareNextRun();

            switch (m_EndingViewModel.Ref.CurrentEnding)
            {
                case EndingType.NeutralReconciliation:
                case EndingType.NeutralBattle:
                    m_StateMachine.ChangeState(AppStates.Orientation);
                    break;
                // Active
                case EndingType.BelGurneyActive:
                case EndingType.BelKashyaActive:
                case EndingType.BelBattle:
                default:
                    m_StateMachine.ChangeState(AppStates.PostEnding);
                    SaveGame();
                    GoToTitle();
                    break;
            }
        }

        void Ending_Exit()
        {
            var vm = m_EndingViewModel.Ref;

            vm.OnComplete -= Ending_Completed;
            vm.Hide();
        }

        /// <summary>
        /// Pairs with Combat_Exit, so a completed fight returns to the narrative only while in
        /// Combat.
        /// </summary>
        void Combat_Enter()
        {
            IGameModel gameModel = m_GameModel.Ref;

            Services.Get<MinigameManager>();

            gameModel.OnCombatCompleted += Narrative_CombatCompleted;
        }

        /// <summary>
        /// From Combat, the change to Narrative runs Combat_Exit and then Narrative_Enter.
        /// </summary>
        void Narrative_CombatCompleted()
        {
            INarrativeViewModel narrativeViewModel = m_NarrativeViewModel.Ref;

            // A skipped fight completes while the narrative is still on; it is left first, so that
            // entering it again shows the win card, as after a fight that was played.
            if (CurrentState == AppStates.Narrative)
            {
                m_StateMachine.ChangeState(AppStates.None);
            }

            m_StateMachine.ChangeState(AppStates.Narrative);
        }

        void Combat_Exit()
        {
            IGameModel gameModel = m_GameModel.Ref;

            gameModel.OnCombatCompleted -= Narrative_CombatCompleted;
        }

        /// <summary>
        /// Saves, then waits for objectives to be picked; picking them enters Narrative.
        /// </summary>
        void StartSelection_Enter()
        {
            SaveGame();

            ObjectiveSelectionViewModel vm = m_ObjectiveSelectionViewModel.Ref;

            vm.Show();
            vm.OnObjectivesSelected += StartSelection_Complete;
        }

        void StartSelection_Complete() => m_StateMachine.ChangeState(AppStates.Narrative);

        void StartSelection_Exit()
        {
            ObjectiveSelectionViewModel vm = m_ObjectiveSelectionViewModel.Ref;

            vm.OnObjectivesSelected -= StartSelection_Complete;
            vm.Hide();
        }

        /// <summary>
        /// Saves, then offers two choices: the song map or a new reign.
        /// </summary>
        void Orientation_Enter()
        {
            SaveGame();

            OrientationViewModel vm = m_OrientationViewModel.Ref;
            vm.Show();

            vm.MapRequested += OrientationVM_MapRequested;
            vm.NewReignRequested += OrientationVM_NewReignRequested;
        }

        void OrientationVM_NewReignRequested()
        {
            m_StateMachine.ChangeState(AppStates.StartSelection);
        }

        void OrientationVM_MapRequested()
        {
            m_StateMachine.ChangeState(AppStates.SongMap);
        }

        void Orientation_Exit()
        {
            OrientationViewModel vm = m_OrientationViewModel.Ref;

            vm.MapRequested -= OrientationVM_MapRequested;
            vm.NewReignRequested -= OrientationVM_NewReignRequested;

            vm.Hide();
        }

        void SongMap_Enter()
        {
            SaveGame();

            SongMapViewModel vm = m_SongMapViewModel.Ref;
            vm.Show();

            vm.SongPuzzleRequested += SongMapVM_SongPuzzleRequested;
            vm.OrientationRequested += SongMapVM_OrientationRequested;
        }

        /// <summary>
        /// The chosen puzzle type is passed in before the transition, so SongPuzzle_Enter shows
        /// that puzzle.
        /// </summary>
        void SongMapVM_SongPuzzleRequested()
        {
            SongMapViewModel songMapViewModel = m_SongMapViewModel.Ref;

            m_SongPuzzleViewModel.Ref.SetSongPuzzle(songMapViewModel.selectedPuzzleType);
            m_StateMachine.ChangeState(AppStates.SongPuzzle);
        }

        void SongMapVM_OrientationRequested()
        {
            if (Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles() == 0)
            {
                m_StateMachine.ChangeState(AppStates.StartSelection);
                return;
            }

            m_StateMachine.ChangeState(AppStates.Orientation);
        }

        void SongMap_Exit()
        {
            SongMapViewModel vm = m_SongMapViewModel.Ref;

            vm.SongPuzzleRequested -= SongMapVM_SongPuzzleRequested;
            vm.OrientationRequested -= SongMapVM_OrientationRequested;

            vm.Hide();
        }

        /// <summary>
        /// Saves and plays the puzzle music. Three outcomes are handled: completion (following the
        /// puzzle-count rule), an ending, or leaving.
        /// </summary>
        void SongPuzzle_Enter()
        {
            SaveGame();

            SongPuzzleViewModel vm = m_SongPuzzleViewModel.Ref;

            Services.Get<BackgroundMusicManager>().Ref()?.PlaySongPuzzle();
            vm.Show();

            vm.OnComplete += SongPuzzle_Complete;
            vm.OnEnding += SongPuzzle_Ending;
            vm.OnLeave += SongPuzzle_Leave;
        }

        void SongPuzzle_Complete()
        {
            if (Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles() == 0)
            {
                m_StateMachine.ChangeState(AppStates.StartSelection);
                return;
            }

            m_StateMachine.ChangeState(AppStates.Orientation);
        }

        void SongPuzzle_Ending()
        {
            m_StateMachine.ChangeState(AppStates.Ending);
        }

        /// <summary>
        /// Leaving always returns to Orientation, whatever the puzzle count.
        /// </summary>
        void SongPuzzle_Leave()
        {
            m_StateMachine.ChangeState(AppStates.Orientation);
        }

        void SongPuzzle_Exit()
        {
            SongPuzzleViewModel vm = m_SongPuzzleViewModel.Ref;

            vm.OnComplete -= SongPuzzle_Complete;
            vm.OnEnding -= SongPuzzle_Ending;
            vm.OnLeave -= SongPuzzle_Leave;

            vm.Hide();
        }

        /// <summary>
        /// Ending_Completed passes through here only so that its following SaveGame records
        /// PostEnding.
        /// </summary>
        void PostEnding_Enter()
        {
        }

        void PostEnding_Exit()
        {
        }
    }
}
