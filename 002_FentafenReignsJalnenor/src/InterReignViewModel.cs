using System;
using System.Collections.Generic;
using System.Linq;

using MonsterLove.Data;
using MonsterLove.StateMachine;

using UnityEngine;

using Scaffold;


namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// View model of the screen between reigns. Continue steps through the InterReignState phases
    /// in their order: Death, Onboarding (first story only), RunReview, Leveling, Unlocks, Ending
    /// (only when the reign ended the game) and Complete. Entering Complete raises OnEnding after
    /// the Ending phase and OnComplete otherwise. The run's score, multiplier and levels are taken
    /// from the game model's run record when the reign completes.
    /// </summary>
    public class InterReignViewModel : MonoBehaviour
    {
        public readonly PropertyStore<bool> active = new PropertyStore<bool>(@default: false);

        public Action OnComplete;
        public Action OnEnding;

        public Action DeathEnter;
        public Action DeathExit;
        public Action OnboardingEnter;
        public Action OnboardingExit;
        public Action RunReviewEnter;
        public Action RunReviewExit;
        public Action LevelingEnter;
        public Action LevelingExit;
        public Action UnlocksEnter;
        public Action UnlocksExit;
        public Action EndingEnter;
        public Action EndingExit;

        /// <summary>
        /// Raised after RunReviewEnter and LevelingEnter with the finished reign's legacy, the
        /// level it started at and the level its XP reaches.
        /// </summary>
        public Action<Legacy, int, int> OnRunReviewRefreshed;
        public Action<Legacy, int, int> OnLevelingRefreshed;
        public Action OnUnlocksRefreshed;

        public Action<int> LevelChanged;

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<CheatsComponent> m_Cheats;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        private StateMachine<InterReignState> fsm;

        private Legacy m_Legacy;
        private int m_PrevLevel;
        private int m_NextLevel;
        private bool m_EndingReached;
        private float m_TimerStepRemainder;

        /// <summary>
        /// SpeedUpTimer moves by one increment or decrement every tenth of a second.
        /// </summary>
        private const float k_SpeedUpTimerStep = 0.1f;


        void Awake()
        {
            // The state machine finds the Name_Enter and Name_Exit methods below by reflection on
            // this object, so renaming those methods breaks the callbacks.
            fsm = new StateMachine<InterReignState>(this);

            fsm.ChangeState(InterReignState.None);

            Services.Register(this);
        }

        void OnDestroy()
        {
            Services.Unregister(this);
        }

        void Update()
        {
            if (!active.Value)
            {
                return;
            }

            UpdateSpeedUpTimer(Time.deltaTime);
        }

        #region Properties

        public InterReignState CurrentState { get { return fsm.State; } }

        /// <summary>
        /// The run's XP after the multiplier, the same total the game model adds to the
        /// reputation.
        /// </summary>
        public int RunScore { get; private set; }

        /// <summary>
        /// 1 plus the multipliers of every run record entry; they add rather than compound.
        /// </summary>
        public float RunMultiplier { get; private set; } = 1.0f;

        /// <summary>
        /// Driven by RunReview and the summary view; this view model only resets it and moves
        /// SpeedUpTimer while input is being read.
        /// </summary>
        public FastForwardState FFState { get; set; }

        /// <summary>
        /// Read on a 0-100 scale: 100 or more makes a held continue fast-forward. It starts at
        /// FastForwardInitialDelay, rises while input is read and falls back to that floor
        /// otherwise.
        /// </summary>
        public int SpeedUpTimer { get; set; }

        /// <summary>
        /// Set by the main view; visual effects of the inter-reign screen are parented under it.
        /// </summary>
        public Transform VFXParent { get; set; }

        #endregion // Properties

        #region Helper Functions

        public void Show()
        {
            active.Value = true;

            ResetFastForward(FastForwardState.Unavailable);
            m_EndingReached = false;

            fsm.ChangeState(InterReignState.Death);
        }

        public void Hide()
        {
            active.Value = false;
        }

        public void Continue()
        {
            switch (CurrentState)
            {
                case InterReignState.Death:
                {
                    fsm.ChangeState(NeedsOnboarding() ? InterReignState.Onboarding : InterReignState.RunReview);
                    break;
                }

                case InterReignState.Onboarding:
                {
                    fsm.ChangeState(InterReignState.RunReview);
                    break;
                }

                case InterReignState.RunReview:
                {
                    fsm.ChangeState(InterReignState.Leveling);
                    break;
                }

                case InterReignState.Leveling:
                {
                    fsm.ChangeState(InterReignState.Unlocks);
                    break;
                }

                case InterReignState.Unlocks:
                {
                    fsm.ChangeState(IsEndingReached() ? InterReignState.Ending : InterReignState.Complete);
                    break;
                }

                case InterReignState.Ending:
                {
                    fsm.ChangeState(InterReignState.Complete);
                    break;
                }

                // None has not been shown yet, and Complete has already handed over.
            }
        }

        #endregion // Helper Functions

        #region Scoring

        /// <summary>
        /// Called by the game model once the reign is completed, after the legacy is populated and
        /// the reputation is applied.
        /// </summary>
        public void CalculateRunScoreAndMultiplier()
        {
            IGameModel gameModel = m_GameModel.Ref;
            RunRecord runRecord = gameModel.CurrentRunRecord;

            RunMultiplier = 1.0f + runRecord.RunRecordEntries.Sum(e => e.mult);
            RunScore = runRecord.GetXPGained();

            m_Legacy = gameModel.CurrentGame.LastPopulatedLegacy;
            m_PrevLevel = m_Legacy?.CurrentLevel ?? 0;
            m_NextLevel = m_Legacy != null ? GetLevel(m_Legacy.XpBefore + m_Legacy.XpGained) : 0;
        }

        /// <summary>
        /// Called by the summary view each time the XP bar passes a level.
        /// </summary>
        public void LevelUp(int level)
        {
            m_GameModel.Ref.CurrentContext.SetCustomVarValue(CustomType.level, level);

            LevelChanged?.Invoke(level);
        }

        public List<RunRecordEntry> GetRunRecordEntries(RunReviewCard.RunReviewCardType type)
        {
            return m_GameModel.Ref.CurrentRunRecord.RunRecordEntries
                .Where(e => IsShownOnCard(e, type))
                .ToList();
        }

        /// <summary>
        /// Deed cards take only the entries of their own objective.
        /// </summary>
        public List<RunRecordEntry> GetRunRecordEntries(RunReviewCard.RunReviewCardType type, int objectiveIndex)
        {
            return m_GameModel.Ref.CurrentRunRecord.RunRecordEntries
                .Where(e => IsShownOnCard(e, type) && e.id == objectiveIndex)
                .ToList();
        }

        /// <summary>
        /// The run length card holds the length and longest-run entries, the unlocks card what was
        /// met or found on the way, the theme card the theme entry and a deed card its deed's
        /// entries. Star rating entries are read for their texts only and go on no card.
        /// </summary>
        private static bool IsShownOnCard(RunRecordEntry entry, RunReviewCard.RunReviewCardType type)
        {
            switch (type)
            {
                case RunReviewCard.RunReviewCardType.RunLength:
                    return entry.type == RunRecordType.RunLength || entry.type == RunRecordType.LongestRun;
                case RunReviewCard.RunReviewCardType.Unlocks:
                    return entry.type == RunRecordType.Death || entry.type == RunRecordType.Character ||
                           entry.type == RunRecordType.Fight || entry.type == RunRecordType.MusingResponse;
                case RunReviewCard.RunReviewCardType.Theme:
                    return entry.type == RunRecordType.Theme;
                case RunReviewCard.RunReviewCardType.Deed:
                    return entry.type == RunRecordType.Deed;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same rule as the game model: the 1-based level of the highest cumulative threshold
        /// reached, or 0 below the first one.
        /// </summary>
        private int GetLevel(int xp)
        {
            int[] levels = m_GameModel.Ref.ReputationProgressionData.cumulativeXPForLevels;
            for (int idx = levels.Length - 1; idx >= 0; idx--)
            {
                if (xp >= levels[idx])
                {
                    return idx + 1;
                }
            }
            return 0;
        }

        private bool NeedsOnboarding()
        {
            return m_GameModel.Ref.CurrentRunRecord.firstStory || (m_Cheats.Ref?.GameFlow.ForceOnboarding ?? false);
        }

        private bool IsEndingReached()
        {
            return (m_Legacy?.IsFinal ?? false) || (m_Cheats.Ref?.GameFlow.ForceEndgame ?? false);
        }

        #endregion // Scoring

        #region Fast Forward

        private void ResetFastForward(FastForwardState state)
        {
            FFState = state;
            SpeedUpTimer = m_DesignerVars.Ref?.GameFeel?.RunReview.FastForwardInitialDelay ?? 0;
            m_TimerStepRemainder = 0;
        }

        private void UpdateSpeedUpTimer(float deltaTime)
        {
            RunReviewParameters feel = m_DesignerVars.Ref?.GameFeel?.RunReview;
            if (feel == null)
            {
                return;
            }

            m_TimerStepRemainder += deltaTime;
            while (m_TimerStepRemainder >= k_SpeedUpTimerStep)
            {
                m_TimerStepRemainder -= k_SpeedUpTimerStep;

                if (FFState == FastForwardState.ReadingInput)
                {
                    SpeedUpTimer += feel.FastForwardTimerIncrement;
                }
                else if (FFState == FastForwardState.Available)
                {
                    SpeedUpTimer = Mathf.Max(feel.FastForwardInitialDelay, SpeedUpTimer - feel.FastForwardTimerDecrement);
                }
            }
        }

        #endregion // Fast Forward

        #region FSM - State Transitions

        void Death_Enter()
        {
            DeathEnter?.Invoke();
        }
        void Death_Exit()
        {
            DeathExit?.Invoke();
        }

        void Onboarding_Enter()
        {
            OnboardingEnter?.Invoke();
        }
        void Onboarding_Exit()
        {
            OnboardingExit?.Invoke();
        }

        void RunReview_Enter()
        {
            // Fast-forward is offered from the start of the review; RunReview makes it
            // Unavailable again at the end unless it became Active.
            ResetFastForward(FastForwardState.Available);

            RunReviewEnter?.Invoke();
            OnRunReviewRefreshed?.Invoke(m_Legacy, m_PrevLevel, m_NextLevel);
        }
        void RunReview_Exit()
        {
            RunReviewExit?.Invoke();
        }

        void Leveling_Enter()
        {
            LevelingEnter?.Invoke();
            OnLevelingRefreshed?.Invoke(m_Legacy, m_PrevLevel, m_NextLevel);
        }
        void Leveling_Exit()
        {
            LevelingExit?.Invoke();
        }

        void Unlocks_Enter()
        {
            UnlocksEnter?.Invoke();
            OnUnlocksRefreshed?.Invoke();
        }
        void Unlocks_Exit()
        {
            UnlocksExit?.Invoke();
        }

        void Ending_Enter()
        {
            m_EndingReached = true;
            EndingEnter?.Invoke();
        }
        void Ending_Exit()
        {
            EndingExit?.Invoke();
        }

        void Complete_Enter()
        {
            // The state stays Complete until the next Show, so the score can still be read after
            // the app has moved on.
            if (m_EndingReached)
            {
                OnEnding?.Invoke();
            }
            else
            {
                OnComplete?.Invoke();
            }
        }

        #endregion // FSM - State Transitions
    }
}
