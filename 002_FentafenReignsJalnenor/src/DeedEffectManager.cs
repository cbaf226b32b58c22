/*
 * Works out how active deeds reshape the header changes a card choice would make, and applies the
 * result. It also tracks the deed-driven state around that: immunities, blocked swipes, a timed
 * swipe countdown, card-tilt feedback and per-objective star ratings. Each active frame, Update
 * rebuilds m_HeaderStateChanges, a chain of delta records. The chain runs from the card's own
 * change through unique effects, normalisers, multipliers, second life, immunity, the 100 cap and
 * the safety net, and ends with a Final record. When the game model raises OnPostHeaderUpdates,
 * ApplyDeedEffectsToHeaderValueChanges writes that Final record back into the headers. Which deeds
 * take part comes from the current game's ActiveDeedEffects flags, which TryAdd and Remove switch;
 * the matching models come from baseDeedEffects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MonsterLove.Data;
using Scaffold;
using ReignsCore.DoD;
using UnityEngine;
using Context = ReignsCore.DoD.Context;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// MonoBehaviour reached by others through Services. Callers drive it through TryAdd, Remove,
    /// RegisterImmunity and the timer and lockout setters. It listens to the game model, the
    /// narrative view model and the compendium for everything else.
    /// </summary>
    public class DeedEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of every CalculateObjectiveRatings that gets past the null selection
        /// check, after the star lists and stored ratings are updated.
        /// </summary>
        public event Action OnObjectiveRatingsUpdated;
        
        /// <summary>
        /// Raised with 3 or 2 on every rating pass that meets those tiers, so listeners can see
        /// repeats; 1 is raised only when the stored rating first moves from 0 to 1.
        /// </summary>
        public delegate void OnObjectiveStarsEarnedDelegate(ObjectiveType deedID, int numStars);
        public event OnObjectiveStarsEarnedDelegate OnObjectiveStarsEarned;
        
        /// <summary>
        /// Raised by ShowHeaderChangeIcons. The hide and show members below are public delegate
        /// fields rather than events, so any holder can invoke or overwrite them.
        /// </summary>
        public event Action OnShowHeaderChangeIcons;
        public Action OnHideHeaderChangeIcons;

        public Action OnHideHeaderValues;
        public Action<HeaderType> OnShowHeaderValues;
        
        public delegate void OnSwipeTimerResetDelegate();
        /// <summary>
        /// Raised from ResetTimedSwipe, which runs in Start and on every node index change.
        /// </summary>
        public event OnSwipeTimerResetDelegate OnSwipeTimerReset;

        /// <summary>
        /// Invoked from ApplyDeedEffectsToHeaderValueChanges when the applied record chain
        /// contained an Immunity step.
        /// </summary>
        public Action OnImmunityTriggered;
        /// <summary>
        /// Invoked after TryAdd activates a deed that has a model, and after every successful
        /// Remove.
        /// </summary>
        public Action OnEffectsChanged;
        
        ///
        /// Header values should all use the interpolated display from HeaderValueView
        ///
        private readonly List<HeaderValueView> m_HeaderValueViews = new List<HeaderValueView>();

        /// <summary>
        /// Service handles read through Ref. OnDestroy checks HasRef on the game model before
        /// unsubscribing, and the narrative view model is null-checked because it can be absent.
        /// </summary>
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<NodeManager> m_NodeManager;
        private ServiceRef<NarrativeInputs> m_NarrativeInputs;
        private ServiceRef<CompendiumViewModel> m_CompendiumViewModel;
        private ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM;

        private ServiceRef<BannerManager> m_BannerManager;
        private ServiceRef<ObjectiveSelectionViewModel> m_ObjectiveSelectionVM;

        /// <summary>
        /// Tween that locks input for the header adjustment window; each
        /// HandleHeaderAdjustmentFeedback kills it and builds a new one.
        /// </summary>
        private Sequence m_HeaderAdjustmentSequence;
        /// <summary>
        /// Absolute header values captured at the start of each GenerateHeaderStateChangeRecords.
        /// The FromCard and Final deltas are added to it to get the values the header view shows.
        /// </summary>
        private HeaderState m_PreviousHeaderState;
        
        public delegate void HeaderChangedDelegate(int uid, int before, int after, bool silentUpdate, bool instantUpdate = false);
        /// <summary>
        /// Relays header changes to views. Normally it carries the model's values. When header
        /// adjustment contributors exist, it first carries the card-only value and later the final
        /// value.
        /// </summary>
        public event HeaderChangedDelegate OnHeaderChanged;
        
        public delegate void SwipeBlockedDelegate(ObjectiveType objectiveType);
        /// <summary>
        /// Raised from IsSwipeBlocked with the objective passed in; CheckForBlockedSwipe leaves
        /// that objective as 0 unless the serial killer caught objective is selected.
        /// </summary>
        public event SwipeBlockedDelegate OnSwipeBlocked;
        
        /// <summary>
        /// Indexed by the integer value of ObjectiveFrame in GetFrameSprite, so the list order has
        /// to follow that enum.
        /// </summary>
        [SerializeField] private List<Sprite> m_FrameSprites;
        
        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        
        [SerializeField] private Sprite m_StarOn;
        [SerializeField] private Sprite m_StarOff;
        
        private ServiceRef<CheatsComponent> m_Cheats;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        #region Public Accessors

        /// <summary>
        /// Read through the designer vars service on every access, so tuning values are never
        /// cached here.
        /// </summary>
        public DeedEffectParameters DeedEffectParameters => m_DesignerVars.Ref.DeedEffectParameters;
        public Sequence TimedSwipeSequence
        {
            get => m_TimedSwipeSequence;
            set => m_TimedSwipeSequence = value;
        }

        public Sequence ComedySequence
        {
            get => m_ComedySequence;
            set => m_ComedySequence = value;
        }

        /// <summary>
        /// The record chain rebuilt each active frame, in pipeline order; views can read it to show
        /// how the card change was altered step by step.
        /// </summary>
        public List<HeaderStateChange> HeaderStateChanges => m_HeaderStateChanges;
        /// <summary>
        /// Records from the latest unique and normaliser passes, one per active deed whose pass
        /// returned a state.
        /// </summary>
        public List<HeaderStateChange> UniqueDeedEffects => m_UniqueDeedEffects;
        public List<HeaderStateChange> NormaliseDeedEffects => m_NormaliseDeedEffects;
        public List<HeaderValueView> HeaderValueViews => m_HeaderValueViews;
        public CardSelectionZones SwiftFootedSelection => m_SwiftFootedSelection;

        private CompendiumViewModel CompendiumVM => m_CompendiumViewModel.Ref;

        /// <summary>
        /// Cleared back to None on every ResetTimedSwipe.
        /// </summary>
        public void SetSwiftFootedSwipeSelection(CardSelectionZones zone)
        {
            m_SwiftFootedSelection = zone;
        }
        
        #endregion

        #region Deed Effect Maintenance
        
        /// <summary>
        /// Seconds left on the dancing swipe countdown: set to the configured swipeTimer on reset
        /// and reduced in UpdateTimedSwipe.
        /// </summary>
        private float m_TimedSwipeTimer;
        /// <summary>
        /// Set by SuspendTimedSwipe, for example while the compendium is open; it stops
        /// UpdateTimedSwipe from counting down.
        /// </summary>
        private bool m_SwipeTimerSuspended;
        private Sequence m_TimedSwipeSequence;
        private CardSelectionZones m_SwiftFootedSelection;

        /// <summary>
        /// One model per deed type, found by linear search on type in Has and Get. The header
        /// passes process deeds in ActiveDeedEffects index order, not in the order of this array. A
        /// type with no entry here can still be flagged active but contributes no effect.
        /// </summary>
        private DeedEffectModel[] baseDeedEffects =
        {
            new DeedSigns(),
            new DeedSerialKillerCaught(),
            new DeedAstrologer(),
            new DeedNobleDeaths(),
            new DeedRats(),
            new DeedTroll(),
            new DeedCormoran(),
            new DeedBathed(),
            new DeedLebioda(),
            new DeedChildren(),
            new DeedEyeballTattoo(),
            new DeedFishing(),
            new DeedWereJalnenor(),
            new DeedSnakeWoman(),
            new DeedDancing(),
            new DeedEntrepreneur(),
            new DeedSerialKillerTricked(),
            new DeedLongLife(),
            new DeedGoldenGoat(),
            new DeedGwent(),
            new DeedAnimals(),
            new DeedCosy(),
            new DeedMerchant(),
            new DeedVranCamp(),
            new DeedTarasque(),
            new DeedShrunkCouple(),
            new DeedHandy(),
            new DeedAntigone(),
            new DeedRoach(),
            new DeedBartek(),
            new DeedHat(),
            new DeedDwarfInventor(),
            new DeedDjinn(),
            new DeedRichHalfling(),
            new DeedPotions(),
            new DeedGlaucus(),
            new DeedRomance(),
            new DeedElfChef(),
            new DeedComedy(),
            new DeedTragedy(),
            new DeedWanderlust(),
            new DeedWild(),
            new DeedAvarice(),
            new DeedTearjerker(),
            new DeedViolence(),
            new DeedCourage(),
            new DeedBearers(),
            new DeedDishonour(),
            new DeedMinigames(),
            new DeedDeeds(),
            new DeedMortal()
        };
        
        /// <summary>
        /// Registered in Awake, ahead of the Start below that subscribes to other services.
        /// </summary>
        private void Awake() {
            Services.Register(this);
        }

        private void Start() {
            // The three OnPostHeaderUpdates handlers are attached in this order: apply the
            // deed-adjusted change, tick immunity timers, then fire the entrepreneur effect.
            m_GameModel.Ref.OnPostHeaderUpdates += ApplyDeedEffectsToHeaderValueChanges;
            m_GameModel.Ref.OnPostHeaderUpdates += DecrementImmunityTimers;
            m_GameModel.Ref.OnPostHeaderUpdates += ProcessCustomVarsOnSwipe;
            
            m_GameModel.Ref.OnCombatWin += OnCombatWin;
            m_GameModel.Ref.OnCombatCompleted += OnCombatCompleted;
            // Both handlers take the node index argument of OnNodeIndexChanged and do not use it.
            m_GameModel.Ref.OnNodeIndexChanged += ResetTimedSwipe;
            m_GameModel.Ref.OnNodeIndexChanged += UpdateObjectiveRatings;
            m_GameModel.Ref.OnCustomValueSet += GameModel_OnCustomValueSet;
            
            m_GameModel.Ref.OnHeaderChanged += GameModel_OnHeaderChanged;
            
            HeaderAdjustmentFeedbackTriggered += HandleHeaderAdjustmentFeedback;

            // When the narrative view model is missing, swipe blocking and the rating refresh on
            // narrative resume are not hooked.
            if (m_NarrativeVM.Ref != null)
            {
                m_NarrativeVM.Ref.SelectionAttempted += CheckForBlockedSwipe;
                m_NarrativeVM.Ref.NarrativeResumed += OnNarrativeResumed;
            }

            // The null-conditional skips the compendium pause logic when no compendium view model
            // exists.
            CompendiumVM?.IsActive.Bind(CompendiumVM_IsActiveChanged);

            m_SwipeTimerSuspended = false;
            // Starts the countdown full and lifts any input lockout.
            ResetTimedSwipe();

            // Each model is initialised once here, whether or not its deed is active.
            foreach (DeedEffectModel deedEffect in baseDeedEffects)
            {
                deedEffect.Init();
            }

            // The star lists are created here, so GetCurrentRating and CalculateObjectiveRatings
            // depend on Start having run.
            m_ObjectivesThreeStarredThisRun = new List<int>();
            m_ObjectivesTwoStarredThisRun = new List<int>();
        }

        /// <summary>
        /// Mirrors the Start subscriptions; everything except the service unregister runs only
        /// while the game model reference is still available.
        /// </summary>
        private void OnDestroy() {
            Services.Unregister(this);
            
            if (m_GameModel.HasRef) {
                m_GameModel.Ref.OnPostHeaderUpdates -= ApplyDeedEffectsToHeaderValueChanges;
                m_GameModel.Ref.OnPostHeaderUpdates -= DecrementImmunityTimers;
                m_GameModel.Ref.OnPostHeaderUpdates -= ProcessCustomVarsOnSwipe;
                
                m_GameModel.Ref.OnCombatWin -= OnCombatWin;
                m_GameModel.Ref.OnCombatCompleted -= OnCombatCompleted;
                m_GameModel.Ref.OnNodeIndexChanged -= ResetTimedSwipe;
                m_GameModel.Ref.OnNodeIndexChanged -= UpdateObjectiveRatings;
                m_GameModel.Ref.OnCustomValueSet -= GameModel_OnCustomValueSet;
                
                m_GameModel.Ref.OnHeaderChanged -= GameModel_OnHeaderChanged;
                
                HeaderAdjustmentFeedbackTriggered -= HandleHeaderAdjustmentFeedback;
                
                if (m_NarrativeVM.Ref != null)
                {
                    m_NarrativeVM.Ref.SelectionAttempted -= CheckForBlockedSwipe;
                    m_NarrativeVM.Ref.NarrativeResumed -= OnNarrativeResumed;
                }
                
                CompendiumVM?.IsActive.Unbind(CompendiumVM_IsActiveChanged);
            }
        }

        /// <summary>
        /// Runs each frame while the narrative view is active. It ticks the swipe timer, then,
        /// unless input is locked, rebuilds or clears the record chain for the card's zone and
        /// applies tilt feedback. The lockout check comes after the timer tick, so the countdown
        /// keeps running while input is locked. The records from the last unlocked frame also stay
        /// in place for the header adjustment sequence to read.
        /// </summary>
        private void Update()
        {
            if (m_NarrativeVM.Ref == null)
            {
                return;
            }

            if (!(bool)m_NarrativeVM.Ref.IsActive)
            {
                return;
            }

            UpdateTimedSwipe();

            CardSelectionZones zone = m_NarrativeVM.Ref.CardZone.Value;
            // During narration the zone comes from the choice made before narration, so the
            // records keep describing that choice; true maps to Left.
            if (m_GameModel.Ref.ProcessingNarration)
            {
                zone = m_GameModel.Ref.ChoiceBeforeNarration ? CardSelectionZones.Left : CardSelectionZones.Right;
            }

            if (m_NarrativeInputs.Ref.PlayerInputLockedOut)
            {
                return;
            }

            // Only a Left or Right zone has a card outcome to preview. Any other zone empties the
            // chain, so ApplyDeedEffectsToHeaderValueChanges finds no Final record and does
            // nothing.
            if (zone == CardSelectionZones.Left || zone == CardSelectionZones.Right)
            {
                GenerateHeaderStateChangeRecords(zone == CardSelectionZones.Left);
            }
            else
            {
                ClearHeaderStateChangeRecords();
            }

            ApplyDeedTiltFeedback();
        }

        /// <summary>
        /// Pauses the countdown and its tween while the compendium is shown, and resumes both when
        /// it hides. Nothing happens until TimedSwipeSequence has been assigned from outside.
        /// </summary>
        private void CompendiumVM_IsActiveChanged(bool isVisible)
        {
            if (m_TimedSwipeSequence is null)
            {
                return;
            }
            
            if (isVisible)
            {
                SuspendTimedSwipe(true);
                
                if (m_TimedSwipeSequence.IsPlaying())
                {
                    m_TimedSwipeSequence.Pause();
                }
            }
            else
            {
                SuspendTimedSwipe(false);
                
                if (!m_TimedSwipeSequence.IsPlaying())
                {
                    m_TimedSwipeSequence.Play();
                }
            }
        }

        /// <summary>
        /// Reacts only when CI_Headers_Bonus_Increased_By_3 is set to a positive value, and then
        /// reveals the sorcerer and monster header values.
        /// </summary>
        private void GameModel_OnCustomValueSet(CustomType customID, int valueBefore, int value)
        {
            if (customID != CustomType.CI_Headers_Bonus_Increased_By_3 || value <= 0)
            {
                return;
            }

            ShowHeaderValues(HeaderType.sorcerer);
            ShowHeaderValues(HeaderType.monster);
        }

        /// <summary>
        /// Forwards the model's change unchanged when no deed contributes header adjustment
        /// feedback, or when there is no FromCard record. Otherwise the view is held at the value
        /// the card alone would give; EndHeaderAdjustmentSequence later animates from there to the
        /// final value.
        /// </summary>
        private void GameModel_OnHeaderChanged(int uid, int before, int after, bool silentUpdate)
        {
            //just pass through if no deeds currently contributing to header adjustment feedback
            if (!m_HeaderAdjustmentContributors.Any())
            {
                OnHeaderChanged?.Invoke(uid, before, after, silentUpdate);
                return;
            }

            //otherwise, display the header value before the player's card choice (travels backwards in time)
            //this way player can see what their choice did
            
            //but we need to take the final change value for the header in question and add that to the previous value
            //because we want to see the value BEFORE the final change (travels backwards in time)
            HeaderStateChange card = m_HeaderStateChanges.FirstOrDefault(r => r.ChangeType == HeaderChangeType.FromCard);

            if (card is null)
            {
                OnHeaderChanged?.Invoke(uid, before, after, silentUpdate);
                return;
            }
                
            // Example: snapshot 40 and card delta +10 send 50 as the after value with silentUpdate
            // true, so the view lands on the card-only result without animating.
            int pretendPreviousValue = m_PreviousHeaderState.Values[(HeaderType)uid] + card.Header.Values[(HeaderType)uid];
            OnHeaderChanged?.Invoke(uid, before, pretendPreviousValue, true);
        }

        /// <summary>
        /// Called when a selection is attempted; no blocking applies while narration is processing.
        /// The human block is checked first and returns after its banner, so at most one banner is
        /// requested per attempt.
        /// </summary>
        private void CheckForBlockedSwipe(CardSelectionZones state)
        {
            if (m_GameModel.Ref.ProcessingNarration)
            {
                return;
            }
            
            bool blockHumans = m_GameModel.Ref.CurrentContext.GetCustomVar(CustomType.blocked_response_human_no).value > 0;
            bool blockMageYesStat = m_GameModel.Ref.CurrentContext.GetCustomVar(CustomType.blocked_response_mage_yes).value > 0;
            bool blockMageNoStat = m_GameModel.Ref.CurrentContext.GetCustomVar(CustomType.blocked_response_mage_no).value > 0;
            
            //check deed active overrides
            ObjectiveType killerCaughtObjectiveType = 0;
            // Selecting the serial killer caught objective forces the human block on and becomes
            // the objective reported by OnSwipeBlocked.
            if (m_ObjectiveSelectionVM.Ref.Selection is not null)
            {
                for (int i = 0, count = m_ObjectiveSelectionVM.Ref.Selection.Length; i < count; i++)
                {
                    ObjectiveType objectiveID = (ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[i].index;
                    if (objectiveID == ObjectiveType.deed_serialkillercaught)
                    {
                        killerCaughtObjectiveType = objectiveID;
                        blockHumans = true;
                    }
                }
            }
            
            if (blockHumans)
            {
                // Despite the local name, this list holds the traits whose cards are blocked: a
                // Left swipe is refused on nodes whose bearer trait is Human, EvilLutistan or
                // None.
                List<TraitType> exemptionsHumans = new List<TraitType>();
                exemptionsHumans.Add(TraitType.Human);
                exemptionsHumans.Add(TraitType.EvilLutistan);
                exemptionsHumans.Add(TraitType.None);

                if (IsSwipeBlocked(state, CardSelectionZones.Left, exemptionsHumans, killerCaughtObjectiveType))
                {
                    string text = "blocked_response_human_no".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
                    m_BannerManager.Ref.RequestHeaderBanner(text, true);
                    return;
                }
            }

            if (blockMageYesStat || blockMageNoStat)
            {
                List<TraitType> exemptionsMages = new List<TraitType>();
                exemptionsMages.Add(TraitType.Magic);
                exemptionsMages.Add(TraitType.MagicMonster);
                exemptionsMages.Add(TraitType.MagicOther);

                // When both mage vars are set, the yes variant wins: it chooses both the Right
                // direction and its own banner text.
                string text = blockMageYesStat ? "blocked_response_mage_yes".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex] : "blocked_response_mage_no".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];

                if (IsSwipeBlocked(state, blockMageYesStat ? CardSelectionZones.Right : CardSelectionZones.Left, exemptionsMages, killerCaughtObjectiveType))
                {
                    m_BannerManager.Ref.RequestHeaderBanner(text, true);
                }
            }
        }

        private Sequence m_ComedySequence;
        #endregion
        
        #region Header Change Processing
        
        /// <summary>
        /// Delta records in pipeline order. Whenever the chain is non-empty, FromCard is first and
        /// Final is last.
        /// </summary>
        private List<HeaderStateChange> m_HeaderStateChanges = new List<HeaderStateChange>();
        private List<HeaderStateChange> m_UniqueDeedEffects = new List<HeaderStateChange>();
        private List<HeaderStateChange> m_NormaliseDeedEffects = new List<HeaderStateChange>();
        /// <summary>
        /// Custom var increments collected from deed models in ProcessPostHeaderChangeEffects;
        /// ClearHeaderStateChangeRecords empties it along with the records.
        /// </summary>
        private Dictionary<CustomType, int> m_CustomVarEffects = new Dictionary<CustomType, int>();
        /// <summary>
        /// Accumulates delta time without ever resetting, and drives the shake sine waves.
        /// </summary>
        private float m_TiltFeedbackTimer;
        
        /// <summary>
        /// Deeds whose normaliser pass returned a state and that have
        /// enableHeaderAdjustmentFeedback set. It is rebuilt by each ProcessAllNormaliseEffects and
        /// left untouched by ClearHeaderStateChangeRecords.
        /// </summary>
        private List<DeedEffectModel> m_HeaderAdjustmentContributors = new List<DeedEffectModel>();

        /// <summary>
        /// Builds one entry per header that at least one active deed multiplies; headers with no
        /// multipliers are left out. Per-deed totals combine additively around 1, so deeds giving
        /// 1.5 and 1.2 total 1 + 0.5 + 0.2 = 1.7, not 1.8. FinalValue is InitialValue times that
        /// total, rounded, so 10 becomes 17.
        /// </summary>
        public List<HeaderMultiplier> GetAllHeaderMultipliers(HeaderState headerState)
        {
            var allMultipliers = new List<HeaderMultiplier>();
            foreach (KeyValuePair<HeaderType, int> element in headerState.Values)
            {
                HeaderMultiplier headerMultiplier = new HeaderMultiplier { DeedMultipliers = new List<DeedMultiplier>() };
                List<DeedMultiplier> multipliers = GetDeedHeaderMultipliers(element);
                if (multipliers.Count > 0)
                {
                    headerMultiplier.Header = element.Key;
                    headerMultiplier.InitialValue = element.Value;
                    headerMultiplier.DeedMultipliers = multipliers;
                    float totalMultiplier = 1.0f;
                    foreach (DeedMultiplier multiplier in multipliers)
                    {
                        totalMultiplier += (multiplier.TotalMultiplier - 1f);
                    }
                    headerMultiplier.TotalMultiplier = totalMultiplier;
                    // Mathf.RoundToInt sends exact halves to the even integer, so 5 × 1.5 = 7.5
                    // becomes 8 while 3 × 1.5 = 4.5 becomes 4.
                    headerMultiplier.FinalValue = Mathf.RoundToInt(headerMultiplier.InitialValue * headerMultiplier.TotalMultiplier);
                    allMultipliers.Add(headerMultiplier);
                }
            }
            return allMultipliers;
        }

        /// <summary>
        /// Chains each active deed's unique pass, giving every model the state returned by the
        /// previous one. It starts from a copy of the four values rather than the caller's object.
        /// A null result means the deed changed nothing and leaves no record. Each record holds the
        /// returned state object, so the last record carries the cumulative result.
        /// </summary>
        public void ProcessAllUniqueDeedEffects(HeaderState headerState)
        {
            m_UniqueDeedEffects.Clear();
            HeaderState state = new HeaderState();
            state.Values[HeaderType.human] = headerState.Values[HeaderType.human];
            state.Values[HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman];
            state.Values[HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer];
            state.Values[HeaderType.monster] = headerState.Values[HeaderType.monster];
            for (int i = 0; i < ActiveEffects.Length; i++) {
                // Deeds are processed in ObjectiveType order. An active index with no model logs a
                // warning from Has and is skipped.
                if (!ActiveEffects[i] || !Has(i, out DeedEffectModel deedEffect)) continue;
                HeaderState result = deedEffect.ProcessUniqueDeedEffects(state);
                if (result is null) continue;
                state = result;
                var uniqueRecord = new HeaderStateChange
                {
                    ChangeDescription = deedEffect.type.ToString(),
                    Header = state
                };
                m_UniqueDeedEffects.Add(uniqueRecord);
            }
        }
        
        #region Normalisers

        public Sprite StarOn => m_StarOn;
        public Sprite StarOff => m_StarOff;

        /// <summary>
        /// Chains the normaliser passes the same way as the unique pass, and also rebuilds the
        /// feedback contributor list. A deed counts as a contributor only if its pass returned a
        /// state.
        /// </summary>
        public void ProcessAllNormaliseEffects(HeaderState headerState)
        {
            m_NormaliseDeedEffects.Clear();
            m_HeaderAdjustmentContributors.Clear();
            HeaderState state = new HeaderState();
            state.Values[HeaderType.human] = headerState.Values[HeaderType.human];
            state.Values[HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman];
            state.Values[HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer];
            state.Values[HeaderType.monster] = headerState.Values[HeaderType.monster];
            for (int i = 0; i < ActiveEffects.Length; i++) {
                if (!ActiveEffects[i] || !Has(i, out DeedEffectModel deedEffect)) continue;
                HeaderState result = deedEffect.ProcessNormaliseDeedEffects(state);
                if (result is null) continue;
                state = result;
                var normaliseRecord = new HeaderStateChange
                {
                    ChangeDescription = deedEffect.type.ToString(),
                    Header = state
                };
                m_NormaliseDeedEffects.Add(normaliseRecord);

                if (deedEffect.Parameters.enableHeaderAdjustmentFeedback)
                {
                    m_HeaderAdjustmentContributors.Add(deedEffect);
                }
            }
        }
        #endregion
        
        #region Multipliers
        /// <summary>
        /// Asks every active deed for its factors on one header, passing that deed's own variable
        /// multiplier. Deeds returning an empty list are left out. Within a deed the factors are
        /// also summed around 1, so 1.1 and 1.1 give 1.2.
        /// </summary>
        private List<DeedMultiplier> GetDeedHeaderMultipliers(KeyValuePair<HeaderType, int> element)
        {
            List<DeedMultiplier> multipliers = new List<DeedMultiplier>();
            for (int i = 0; i < ActiveEffects.Length; i++) {
                if (!ActiveEffects[i] || !Has(i, out DeedEffectModel deedEffect))
                {
                    continue;
                }
                List<float> calculatedMultipliers = deedEffect.CalculateMultipliers(element, deedEffect.GetVariableMultiplier());
                if (calculatedMultipliers.Count > 0)
                {
                    var deedMultiplier = new DeedMultiplier { DeedName = deedEffect.type.ToString(), Multipliers = calculatedMultipliers };
                    float totalMultiplier = 1.0f;
                    foreach (var multi in deedMultiplier.Multipliers)
                    {
                        totalMultiplier += (multi - 1f);
                    }
                    deedMultiplier.TotalMultiplier = totalMultiplier;
                    multipliers.Add(deedMultiplier);
                }
            }

            return multipliers;
        }
        #endregion

        /// <summary>
        /// Copies the four values into the record's own Header through nested initializers, so
        /// later edits to workingHeader never alter stored records. This depends on a new
        /// HeaderStateChange already holding a Header with a Values dictionary.
        /// </summary>
        private HeaderStateChange GenerateRecord(HeaderState header, HeaderChangeType changeType, string changeDescription)
        {
            var record = new HeaderStateChange
            {
                ChangeType = changeType, ChangeDescription = changeDescription,
                Header =
                {
                    Values =
                    {
                        [HeaderType.human] = header.Values[HeaderType.human],
                        [HeaderType.nonhuman] = header.Values[HeaderType.nonhuman],
                        [HeaderType.sorcerer] = header.Values[HeaderType.sorcerer],
                        [HeaderType.monster] = header.Values[HeaderType.monster]
                    }
                }
            };
            return record;
        }
        
        public void ShowHeaderChangeIcons()
        {
            OnShowHeaderChangeIcons?.Invoke();
        }

        public void HideHeaderChangeIcons()
        {
            OnHideHeaderChangeIcons?.Invoke();
        }

        public void HideHeaderValues()
        {
            OnHideHeaderValues?.Invoke();
        }

        /// <summary>
        /// Also called from GameModel_OnCustomValueSet for the sorcerer and monster headers.
        /// </summary>
        public void ShowHeaderValues(HeaderType headerType)
        {
            OnShowHeaderValues?.Invoke(headerType);
        }

        /// <summary>
        /// Returns true when the current node's load data holds any custom element whose uid
        /// matches the given type. The element's value is never read, so its presence alone exempts
        /// the node.
        /// </summary>
        private bool CheckExemption(CustomType exemptionType)
        {
            int nodeIndex = m_GameModel.Ref.CurrentNodeIndex;
            foreach (DataElement element in m_NodeManager.Ref.nodeData.load[nodeIndex].values)
            {
                if (element.type == DataElementType.custom && element.uid == (int)exemptionType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Leaves m_HeaderAdjustmentContributors and m_PreviousHeaderState as they were.
        /// </summary>
        private void ClearHeaderStateChangeRecords()
        {
            m_HeaderStateChanges.Clear();
            m_CustomVarEffects.Clear();
        }
        
        /// <summary>
        /// Builds the record chain for the side being previewed. Every record holds deltas, not
        /// absolute values. FromCard is the raw card change, and each later step rewrites
        /// workingHeader and appends a snapshot. Final is what ApplyDeedEffectsToHeaderValueChanges
        /// applies. Steps that change nothing, such as an inactive second life or a cap that no
        /// header exceeds, add no record.
        /// </summary>
        private void GenerateHeaderStateChangeRecords(bool isLeft)
        {
            ClearHeaderStateChangeRecords();
            
            // Absolute values before the choice, used later to turn the deltas back into displayed
            // header values.
            m_PreviousHeaderState = new HeaderState
            {
                Values =
                {
                    [HeaderType.human] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.human),
                    [HeaderType.nonhuman] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.nonhuman),
                    [HeaderType.sorcerer] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.sorcerer),
                    [HeaderType.monster] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.monster)
                }
            };
            
            HeaderState defaultChanges = GetCardBasedHeaderChanges(isLeft);
            // Working copy, so the FromCard record keeps the raw card values while later steps
            // edit this one.
            HeaderState workingHeader = new HeaderState
            {
                Values =
                {
                    [HeaderType.human] = defaultChanges.Values[HeaderType.human],
                    [HeaderType.nonhuman] = defaultChanges.Values[HeaderType.nonhuman],
                    [HeaderType.sorcerer] = defaultChanges.Values[HeaderType.sorcerer],
                    [HeaderType.monster] = defaultChanges.Values[HeaderType.monster]
                }
            };
            var recordCardChange = GenerateRecord(defaultChanges, HeaderChangeType.FromCard, "Card");
            m_HeaderStateChanges.Add(recordCardChange);

            // A node carrying deedeffect_exemption skips every deed step, the cap and the safety
            // net, so Final equals the raw card change.
            if (CheckExemption(CustomType.deedeffect_exemption))
            {
                var exemptChange = new HeaderStateChange{ChangeType = HeaderChangeType.Final, ChangeDescription = "Final"};
                exemptChange.Header.Values[HeaderType.human] = workingHeader.Values[HeaderType.human];
                exemptChange.Header.Values[HeaderType.nonhuman] = workingHeader.Values[HeaderType.nonhuman];
                exemptChange.Header.Values[HeaderType.sorcerer] = workingHeader.Values[HeaderType.sorcerer];
                exemptChange.Header.Values[HeaderType.monster] = workingHeader.Values[HeaderType.monster];
                m_HeaderStateChanges.Add(exemptChange);
                return;
            }

            ProcessAllUniqueDeedEffects(workingHeader);
            // Each record's Header is already cumulative, so copying every record in turn leaves
            // the last one's values; with no records, workingHeader is unchanged. The
            // UniqueEffects record is added either way.
            foreach (HeaderStateChange uniqueChange in m_UniqueDeedEffects)
            {
                workingHeader.Values[HeaderType.human] = uniqueChange.Header.Values[HeaderType.human];
                workingHeader.Values[HeaderType.nonhuman] = uniqueChange.Header.Values[HeaderType.nonhuman];
                workingHeader.Values[HeaderType.sorcerer] = uniqueChange.Header.Values[HeaderType.sorcerer];
                workingHeader.Values[HeaderType.monster] = uniqueChange.Header.Values[HeaderType.monster];
            }
            m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.UniqueEffects, "UniqueEffects"));

            ProcessAllNormaliseEffects(workingHeader);
            foreach (HeaderStateChange normaliseChange in m_NormaliseDeedEffects)
            {
                workingHeader.Values[HeaderType.human] = normaliseChange.Header.Values[HeaderType.human];
                workingHeader.Values[HeaderType.nonhuman] = normaliseChange.Header.Values[HeaderType.nonhuman];
                workingHeader.Values[HeaderType.sorcerer] = normaliseChange.Header.Values[HeaderType.sorcerer];
                workingHeader.Values[HeaderType.monster] = normaliseChange.Header.Values[HeaderType.monster];
            }
            m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.Normalisers, "Normalisers"));

            // Only headers returned by GetAllHeaderMultipliers are rewritten; the rest keep their
            // value.
            List<HeaderMultiplier> multipliers = GetAllHeaderMultipliers(workingHeader);
            foreach (HeaderMultiplier multi in multipliers)
            {
                workingHeader.Values[multi.Header] = multi.FinalValue;
            }
            m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.Multipliers, "Multipliers"));

            // Second life scales all four deltas with the same half-to-even rounding. For example,
            // a multiplier of 0.5 turns -7 into -3.5, which rounds to -4.
            bool secondLifeActive = m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.second_life_active) > 0;
            float multiplier = DeedEffectParameters.DeedAntigoneParameters.secondLifeMultiplier;
            if (secondLifeActive)
            {
                workingHeader.Values[HeaderType.human] = Mathf.RoundToInt(workingHeader.Values[HeaderType.human] * multiplier);
                
                workingHeader.Values[HeaderType.nonhuman] = Mathf.RoundToInt(workingHeader.Values[HeaderType.nonhuman] * multiplier);
                
                workingHeader.Values[HeaderType.sorcerer] = Mathf.RoundToInt(workingHeader.Values[HeaderType.sorcerer] * multiplier);
                
                workingHeader.Values[HeaderType.monster] = Mathf.RoundToInt(workingHeader.Values[HeaderType.monster] * multiplier);
                
                m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.SecondLife, "SecondLife"));
            }

            //modify the change in case of immunity
            int potentialLawValue = ResolveImmunity(HeaderType.human, workingHeader.Values[HeaderType.human]);
            int potentialChurchValue = ResolveImmunity(HeaderType.nonhuman, workingHeader.Values[HeaderType.nonhuman]);
            int potentialGoldValue = ResolveImmunity(HeaderType.sorcerer, workingHeader.Values[HeaderType.sorcerer]);
            int potentialPowerValue = ResolveImmunity(HeaderType.monster, workingHeader.Values[HeaderType.monster]);
            // ResolveImmunity zeroes a delta when an immunity var covers it, and the Immunity
            // record is written only if at least one header changed. Example: with
            // T_Negative_Any_Immunity active, deltas -8 and +5 become 0 and +5.
            if (workingHeader.Values[HeaderType.human] != potentialLawValue ||
                workingHeader.Values[HeaderType.nonhuman] != potentialChurchValue ||
                workingHeader.Values[HeaderType.sorcerer] != potentialGoldValue ||
                workingHeader.Values[HeaderType.monster] != potentialPowerValue)
            {
                workingHeader.Values[HeaderType.human] = potentialLawValue;
                workingHeader.Values[HeaderType.nonhuman] = potentialChurchValue;
                workingHeader.Values[HeaderType.sorcerer] = potentialGoldValue;
                workingHeader.Values[HeaderType.monster] = potentialPowerValue;
                m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.Immunity, "Immunity"));
            }

            //modify the changes in case of header value overflow
            int currentLawValue = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.human);
            int currentChurchValue = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int currentGoldValue = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int currentPowerValue = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.monster);
            bool overFlowed = false;
            // The cap acts on rises only. With current 95 and delta +10, the delta becomes 5, so
            // the header lands on 100. Falls pass through here and are left to the safety net.
            int headerCap = 100;
            if (currentLawValue + workingHeader.Values[HeaderType.human] > headerCap)
            {
                workingHeader.Values[HeaderType.human] = headerCap - currentLawValue;
                overFlowed = true;
            }
            if (currentChurchValue + workingHeader.Values[HeaderType.nonhuman] > headerCap)
            {
                workingHeader.Values[HeaderType.nonhuman] = headerCap - currentChurchValue;
                overFlowed = true;
            }
            if (currentGoldValue + workingHeader.Values[HeaderType.sorcerer] > headerCap)
            {
                workingHeader.Values[HeaderType.sorcerer] = headerCap - currentGoldValue;
                overFlowed = true;
            }
            if (currentPowerValue + workingHeader.Values[HeaderType.monster] > headerCap)
            {
                workingHeader.Values[HeaderType.monster] = headerCap - currentPowerValue;
                overFlowed = true;
            }
            if (overFlowed)
            {
                m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.Cap, "Cap"));
            }

            // Unless the node carries safetynet_exemption, the human, nonhuman and sorcerer deltas
            // go through ApplySafetyNet after the cap. A delta capped to reach exactly 100 can
            // therefore still be pulled down to the safety net value.
            if (!CheckExemption(CustomType.safetynet_exemption))
            {
                bool safetyNetTriggered = false;

                int proposedLawValue = workingHeader.Values[HeaderType.human];
                int lawValueAfterChanges = ApplySafetyNet(currentLawValue, proposedLawValue);
                if (lawValueAfterChanges != proposedLawValue)
                {
                    workingHeader.Values[HeaderType.human] = lawValueAfterChanges;
                    safetyNetTriggered = true;
                }

                int proposedChurchValue = workingHeader.Values[HeaderType.nonhuman];
                int churchValueAfterChanges = ApplySafetyNet(currentChurchValue, proposedChurchValue);
                if (churchValueAfterChanges != proposedChurchValue)
                {
                    workingHeader.Values[HeaderType.nonhuman] = churchValueAfterChanges;
                    safetyNetTriggered = true;
                }

                int proposedGoldValue = workingHeader.Values[HeaderType.sorcerer];
                int goldValueAfterChanges = ApplySafetyNet(currentGoldValue, proposedGoldValue);
                if (goldValueAfterChanges != proposedGoldValue)
                {
                    workingHeader.Values[HeaderType.sorcerer] = goldValueAfterChanges;
                    safetyNetTriggered = true;
                }

                if (safetyNetTriggered)
                {
                    m_HeaderStateChanges.Add(GenerateRecord(workingHeader, HeaderChangeType.SafetyNet, "Safety Net"));
                }
            }

            // Final comes last and is the only record ApplyDeedEffectsToHeaderValueChanges
            // applies.
            var finalChange = new HeaderStateChange{ChangeType = HeaderChangeType.Final, ChangeDescription = "Final"};
            finalChange.Header.Values[HeaderType.human] = workingHeader.Values[HeaderType.human];
            finalChange.Header.Values[HeaderType.nonhuman] = workingHeader.Values[HeaderType.nonhuman];
            finalChange.Header.Values[HeaderType.sorcerer] = workingHeader.Values[HeaderType.sorcerer];
            finalChange.Header.Values[HeaderType.monster] = workingHeader.Values[HeaderType.monster];
            m_HeaderStateChanges.Add(finalChange);
        }

        /// <summary>
        /// Returns the delta to use. A rise that would reach 100 from below SafetyNetUpperThreshold
        /// is replaced so the header lands on HighSafetyNet. A fall that would reach 0 from above
        /// SafetyNetLowerThreshold lands on LowSafetyNet instead. Example with HighSafetyNet 95:
        /// current 80 and +25 give 15, so 80 becomes 95. A zero delta, or a current value on the
        /// far side of its threshold, is returned unchanged.
        /// </summary>
        private int ApplySafetyNet(int currentHeader, int headerChange)
        {
            NarrativeBalance narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
            int highThreshold = narrativeBalance.SafetyNetUpperThreshold;
            int lowThreshold = narrativeBalance.SafetyNetLowerThreshold;
            int safetyNetHigh = narrativeBalance.HighSafetyNet;               //the high SN will be this value if triggered
            int safetyNetLow = narrativeBalance.LowSafetyNet;             //the low SN will be this value if triggered
            
            int headerValueAfterChanges = headerChange;
            if (headerChange > 0)
            {
                if (currentHeader < highThreshold)
                {
                    if (currentHeader + headerChange >= 100) //100 is game over threshold
                    {
                        headerValueAfterChanges = safetyNetHigh - currentHeader;
                    }
                }
            }
            else if (headerChange < 0)
            {
                if (currentHeader > lowThreshold)
                {
                    if (currentHeader + headerChange <= 0) //0 is game over threshold
                    {
                        headerValueAfterChanges = safetyNetLow - currentHeader;
                    }
                }
            }

            return headerValueAfterChanges;
        }

        /// <summary>
        /// Writes the shared input lockout flag. ResetTimedSwipe and the header adjustment sequence
        /// also write it, so the last writer wins.
        /// </summary>
        public void SetSwipeLockout(bool locked)
        {
            m_NarrativeInputs.Ref.PlayerInputLockedOut = locked;
        }

        /// <summary>
        /// Handler for OnPostHeaderUpdates. It takes the current context values, swaps the card's
        /// default contribution for the Final record's delta, and writes the result through the
        /// four deedActivationEffect elements in human, nonhuman, sorcerer, monster order. With no
        /// Final record, as when Update last saw no Left or Right zone, it does nothing.
        /// </summary>
        private void ApplyDeedEffectsToHeaderValueChanges(bool isLeft)
        {
            var previousHeaderState = new HeaderState
            {
                Values =
                {
                    [HeaderType.human] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.human),
                    [HeaderType.nonhuman] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.nonhuman),
                    [HeaderType.sorcerer] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.sorcerer),
                    [HeaderType.monster] = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.monster)
                }
            };
            
            HeaderState defaultChanges = GetCardBasedHeaderChanges(isLeft);

            HeaderStateChange finalView = m_HeaderStateChanges.FirstOrDefault(r => r.ChangeType == HeaderChangeType.Final);
            if (finalView is null)
            {
                //no change
                return;
            }

            //final - initialView = change
            var change = new HeaderState()
            {
                Values =
                {
                    [HeaderType.human] = previousHeaderState.Values[HeaderType.human] + finalView.Header.Values[HeaderType.human] - defaultChanges.Values[HeaderType.human],
                    [HeaderType.nonhuman] = previousHeaderState.Values[HeaderType.nonhuman] + finalView.Header.Values[HeaderType.nonhuman] - defaultChanges.Values[HeaderType.nonhuman],
                    [HeaderType.sorcerer] = previousHeaderState.Values[HeaderType.sorcerer] + finalView.Header.Values[HeaderType.sorcerer] - defaultChanges.Values[HeaderType.sorcerer],
                    [HeaderType.monster] = previousHeaderState.Values[HeaderType.monster] + finalView.Header.Values[HeaderType.monster] - defaultChanges.Values[HeaderType.monster]
                }
            };
            
            // Only the presence of an Immunity record matters here, not which header it changed.
            HeaderStateChange immunityView = m_HeaderStateChanges.FirstOrDefault(r => r.ChangeType == HeaderChangeType.Immunity);
            if (immunityView is not null)
            {
                OnImmunityTriggered?.Invoke();
            }

            // Example: context human 50, card default +10 and Final +6 give 50 + 6 - 10 = 46. When
            // Final equals the card change, as on an exempt node, the written value is the context
            // value itself.
            ConstantDataElements.deedActivationEffect[0].SetValue(change.Values[HeaderType.human]);
            ConstantDataElements.deedActivationEffect[1].SetValue(change.Values[HeaderType.nonhuman]);
            ConstantDataElements.deedActivationEffect[2].SetValue(change.Values[HeaderType.sorcerer]);
            ConstantDataElements.deedActivationEffect[3].SetValue(change.Values[HeaderType.monster]);
            m_GameModel.Ref.IntegrateOutcomes(ConstantDataElements.deedActivationEffect);

            // Subtracting the card default gives the before state for post-change effects; in the
            // example above the effects see 40 before and 46 after.
            previousHeaderState.Values[HeaderType.human] -= defaultChanges.Values[HeaderType.human];
            previousHeaderState.Values[HeaderType.nonhuman] -= defaultChanges.Values[HeaderType.nonhuman];
            previousHeaderState.Values[HeaderType.sorcerer] -= defaultChanges.Values[HeaderType.sorcerer];
            previousHeaderState.Values[HeaderType.monster] -= defaultChanges.Values[HeaderType.monster];
            ProcessPostHeaderChangeEffects(previousHeaderState, change);
            
            // Runs after the outcome is integrated, so the feedback sequence starts once the
            // adjusted headers are in the model.
            CheckForHeaderAdjustmentEffects();
        }

        /// <summary>
        /// Each active deed may add entries to m_CustomVarEffects; every entry is then applied to
        /// the context as an increment, one value per custom var.
        /// </summary>
        private void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after)
        {
            for (int i = 0; i < ActiveEffects.Length; i++)
            {
                if (ActiveEffects[i] && Has(i, out DeedEffectModel deedEffect))
                {
                    deedEffect.ProcessPostHeaderChangeEffects(before, after, m_CustomVarEffects);
                }
            }

            foreach (KeyValuePair<CustomType, int> customVarEffect in m_CustomVarEffects)
            {
                m_GameModel.Ref.CurrentContext.IncrementCustomVarValue(customVarEffect.Key, customVarEffect.Value);
            }
        }

        /// <summary>
        /// Raised after a swipe when at least one contributor exists; Start subscribes
        /// HandleHeaderAdjustmentFeedback to it.
        /// </summary>
        public event DeedEffectManager.HeaderAdjustmentFeedbackDelegate HeaderAdjustmentFeedbackTriggered;
        public delegate void HeaderAdjustmentFeedbackDelegate();
        
        private void CheckForHeaderAdjustmentEffects()
        {
            if (!m_HeaderAdjustmentContributors.Any())
            {
                return;
            }
            
            HeaderAdjustmentFeedbackTriggered?.Invoke();
        }

        /// <summary>
        /// Kills any running sequence first, so a new trigger restarts the timing. Callbacks at 0
        /// and at HeaderAdjustmentDuration bracket a window in which input stays locked.
        /// </summary>
        private void HandleHeaderAdjustmentFeedback()
        {
            m_HeaderAdjustmentSequence?.Kill();

            m_HeaderAdjustmentSequence = DOTween.Sequence();
            float time = 0f;
            m_HeaderAdjustmentSequence.InsertCallback(time, StartHeaderAdjustmentSequence);
            time += m_Feel.HeaderAdjustmentDuration;
            m_HeaderAdjustmentSequence.InsertCallback(time, EndHeaderAdjustmentSequence);
        }

        private void StartHeaderAdjustmentSequence()
        {
            m_NarrativeInputs.Ref.PlayerInputLockedOut = true;
        }

        /// <summary>
        /// Unlocks input, then animates each header from its card-only value to its final value,
        /// both rebuilt from m_PreviousHeaderState. Example: snapshot 40, card +10 and Final +6
        /// animate from 50 to 46. If either record is missing it returns before the animation and
        /// the contributor callbacks.
        /// </summary>
        private void EndHeaderAdjustmentSequence()
        {
            m_NarrativeInputs.Ref.PlayerInputLockedOut = false;

            HeaderStateChange card = m_HeaderStateChanges.FirstOrDefault(r => r.ChangeType == HeaderChangeType.FromCard);
            if (card is null)
            {
                return;
            }

            HeaderStateChange final = m_HeaderStateChanges.FirstOrDefault(r => r.ChangeType == HeaderChangeType.Final);
            if (final is null)
            {
                return;
            }

            int previousLaw = m_PreviousHeaderState.Values[HeaderType.human];
            int lawFromCard = previousLaw + card.Header.Values[HeaderType.human];
            int lawFinal = previousLaw + final.Header.Values[HeaderType.human];
            int previousChurch = m_PreviousHeaderState.Values[HeaderType.nonhuman];
            int churchFromCard = previousChurch + card.Header.Values[HeaderType.nonhuman];
            int churchFinal = previousChurch + final.Header.Values[HeaderType.nonhuman];
            int previousGold = m_PreviousHeaderState.Values[HeaderType.sorcerer];
            int goldFromCard = previousGold + card.Header.Values[HeaderType.sorcerer];
            int goldFinal = previousGold + final.Header.Values[HeaderType.sorcerer];
            int previousPower = m_PreviousHeaderState.Values[HeaderType.monster];
            int powerFromCard = previousPower + card.Header.Values[HeaderType.monster];
            int powerFinal = previousPower + final.Header.Values[HeaderType.monster];

            OnHeaderChanged?.Invoke((int)HeaderType.human, lawFromCard, lawFinal, false);
            OnHeaderChanged?.Invoke((int)HeaderType.nonhuman, churchFromCard, churchFinal, false);
            OnHeaderChanged?.Invoke((int)HeaderType.sorcerer, goldFromCard, goldFinal, false);
            OnHeaderChanged?.Invoke((int)HeaderType.monster, powerFromCard, powerFinal, false);

            foreach (DeedEffectModel contributor in m_HeaderAdjustmentContributors)
            {
                contributor.OnEffectTriggered?.Invoke();
            }
        }
        #endregion

        #region Enable/Disable
        /// <summary>
        /// Game-feel tuning read through designer vars on every access; it supplies the adjustment
        /// duration and the shake parameters.
        /// </summary>
        private DeedFeedbackParameters m_Feel => m_DesignerVars.Ref.GameFeel.DeedFeedback;
        
        /// <summary>
        /// Casts the index to ObjectiveType. When no model matches, the out value is null and a
        /// warning is logged.
        /// </summary>
        public bool Has(int index, out DeedEffectModel deedEffect)
        {
            return Has((ObjectiveType)index, out deedEffect);
        }
        
        private bool Has(ObjectiveType type, out DeedEffectModel deedEffect) {
            deedEffect = Array.Find(baseDeedEffects, e => e.type == type);
                
            if (deedEffect is null) {
                Log.Warning(string.Format("No effect found for type: {0}", type), null, null, default(Log.Redirect));
            }

            return deedEffect is not null;
        }
        
        /// <summary>
        /// Checks the three immunity vars against the sign of a proposed delta. T_Plus_Any_Immunity
        /// covers any non-zero delta, T_Negative_Any_Immunity covers negative ones, and
        /// T_Negative_Any_Except_Power_Immunity covers negative ones on every header except
        /// monster. With the default value of 0, every branch is false.
        /// </summary>
        public bool ImmunityActive(HeaderType header, int value = 0)
        {
            if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.T_Plus_Any_Immunity) > 0 && value != 0)
            {
                return true;
            }
            if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.T_Negative_Any_Immunity) > 0 && value < 0)
            {
                return true;
            }
            if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.T_Negative_Any_Except_Power_Immunity) > 0 && value < 0 && header != HeaderType.monster)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores a request shorter than the turns already active on customType; an equal length
        /// is accepted. A non-immediate request goes into the matching turns var, which
        /// DecrementImmunityTimer moves into the active var on the next post-header update. An
        /// immediate one sets the active var now and zeroes the pending var. Types other than the
        /// three immunities are ignored.
        /// </summary>
        public void RegisterImmunity(CustomType customType, int numTurns, bool immediate)
        {
            int currentTurns = m_GameModel.Ref.CurrentContext.GetCustomVarValue(customType);
            if (numTurns < currentTurns)
            {
                return;
            }

            CustomType turnsVar;
            switch (customType)
            {
                case CustomType.T_Negative_Any_Except_Power_Immunity:
                    turnsVar = CustomType.T_Negative_Any_Except_Power_Immunity_Turns;
                    break;
                case CustomType.T_Plus_Any_Immunity:
                    turnsVar = CustomType.T_Plus_Any_Immunity_Turns;
                    break;
                case CustomType.T_Negative_Any_Immunity:
                    turnsVar = CustomType.T_Negative_Any_Immunity_Turns;
                    break;
                default:
                    return;
            }

            if (immediate)
            {
                m_GameModel.Ref.CurrentContext.SetCustomVarValue(customType, numTurns);
                numTurns = 0;
            }

            m_GameModel.Ref.CurrentContext.SetCustomVarValue(turnsVar, numTurns);
        }
        
        public bool TryAdd(int index)
        {
            return TryAdd((ObjectiveType)index);
        }
        
        /// <summary>
        /// TryAdd attemps to add the type param effect to deed effects if it is not there already.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool TryAdd(ObjectiveType type)
        {
            // Returns false without side effects when the deed is already active. Otherwise the
            // selection outcomes are integrated before the model lookup, so the data changes apply
            // even when no model exists. In that case the flag is still set, but false is returned
            // and OnEffectsChanged is not raised.
            int index = (int)type;
            if (ActiveEffects[index])
            {
                return false;
            }
            DataElement[] deedChanges = m_GameModel.Ref.ObjectiveData.selectionOutcomes[index].values;
            m_GameModel.Ref.IntegrateOutcomes(deedChanges);
            if (!Has(type, out DeedEffectModel deedEffect))
            {
                Log.Warning(string.Format("No effect found for type: {0}", type), null, null, default(Log.Redirect));
                ActiveEffects[index] = true;
                return false;
            }

            deedEffect.Apply();
            deedEffect.HookDeedFeedback();
            
            ActiveEffects[index] = true;
            OnEffectsChanged?.Invoke();
            
            return true;
        }
        
        /// <summary>
        /// Example: with T_Negative_Any_Except_Power_Immunity active, (nonhuman, -6) returns 0
        /// while (monster, -6) returns -6.
        /// </summary>
        public int ResolveImmunity(HeaderType header, int value)
        {
            if (ImmunityActive(header, value))
            {
                value = 0;
            }

            return value;
        }

        public bool Remove(int index)
        {
            return Remove((ObjectiveType)index);
        }
        
        private bool Remove(ObjectiveType type)
        {
            // Returns false if the deed is not active. The selection outcomes are undone element
            // by element: custom elements are integrated with 0 and DeedJournalContext elements
            // with -1, while other types are only logged. The model, if found, is then removed and
            // unhooked, the flag is cleared and OnEffectsChanged is raised.
            int index = (int)type;
            //Check to make sure it's already active
            if (!ActiveEffects[index])
            {
                return false;
            }

            //Go through the outcome values and unset them
            DataElement[] outcomeElements = m_GameModel.Ref.ObjectiveData.selectionOutcomes[index].values;
            foreach (DataElement outcomeElement in outcomeElements)
            {
                switch (outcomeElement.type)
                {
                    case DataElementType.custom:
                        DataElement disabledElement = outcomeElement.SetValue(0);
                        m_GameModel.Ref.IntegrateOutcomes(new[] { disabledElement });
                        break;
                    case DataElementType.DeedJournalContext:
                        DataElement unsetElement = outcomeElement.SetValue(-1);
                        m_GameModel.Ref.IntegrateOutcomes(new[] { unsetElement });
                        break;
                    default:
                        Log.Error("DataElementType not implemented for deedEffect. " + outcomeElement, null, null, default(Log.Redirect));
                        break;
                }
            }
            
            //Run the remove function
            DeedEffectModel deedEffect = Array.Find(baseDeedEffects, e => e.type == type);
            if (deedEffect is not null)
            {
                deedEffect.Remove();
                deedEffect.UnhookDeedFeedback();
            }
            
            //Set enabled state
            ActiveEffects[index] = false;
            
            OnEffectsChanged?.Invoke();
            return true;
        }

        public void SuspendTimedSwipe(bool suspended)
        {
            m_SwipeTimerSuspended = suspended;
        }

        /// <summary>
        /// Views are appended as they register, and duplicates are kept; nothing in this class
        /// removes them.
        /// </summary>
        public void RegisterHeaderValueView(HeaderValueView headerValueView)
        {
            m_HeaderValueViews.Add(headerValueView);
        }
        
        /// <summary>
        /// Blocks only when the input direction equals blockedDirection and the current node's
        /// bearer trait is in the list. A block raises OnSwipeBlocked with the given objective
        /// before returning true.
        /// </summary>
        public bool IsSwipeBlocked(CardSelectionZones inputDirection, CardSelectionZones blockedDirection, List<TraitType> blockedTraitType, ObjectiveType deed)
        {
            NodeManager nodeManager = Services.Get<NodeManager>();
            if (inputDirection != blockedDirection) {
                return false;
            }

            int index = m_GameModel.Ref.CurrentNodeIndex;
            TraitType nodeSubject = nodeManager.nodeData.bearerTrait[index];
            if (blockedTraitType.Contains(nodeSubject))
            {
                OnSwipeBlocked?.Invoke(deed);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Integrates an objective's selection outcomes directly, without touching ActiveEffects or
        /// calling the model's Apply.
        /// </summary>
        public void ForceApplySelectionOutcome(int index)
        {
            DataElement[] outcomeData = m_GameModel.Ref.ObjectiveData.selectionOutcomes[index].values;
            m_GameModel.Ref.IntegrateOutcomes(outcomeData);
        }

        /// <summary>
        /// Collects the header elements of the chosen side's outcome as deltas keyed by header uid;
        /// a later element for the same header overwrites an earlier one. Headers with no element
        /// keep whatever a new HeaderState holds.
        /// </summary>
        public HeaderState GetCardBasedHeaderChanges(bool isLeft)
        {
            var result = new HeaderState();
            DataElement[] headerUpdates = Array.FindAll(m_GameModel.Ref.GetOutcomeValues(isLeft), element => element.type == DataElementType.header);
            foreach (DataElement headerChange in headerUpdates)
            {
                // A soft value is an index into BalanceValues with its sign kept: a soft -2
                // becomes -BalanceValues[2]. Its absolute value has to fall within the table.
                if (headerChange.op is ElementOp.Soft)
                {
                    int headerChangeSign = headerChange.value < 0 ? -1 : 1;
                    int headerChangeNumAbs = Mathf.Abs(headerChange.value);
                    int balanceValueFromResponseVar = m_DesignerVars.Ref.NarrativeBalance.BalanceValues[headerChangeNumAbs];
                    int narrativeHeaderChangeFinal = balanceValueFromResponseVar * headerChangeSign;
                    result.Values[(HeaderType)headerChange.uid] = narrativeHeaderChangeFinal;
                }
                else
                {
                    result.Values[(HeaderType)headerChange.uid] = headerChange.value;
                }
            }

            return result;
        }
        #endregion

        #region Timed Swipe
        /// <summary>
        /// Fraction of the countdown left: 1 right after a reset, falling toward 0. The last
        /// decrement is not clamped, so it can end slightly below 0.
        /// </summary>
        public float GetSwipeTimerProgress()
        {
            return m_TimedSwipeTimer / this.DeedEffectParameters.DeedDancingParameters.swipeTimer;
        }

        public void ResetTimedSwipe()
        {
            ResetTimedSwipe(0);
        }
        
        /// <summary>
        /// Refills the countdown, lifts the input lockout, clears the swift-footed selection and
        /// notifies listeners; the node index is not used.
        /// </summary>
        private void ResetTimedSwipe(int nodeIndex)
        {
            m_TimedSwipeTimer = this.DeedEffectParameters.DeedDancingParameters.swipeTimer;
            SetSwipeLockout(false);
            SetSwiftFootedSwipeSelection(CardSelectionZones.None);
            
            OnSwipeTimerReset?.Invoke();
        }

        /// <summary>
        /// Counts down only while not suspended and while CI_Dancing_Upgrade_Active is positive,
        /// and stops once the timer reaches 0 or below.
        /// </summary>
        private void UpdateTimedSwipe()
        {
            if (m_SwipeTimerSuspended)
            {
                return;
            }

            if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.CI_Dancing_Upgrade_Active) > 0)
            {
                if (m_TimedSwipeTimer > 0)
                {
                    m_TimedSwipeTimer -= Time.deltaTime;
                }
            }
        }
        #endregion
        
        #region Custom Vars
        private void DecrementImmunityTimers(bool isLeft)
        {
            // Runs once per swipe for each of the three immunity kinds.
            DecrementImmunityTimer(CustomType.T_Negative_Any_Immunity, CustomType.T_Negative_Any_Immunity_Turns);
            DecrementImmunityTimer(CustomType.T_Negative_Any_Except_Power_Immunity, CustomType.T_Negative_Any_Except_Power_Immunity_Turns);
            DecrementImmunityTimer(CustomType.T_Plus_Any_Immunity, CustomType.T_Plus_Any_Immunity_Turns);
        }

        /// <summary>
        /// A pending turn count is moved into the active var and cleared, with no decrement on that
        /// swipe; otherwise a positive active count drops by one. Example: registering 3 turns
        /// non-immediately gives pending 3, then active 3 on the next swipe, then 2, 1 and 0 on the
        /// swipes after.
        /// </summary>
        private void DecrementImmunityTimer(CustomType customType, CustomType turnsVar)
        {
            int currentTurns = m_GameModel.Ref.CurrentContext.GetCustomVarValue(turnsVar);
            if (currentTurns > 0)
            {
                m_GameModel.Ref.CurrentContext.SetCustomVarValue(customType, currentTurns);
                m_GameModel.Ref.CurrentContext.SetCustomVarValue(turnsVar, 0);
            }
            else
            {
                if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(customType) > 0)
                {
                    m_GameModel.Ref.CurrentContext.IncrementCustomVarValue(customType, -1);
                }
            }
        }

        /// <summary>
        /// Fires the entrepreneur overlay effect after every swipe while
        /// CI_Entrepreneur_Upgrade_Active is non-zero; it is skipped when no overlay view model is
        /// available.
        /// </summary>
        private void ProcessCustomVarsOnSwipe(bool isLeft)
        {
            if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.CI_Entrepreneur_Upgrade_Active) == 0)
            {
                return;
            }

            m_EffectOverlayVM.Ref?.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedEntrepreneur);
        }
        #endregion

        #region Events
        /// <summary>
        /// Only narrative combats count: each adds one to CI_Gwent_Wins and sets
        /// CI_Gwent_Won_Last_Round to 1.
        /// </summary>
        private void OnCombatWin(BearerType bearerID, bool newVictory, bool isNarrative, bool wasAutoWon)
        {
            if (!isNarrative)
            {
                return;
            }

            m_GameModel.Ref.CurrentContext.IncrementCustomVarValue(CustomType.CI_Gwent_Wins, 1);
            m_GameModel.Ref.CurrentContext.SetCustomVarValue(CustomType.CI_Gwent_Won_Last_Round, 1);
        }
        /// <summary>
        /// Writes the current header values back through deedActivationEffect after moving human,
        /// nonhuman and sorcerer off the game-over edges. A value of 0 or less becomes 5, and 100
        /// or more becomes 95; monster is written as read. Example: law -3 becomes 5, gold 100
        /// becomes 95 and church 40 stays 40.
        /// </summary>
        private void OnCombatCompleted()
        {
            int law = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.human);
            int church = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int gold = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int power = m_GameModel.Ref.CurrentContext.GetHeaderValue(HeaderType.monster);
            
            if (law <= 0)
            {
                law = 5;
            }
            if (law >= 100)
            {
                law = 95;
            }
            if (church <= 0)
            {
                church = 5;
            }
            if (church >= 100)
            {
                church = 95;
            }
            if (gold <= 0)
            {
                gold = 5;
            }
            if (gold >= 100)
            {
                gold = 95;
            }
            ConstantDataElements.deedActivationEffect[0].SetValue(law);
            ConstantDataElements.deedActivationEffect[1].SetValue(church);
            ConstantDataElements.deedActivationEffect[2].SetValue(gold);
            ConstantDataElements.deedActivationEffect[3].SetValue(power);
            m_GameModel.Ref.IntegrateOutcomes(ConstantDataElements.deedActivationEffect);
        }
        #endregion
        
        #region RuntimeVisuals

        /// <summary>
        /// Passes the card's horizontal position and one shared shake offset to every active deed
        /// model; it runs only on frames where input is not locked.
        /// </summary>
        private void ApplyDeedTiltFeedback()
        {
            float tilt = m_NarrativeVM.Ref.CardPosition.Value.x;
            Vector3 shakeOffset = GenerateDeedTiltShakeOffset(tilt);
            for (int i = 0; i < ActiveEffects.Length; i++)
            {
                if (ActiveEffects[i] && Has(i, out DeedEffectModel deedEffect))
                {
                    deedEffect.ApplyCardTiltFeedback(tilt, shakeOffset);
                }
            }
        }

        /// <summary>
        /// Sine and cosine are mapped into 0..1, so each axis sweeps between -M/2 and +M/2, where M
        /// is TiltShakeMagnitude; the vector is then scaled by M times tilt. Example: M 2, tilt 0.5
        /// and a sine at its peak give offsetX 1 and a scale of 1. A tilt of 0 gives a zero offset.
        /// </summary>
        private Vector3 GenerateDeedTiltShakeOffset(float tilt)
        {
            m_TiltFeedbackTimer += Time.deltaTime;
            float sinValue = (1f + Mathf.Sin(m_TiltFeedbackTimer * m_Feel.TiltShakeXMult)) * 0.5f;
            float cosValue = (1f + Mathf.Cos(m_TiltFeedbackTimer * m_Feel.TiltShakeYMult)) * 0.5f;
            float offsetX = m_Feel.TiltShakeMagnitude * -0.5f + m_Feel.TiltShakeMagnitude * sinValue;
            float offsetY = m_Feel.TiltShakeMagnitude * -0.5f + m_Feel.TiltShakeMagnitude * cosValue;
            return new Vector3(offsetX, offsetY, 0f) * (m_Feel.TiltShakeMagnitude * tilt);
        }
        #endregion

        #region Cheats Menu

        /// <summary>
        /// Per-game activation flags indexed by ObjectiveType value; every deed loop in this class
        /// walks the full length of this array.
        /// </summary>
        private bool[] ActiveEffects => this.m_GameModel.Ref.CurrentGame.ActiveDeedEffects;
        #endregion
        
        #region ObjectiveRating Calculations

        /// <summary>
        /// Objectives that reached three or two stars on the latest rating pass. They are rebuilt
        /// from scratch each pass, unlike the stored ObjectiveRatings in the game state.
        /// </summary>
        private List<int> m_ObjectivesThreeStarredThisRun;
        private List<int> m_ObjectivesTwoStarredThisRun;

        public List<int> ObjectivesThreeStarredThisRun => m_ObjectivesThreeStarredThisRun;
        public List<int> ObjectivesTwoStarredThisRun => m_ObjectivesTwoStarredThisRun;
        
        /// <summary>
        /// Rating for this run: 0 when the deed is inactive, 3 or 2 when the latest pass put it in
        /// those lists, otherwise 1. The stored best rating is not read here.
        /// </summary>
        public int GetCurrentRating(ObjectiveType deedID)
        {
            if (!m_GameModel.Ref.CurrentGame.ActiveDeedEffects[(int)deedID])
                return 0;
            
            if (m_ObjectivesThreeStarredThisRun.Contains((int)deedID))
                return 3;
            
            if (m_ObjectivesTwoStarredThisRun.Contains((int)deedID))
                return 2;
            
            return 1;
        }

        /// <summary>
        /// Recalculates ratings whenever narration resumes; the -1 fills the unused node argument.
        /// </summary>
        private void OnNarrativeResumed(Action action)
        {
            UpdateObjectiveRatings(-1);
        }

        private void UpdateObjectiveRatings(int nodeID)
        {
            CalculateObjectiveRatings();
        }
        
        /// <summary>
        /// Rates each selected objective. Stored ratings in the game state only rise, while the
        /// per-run lists are rebuilt each time. GwentDouble and MirrorObjective go to
        /// ProcessSpecialCaseConditions. Every other objective tests threeStars, then twoStars,
        /// then falls back to one star.
        /// </summary>
        public void CalculateObjectiveRatings()
        {
            m_ObjectivesThreeStarredThisRun.Clear();
            m_ObjectivesTwoStarredThisRun.Clear();

            if (m_ObjectiveSelectionVM.Ref.Selection is null)
            {
                return;
            }
            
            for (int i = 0, count = m_ObjectiveSelectionVM.Ref.Selection.Length; i < count; i++)
            {
                //look up the associated objective conditions for the active selection
                var selectionID = m_ObjectiveSelectionVM.Ref.Selection[i].index;
                var effect = Get((ObjectiveType)selectionID);
                ObjectiveParameters conditions = effect.Parameters;
                
                //get current rating of objective
                int currentRating = m_GameModel.Ref.CurrentGame.ObjectiveRatings[selectionID];
                
                //some objectives require special logic
                if (ObjectiveRequiresUniqueLogic((ObjectiveType)selectionID))
                {
                    // Special-case objectives update the lists, the events and the stored rating
                    // themselves.
                    ProcessSpecialCaseConditions((ObjectiveType)selectionID, conditions, effect.PopUp);
                }
                else
                {
                    //check for third star
                    if (CheckRatingCondition(conditions.threeStars, effect.PopUp)) {
                        //max number of stars for this objective
                        m_ObjectivesThreeStarredThisRun.Add(selectionID);
                        // The 3 and 2 star events fire on every pass that meets them, even when
                        // the stored rating is already that high.
                        OnObjectiveStarsEarned?.Invoke((ObjectiveType)selectionID, 3);

                        if (currentRating < 3)
                        {
                            m_GameModel.Ref.CurrentGame.ObjectiveRatings[selectionID] = 3;
                        }
                    }
                    
                    //else check for second star
                    else if (CheckRatingCondition(conditions.twoStars, ""))
                    {
                        m_ObjectivesTwoStarredThisRun.Add(selectionID);
                        OnObjectiveStarsEarned?.Invoke((ObjectiveType)selectionID, 2);
                        
                        if (currentRating < 2)
                        {
                            m_GameModel.Ref.CurrentGame.ObjectiveRatings[selectionID] = 2;
                        }
                    }
                    
                    //else receive one star if active at all during the run
                    else
                    {
                        // One star is stored and announced only the first time, and only once at
                        // least one day has passed, so a 0 rating on day 0 stays 0.
                        if (m_GameModel.Ref.CurrentGame.ObjectiveRatings[selectionID] == 0)
                        {
                            if (m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.days) >= 1)
                            {
                                m_GameModel.Ref.CurrentGame.ObjectiveRatings[selectionID] = 1;
                                OnObjectiveStarsEarned?.Invoke((ObjectiveType)selectionID, 1);
                            }
                        }
                    }
                }
            }
            OnObjectiveRatingsUpdated?.Invoke();
        }
        
        /// <summary>
        /// CheckRatingCondition evaluates the logic of tracker stats that confer the star rating for the specific objective
        /// </summary>
        /// <param name="conditions">a list of star rating conditions</param>
        /// <param name="popUp">the text to display when the objective is +1'd</param>
        /// <returns></returns>
        private bool CheckRatingCondition(List<ObjectiveRatingConditions> conditions, string popUp)
        {
            // Required conditions must all hold. Among EitherOf conditions at least one must hold,
            // and that test is skipped when there are none. Conditions with any other status are
            // evaluated but do not affect the result, and an empty list returns true. Example:
            // Required true, EitherOf false, EitherOf true gives true; any false Required returns
            // false at once.
            int i = 0;
            // The current death is the position of the current node in DeathData.nodeIndex, cast
            // to DeathType; for a node that is not a death node, IndexOf gives -1.
            DeathType currentDeath = (DeathType)System.Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex, m_GameModel.Ref.CurrentNodeIndex);
            bool hasEither = false;
            bool metEither = false;
            while (i < conditions.Count)
            {
                ObjectiveRatingConditions condition = conditions[i];
                bool conditionMet = false;
                switch (condition.RatingType)
                {
                    case ConditionRatingType.CustomVar:
                        // The TryParse result is not checked. A name that fails to parse leaves
                        // the enum's default value, and that custom var is the one compared.
                        CustomType.TryParse(condition.Name, out CustomType enumCustom);
                        var conditionCustVarVal = m_GameModel.Ref.CurrentContext.GetCustomVarValue(enumCustom);
                        var conditionCustom = condition.Value;
                        switch (condition.Op)
                        {
                            case ConditionRatingOperator.GreaterThan:
                                if (conditionCustVarVal > conditionCustom)
                                {
                                    conditionMet = true;
                                }
                                break;
                            
                            case ConditionRatingOperator.Equals:
                                if (conditionCustVarVal == conditionCustom)
                                {
                                    conditionMet = true;
                                }
                                break;
                            
                            case ConditionRatingOperator.LessThan:
                                if (conditionCustVarVal < conditionCustom)
                                {
                                    conditionMet = true;
                                }
                                break;
                        }
                        break;
                    
                    // Met only when the named death is the one whose node the run is currently on.
                    case ConditionRatingType.Death:
                        DeathType.TryParse(condition.Name, out DeathType deathEnum);
                        if (deathEnum == currentDeath)
                        {
                            conditionMet = true;
                        }
                        break;
                    
                    // Compares the days counter with the condition's value using the condition's
                    // operator.
                    case ConditionRatingType.RunLength:
                        int expectedRunLength = condition.Value;
                        int actualRunLength = m_GameModel.Ref.CurrentContext.GetTimeValue(TimeType.days);
                        
                        switch (condition.Op)
                        {
                            case ConditionRatingOperator.GreaterThan:
                                if (actualRunLength > expectedRunLength)
                                {
                                    conditionMet = true;
                                }
                                break;
                            
                            case ConditionRatingOperator.Equals:
                                if (actualRunLength == expectedRunLength)
                                {
                                    conditionMet = true;
                                }
                                break;
                            
                            case ConditionRatingOperator.LessThan:
                                if (actualRunLength < expectedRunLength)
                                {
                                    conditionMet = true;
                                }
                                break;
                        }
                        break;
                }
                
                // A failed Required condition ends the check at once, without looking at the
                // remaining conditions.
                if (condition.RatingStatus == ConditionRatingStatus.Required)
                {
                    if (!conditionMet)
                        return false; //if a condition that needs to be met has not been met then we don't give the rating
                }
                else if (condition.RatingStatus == ConditionRatingStatus.EitherOf)
                {
                    hasEither = true;
                    if (conditionMet)
                    {
                        metEither = true;
                    }
                }
                i += 1;
            }

            if (hasEither && !metEither)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Objectives listed here bypass the generic condition lists and are rated in
        /// ProcessSpecialCaseConditions.
        /// </summary>
        private bool ObjectiveRequiresUniqueLogic(ObjectiveType objectiveType)
        {
            switch (objectiveType)
            {
                case ObjectiveType.GwentDouble:
                case ObjectiveType.MirrorObjective:
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Follows the same three-tier pattern as the generic path, but reads its thresholds from
        /// the first entry of the star lists.
        /// </summary>
        private void ProcessSpecialCaseConditions(ObjectiveType objectiveType, ObjectiveParameters conditions, string popUp)
        {
            GameState gameState = m_GameModel.Ref.CurrentGame;
            ReignState reign = m_GameModel.Ref.CurrentReign;
            Context context = m_GameModel.Ref.CurrentContext;
            
            if (objectiveType == ObjectiveType.GwentDouble)
            {
                // Compares the reign's NodePath length with threeStars[0].Value, then with
                // twoStars[0].Value. With thresholds 30 and 15, a 20-node path gives two stars.
                int reignLength = reign.NodePath.Count;
                if (reignLength >= conditions.threeStars[0].Value)
                {
                    m_ObjectivesThreeStarredThisRun.Add((int)ObjectiveType.GwentDouble);
                    OnObjectiveStarsEarned?.Invoke(objectiveType, 3);
                    
                    if (gameState.ObjectiveRatings[(int)objectiveType] < 3)
                    {
                        gameState.ObjectiveRatings[(int)objectiveType] = 3;
                    }
                }
                else if (reignLength >= conditions.twoStars[0].Value)
                {
                    m_ObjectivesTwoStarredThisRun.Add((int)ObjectiveType.GwentDouble);
                    OnObjectiveStarsEarned?.Invoke(objectiveType, 2);
                    
                    if (gameState.ObjectiveRatings[(int)objectiveType] < 2)
                    {
                        gameState.ObjectiveRatings[(int)objectiveType] = 2;
                    }
                }
                else
                {
                    if (gameState.ObjectiveRatings[(int)objectiveType] == 0)
                    {
                        if (context.GetTimeValue(TimeType.days) >= 1)
                        {
                            gameState.ObjectiveRatings[(int)objectiveType] = 1;
                            OnObjectiveStarsEarned?.Invoke(objectiveType, 1);
                        }
                    }
                }
            }
            
            if (objectiveType == ObjectiveType.MirrorObjective) //mirror
            {
                //check to see the user selected Mirrored Objective
                bool checkMirrorOutcome = context.GetCustomVarValue(CustomType.T_Mirrored_Objective) == 1;
                // Rated on whether the mirrored or the switched outcome was taken. Three stars
                // also need the matching reign length var to exceed a threshold, and both
                // thresholds come from threeStars[0].
                bool checkSwitchedbtwGwentOutcome = context.GetCustomVarValue(CustomType.T_Swtich_Gwent_Objs) == 1;
                int mirrorLengthNeeded = conditions.threeStars[0].Value;
                int switchLengthNeeded = conditions.threeStars[0].Value;
                if ((checkMirrorOutcome && context.GetCustomVarValue(CustomType.CI_Total_Reign_Length) > mirrorLengthNeeded) ||
                    (checkSwitchedbtwGwentOutcome && context.GetCustomVarValue(CustomType.CI_Total_Reign_Length_Since_Switch) > switchLengthNeeded))
                {
                    m_ObjectivesThreeStarredThisRun.Add((int)ObjectiveType.MirrorObjective);
                    OnObjectiveStarsEarned?.Invoke(objectiveType, 3);
                
                    if (gameState.ObjectiveRatings[(int)objectiveType] < 3)
                    {
                        gameState.ObjectiveRatings[(int)objectiveType] = 3;
                    }
                }
                else if (checkMirrorOutcome | checkSwitchedbtwGwentOutcome)
                {
                    // Either outcome flag on its own is enough for two stars.
                    m_ObjectivesTwoStarredThisRun.Add((int)ObjectiveType.MirrorObjective);
                    OnObjectiveStarsEarned?.Invoke(objectiveType, 2);
                
                    if (gameState.ObjectiveRatings[(int)objectiveType] < 2)
                    {
                        gameState.ObjectiveRatings[(int)objectiveType] = 2;
                    }
                }
                else
                {
                    if (gameState.ObjectiveRatings[(int)objectiveType] == 0)
                    {
                        if (context.GetTimeValue(TimeType.days) >= 1)
                        {
                            gameState.ObjectiveRatings[(int)objectiveType] = 1;
                            OnObjectiveStarsEarned?.Invoke(objectiveType, 1);
                        }
                    }
                }
            }
        }

        #endregion

        #region Generics
        /// <summary>
        /// Same lookup as Has, but without the warning; returns null when no model has that type.
        /// </summary>
        public DeedEffectModel Get(ObjectiveType type) {
            return Array.Find(baseDeedEffects, e => e.type == type);
        }
        #endregion

        #region Frames of Objectives
        /// <summary>
        /// Indexes by the enum's integer value, so a frame value past the end of the list throws.
        /// </summary>
        public Sprite GetFrameSprite(ObjectiveFrame frameType)
        {
            return m_FrameSprites[(int)frameType];
        }

        #endregion
    }
}
