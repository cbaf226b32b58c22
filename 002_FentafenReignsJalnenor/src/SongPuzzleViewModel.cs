/*
 * Runs one song puzzle as a state machine that walks through the song puzzle data one step at a
 * time. SetSongPuzzle picks the puzzle and its first step, and Show enters the Dandelion state.
 * Each Continue call either advances to the success step or, on a wrong carousel answer, jumps to
 * the fail step and the Result state. Result locks a failed puzzle for a designer-set duration, or
 * marks a passed one complete and applies its outcomes, ending the game for the tourney puzzle.
 * State entries and exits are forwarded to public callbacks, and SongPuzzleStep is stored in the
 * current game model rather than in this object.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    public class SongPuzzleViewModel : MonoBehaviour
    {
        /// <summary>
        /// State names must match the Name_Enter and Name_Exit methods below, which the MonsterLove
        /// state machine finds by name.
        /// </summary>
        public enum SongPuzzleState
        {
            None,
            Dandelion,
            Intro,
            Deeds,
            Death,
            Result
        }

        /// <summary>
        /// Stored as ints in the game's SongPuzzleState array, so the order of these members
        /// matters.
        /// </summary>
        public enum SongPuzzleProgress
        {
            Hidden,
            Available,
            Complete
        }

        public readonly PropertyStore<bool> active = new PropertyStore<bool>(@default: false);

        /// <summary>
        /// Carousel item chosen by the player; it is reset to -1 on entering Intro and Deeds and
        /// compared with the current step's valid answer ids in Continue.
        /// </summary>
        public int SelectedCarouselItemIndex;

        public Action OnComplete;
        public Action OnEnding;
        public Action OnLeave;

        public Action NoneEnter;
        public Action NoneExit;
        public Action DandelionEnter;
        public Action DandelionExit;
        public Action IntroEnter;
        public Action IntroExit;
        public Action DeedsEnter;
        public Action DeedsExit;
        public Action DeathEnter;
        public Action DeathExit;
        public Action ResultEnter;
        public Action ResultExit;

        /// <summary>
        /// Raised with true when a correct answer moves to another step while staying in the Deeds
        /// or Death state.
        /// </summary>
        public Action<bool> OnNextDeed;

        /// <summary>
        /// Voice for each puzzle step, indexed by SongPuzzleStep; GetLuteHeaderVoice falls back to
        /// a default when the step is outside this list.
        /// </summary>
        [SerializeField] private List<BearerType> m_LuteHeaderBearers;

        private ServiceRef<IGameModel>          m_GameModel;
        private ServiceRef<LocalisationManager> m_LocManager;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        
        private StateMachine<SongPuzzleState> fsm;
        /// <summary>
        /// Set on any wrong answer and cleared when leaving Dandelion, so it describes only the
        /// puzzle run in progress.
        /// </summary>
        private bool failed;
        
        
        void Start()
        {
            INarrativeViewModel narrativeViewModel = Services.Get<INarrativeViewModel>(false);
            narrativeViewModel.NarrativeResumed += UpdatePuzzleCompletionState;
        }

        void Awake()
        {
            // Built here and put into None at once, so CurrentState is valid before Show;
            // None_Enter runs during this call, so NoneEnter only reaches handlers that are
            // already assigned.
            fsm = new StateMachine<SongPuzzleState>(this);
            
            fsm.ChangeState(SongPuzzleState.None);
            
            Services.Register(this);
        }
        
        void OnDestroy()
        {
            Services.Unregister(this);
        }
        
        public SongPuzzleState CurrentState { get { return fsm.State; } }

        public int[] Deeds { get { return m_GameModel.Ref.CurrentGame.ObjectivesState; } }
        public ObjectiveData DeedData { get { return m_GameModel.Ref.ObjectiveData; } }
        public bool[] Deaths { get { return m_GameModel.Ref.CurrentGame.DeathsMet; } }
        public BearerData BearerData { get { return m_GameModel.Ref.BearerData; } }

        public SongPuzzleType CurrentSongPuzzle
        {
            get { return m_GameModel.Ref.CurrentGame.CurrentSongPuzzle; }
            set { m_GameModel.Ref.CurrentGame.CurrentSongPuzzle = value; }
        }

        public int SongPuzzleStep
        {
            get { return m_GameModel.Ref.CurrentGame.SongPuzzleStep; }
            set { m_GameModel.Ref.CurrentGame.SongPuzzleStep = value; }
        }

        /// <summary>
        /// Question text for the current step, so it changes whenever Continue moves
        /// SongPuzzleStep.
        /// </summary>
        public string CurrentText
        {
            get { return GetSongPuzzleLoc(SongPuzzleStep).GetQuestion(); }
        }

        public string GetLuteHeaderIconsID()
        {
            return m_GameModel.Ref.SongPuzzleData.icon[SongPuzzleStep];
        }

        /// <summary>
        /// For example, step 5 with only three configured bearers returns geralt.
        /// </summary>
        public BearerType GetLuteHeaderVoice()
        {
            if (SongPuzzleStep < 0 || SongPuzzleStep >= m_LuteHeaderBearers.Count)
            {
                return BearerType.geralt;
            }

            return m_LuteHeaderBearers[SongPuzzleStep];
        }
        
        #region Helper Functions
        
        public void Show()
        {
            active.Value = true;

            SetCurrentState(SongPuzzleState.Dandelion);
        }

        public void Hide()
        {
            active.Value = false;
        }

        #endregion // Helper Functions
        
        #region Set / Get
        
        /// <summary>
        /// Sets the starting step to the first entry in the puzzle data whose type equals the
        /// chosen puzzle; Continue then advances from there.
        /// </summary>
        public void SetSongPuzzle(SongPuzzleType songPuzzleType)
        {
            CurrentSongPuzzle = songPuzzleType;
            SongPuzzleStep    = m_GameModel.Ref.SongPuzzleData.type.IndexOf(CurrentSongPuzzle);
        }

        public bool PuzzleSuccess()
        {
            return !failed;
        }
        
        /// <summary>
        /// The reward deed is the uid of the first outcome value at the current step, which is then
        /// used to look up the deed's icon, title and objective.
        /// </summary>
        public (string, string, Sprite, int) GetRewardDeedInfo()
        {
            int deedIndex = m_GameModel.Ref.SongPuzzleData.outcome[SongPuzzleStep].values[0].uid;
            Sprite deedImage = m_GameModel.Ref.ObjectiveData.deedIcon[deedIndex];
            
            ObjectiveLoc deedLocalisation = Services.Get<LocalisationManager>(false).GetObjectiveLoc(deedIndex);
            string deedName = deedLocalisation.GetTitle();
            string deedObjective = deedLocalisation.GetObjective();
            
            return (deedName, deedObjective, deedImage, deedIndex);
        }
        
        /// <summary>
        /// These ids are compared directly with SelectedCarouselItemIndex, so its reset value of -1
        /// matches only if -1 is a configured id.
        /// </summary>
        public int[] GetValidAnswerIndices()
        {
            return m_GameModel.Ref.SongPuzzleData.answer[SongPuzzleStep].values.Select(e => e.id).ToArray();
        }

        /// <summary>
        /// Counts puzzles whose progress is Available and whose lockout counter is 0; a failed
        /// puzzle receives a nonzero counter in Continue, so it is excluded. The lock array must be
        /// at least as long as the progress array.
        /// </summary>
        public int GetNumAvailablePuzzles()
        {
            int numAvailable = 0;
            
            int[] puzzleStates = m_GameModel.Ref.CurrentGame.SongPuzzleState;
            int[] puzzleLockState = m_GameModel.Ref.CurrentGame.SongPuzzleLockState;
            for (int i = 0; i < puzzleStates.Length; ++i)
            {
                if (puzzleStates[i] == (int)SongPuzzleProgress.Available &&
                    puzzleLockState[i] == 0)
                {
                    ++numAvailable;
                }
            }

            return numAvailable;
        }

        #endregion // Set / Get
        
        #region State Functions
        
        /// <summary>
        /// Each call advances by one step according to CurrentState; the None state has no case and
        /// is ignored.
        /// </summary>
        public void Continue()
        {
            switch (CurrentState)
            {
                case SongPuzzleState.Dandelion:
                {
                    // Dandelion and Intro each use up one step, so the Deeds state starts two
                    // success links after the puzzle's first step.
                    SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.success[SongPuzzleStep];

                    SetCurrentState(SongPuzzleState.Intro);

                    SelectedCarouselItemIndex = -1;

                    // Because the reset happens here and not in Show, failed keeps its previous
                    // value until the player leaves Dandelion.
                    failed = false;
                    break;
                }
                
                case SongPuzzleState.Intro:
                {
                    SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.success[SongPuzzleStep];

                    SetCurrentState(SongPuzzleState.Deeds);
                    
                    SelectedCarouselItemIndex = -1;
                    break;
                }
                
                case SongPuzzleState.Deeds:
                {
                    //Wrong answer
                    int[] validAnswerIndices = GetValidAnswerIndices();
                    if (validAnswerIndices.Contains(SelectedCarouselItemIndex) == false)
                    {
                        SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.fail[SongPuzzleStep];
                        failed = true;

                        SetCurrentState(SongPuzzleState.Result);
                        
                        break;
                    }

                    // The death check looks at the new step. If its answers include a Death entry,
                    // the puzzle moves to the Death state; otherwise it stays in Deeds and signals
                    // the next deed.
                    SetNextPuzzleStep();
                    if (m_GameModel.Ref.SongPuzzleData.answer[SongPuzzleStep].values.Any(e => e.type == AnswerType.Death))
                    {
                        SetCurrentState(SongPuzzleState.Death);
                    }
                    else
                    {
                        OnNextDeed?.Invoke(true);
                    }
                    break;
                }
                
                case SongPuzzleState.Death:
                {
                    //Wrong answer
                    int[] validAnswerIndices = GetValidAnswerIndices();
                    if (validAnswerIndices.Contains(SelectedCarouselItemIndex) == false)
                    {
                        SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.fail[SongPuzzleStep];
                        failed = true;

                        SetCurrentState(SongPuzzleState.Result);

                        break;
                    }
                    //Correct answer
                    else
                    {
                        // Death questions repeat while the following step still has Death answers;
                        // the first step without them ends the run in Result.
                        SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.success[SongPuzzleStep];
                        if (m_GameModel.Ref.SongPuzzleData.answer[SongPuzzleStep].values.Any(e => e.type == AnswerType.Death))
                        {
                            OnNextDeed?.Invoke(true);
                        }
                        else
                        {
                            SetCurrentState(SongPuzzleState.Result);
                        }
                    }
                    break;
                }
                
                case SongPuzzleState.Result:
                {
                    if (failed)
                    {
                        // The lockout counter is indexed by puzzle type, matching
                        // GetNumAvailablePuzzles, which only counts puzzles whose counter is 0.
                        m_GameModel.Ref.CurrentGame.SongPuzzleLockState[(int)CurrentSongPuzzle] = m_DesignerVars.Ref.NarrativeBalance.SongPuzzleLockoutDuration;
                        CompleteTriggered();
                    }
                    else
                    {
                        m_GameModel.Ref.CurrentGame.SongPuzzleState[(int)CurrentSongPuzzle] = (int)SongPuzzleProgress.Complete;
                        // Outcomes come from the step reached after the last correct answer, which
                        // is also the step EndingTriggered inspects.
                        m_GameModel.Ref.IntegrateOutcomes(m_GameModel.Ref.SongPuzzleData.outcome[SongPuzzleStep].values);

                        // Only the tourney puzzle ends the game, and OnComplete is not raised in
                        // that case.
                        if (CurrentSongPuzzle == SongPuzzleType.tourney)
                        {
                            EndingTriggered();
                        }
                        else
                        {
                            CompleteTriggered();
                        }
                    }
                    break;
                }
            }
        }
        
        void SetCurrentState(SongPuzzleState state)
        {
            fsm.ChangeState(state);
        }

        #endregion // State Functions
        
        void CompleteTriggered()
        {
            OnComplete?.Invoke();
        }

        void EndingTriggered()
        {
            EndingViewModel endingViewModel = Services.Get<EndingViewModel>(false);
            // Steps 95 and 96 select the two endings; any other step still raises OnEnding without
            // setting an ending here.
            if (SongPuzzleStep == 95)
            {
                endingViewModel.SetEnding(EndingType.GeraltTrue);
            }
            else if (SongPuzzleStep == 96)
            {
                endingViewModel.SetEnding(EndingType.GeraltHidden);
            }

            OnEnding?.Invoke();
        }

        void SetNextPuzzleStep()
        {
            // The single special case: choosing carousel item 33 at step 88 of the tourney puzzle
            // jumps to step 90 instead of following the success table. Every other correct answer
            // takes success[step].
            if (m_GameModel.Ref.SongPuzzleData.type[SongPuzzleStep] == SongPuzzleType.tourney
                && SelectedCarouselItemIndex == 33
                && SongPuzzleStep == 88)
            {
                SongPuzzleStep = 90;
            }
            else
            {
                SongPuzzleStep = m_GameModel.Ref.SongPuzzleData.success[SongPuzzleStep];
            }
        }

        /// <summary>
        /// Sets the custom variable to 1 once the tourney is complete and never clears it; the
        /// callback argument is unused.
        /// </summary>
        void UpdatePuzzleCompletionState(Action onComplete)
        {
            if (m_GameModel.Ref.CurrentGame.SongPuzzleState[(int)SongPuzzleType.tourney] == (int)SongPuzzleProgress.Complete)
            {
                m_GameModel.Ref.CurrentContext.SetCustomVarValue(CustomType.narrative_condition_common_folk_lute, 1);
            }
        }

        SongPuzzleLoc GetSongPuzzleLoc(int i)
        {
            return m_LocManager.Ref.GetSongPuzzleLoc(i);
        }


        #region FSM - State Transitions
        
        /// <summary>
        /// The state machine calls these on entering and leaving each state; each one only forwards
        /// to the matching public Action if one is assigned.
        /// </summary>
        void None_Enter()
        {
            NoneEnter?.Invoke();
        }
        void None_Exit()
        {
            NoneExit?.Invoke();
        }
        
        void Dandelion_Enter()
        {
            DandelionEnter?.Invoke();
        }
        void Dandelion_Exit()
        {
            DandelionExit?.Invoke();
        }
        
        void Intro_Enter()
        {
            IntroEnter?.Invoke();
        }
        void Intro_Exit()
        {
            IntroExit?.Invoke();
        }
        
        void Deeds_Enter()
        {
            DeedsEnter?.Invoke();
        }
        void Deeds_Exit()
        {
            DeedsExit?.Invoke();
        }
        
        void Death_Enter()
        {
            DeathEnter?.Invoke();
        }
        void Death_Exit()
        {
            DeathExit?.Invoke();
        }
        
        void Result_Enter()
        {
            ResultEnter?.Invoke();
        }
        void Result_Exit()
        {
            ResultExit?.Invoke();
        }

        #endregion // FSM - State Transitions
    }
}
