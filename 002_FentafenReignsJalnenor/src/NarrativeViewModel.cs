/*
 * Drives a card-swipe narrative screen. Each frame it copies the pointer position and zone from
 * INarrativeInputs into observable PropertyStores, and it turns a left or right selection into a
 * recorded choice that advances to the next node. The refresh paths (Refresh, RefreshFromLoad,
 * RefreshLanguage) resolve the card's bearer through GetBearer, send sprites out through
 * BearerChanged, fill the name, title, day, narration and question stores, and raise either the
 * death-card or the non-death-card event. All displayed text passes through ProcessNarrativeText.
 * Registration happens in Awake, event subscriptions in Start, and both are undone in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLove.Data;
using ReignsCore.DoD;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Automation;
using UnityEngine;
using UnityEngine.Serialization;
using static ReignsCore.DoD.Context;
using Log = Scaffold.Log;

namespace Fentafen.Reigns.Jalnenor
{
    public class NarrativeViewModel : MonoBehaviour, INarrativeViewModel
    {
        /// <summary>
        /// Trait table indexed by the integer value of a bearer type. IsCurrentBearerMale and
        /// GetBearersWithTrait read it, and FormerlySerializedAs keeps data saved under the older
        /// field name.
        /// </summary>
        [FormerlySerializedAs("_bearerData")]
        [SerializeField]
        private BearerData m_BearerData;

        /// <summary>
        /// Each service is read through the matching private property near the end of the class via
        /// .Ref. DesignerVars and Cheats are cast instead.
        /// </summary>
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<LocalisationManager> m_LocalisationManager;
        private ServiceRef<INarrativeInputs> m_NarrativeInputs;
        private ServiceRef<NarrativeInputsTutorial> m_NarrativeInputsTutorial;
        private ServiceRef<NodeManager> m_NodeManager;
        private ServiceRef<SpeechManager> m_SpeechManager;
        private ServiceRef<DeedEffectManager> m_DeedEffectManager;
        private ServiceRef<RegionManager> m_RegionManager;
        private ServiceRef<CompendiumViewModel> m_CompendiumViewModel;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private ServiceRef<CheatsComponent> m_Cheats;

        /// <summary>
        /// Set by DeedEffectManager.OnSwipeBlocked. The next DoSelection consumes it and clears it,
        /// so exactly one selection attempt is cancelled.
        /// </summary>
        private bool m_IsSwipeBlocked;

        private readonly PropertyStore<bool> m_IsActive = new(false);
        private readonly PropertyStore<Vector2> m_CardPosition = new();
        private readonly PropertyStore<CardSelectionZones> m_CardZone = new();
        /// <summary>
        /// -1 means no card has been dealt yet. NextCard turns -1 into 0.
        /// </summary>
        private readonly PropertyStore<int> m_CardIndex = new(-1);
        private readonly PropertyStore<string> m_CurrentQuestion = new("");
        private readonly PropertyStore<string> m_CurrentBearerName = new("Unknown");
        private readonly PropertyStore<string> m_CurrentBearerTitle = new("???");
        private readonly PropertyStore<string> m_CurrentNarration = new(null);
        private readonly PropertyStore<string> m_PreviewAnswer = new();
        private readonly PropertyStore<int[]> m_PreviewHeaderOutcomes = new(null);
        private readonly PropertyStore<int> m_CurrentDays = new(-1);
        private readonly PropertyStore<int> m_CurrentTotalDays = new(-1);

        /// <summary>
        /// NaN means no delayed selection is pending. Any other value is the Time.time at which
        /// Update performs m_PerformSelectionZone. IsDeathTransition reports whether one is
        /// pending.
        /// </summary>
        private float m_PerformSelectionAt = float.NaN;
        private CardSelectionZones m_PerformSelectionZone;

        private void Awake()
        {
            // Registered in Awake so that other components can resolve the view model from their
            // own Start.
            Services.Register<INarrativeViewModel>(this);
        }

        private void Start()
        {
            LocalisationUtil.LanguageChanged += RefreshLanguage;
            if (DeedEffectManager != null)
            {
                DeedEffectManager.OnSwipeBlocked += RegisterBlockedSwipe;
            }

            // Binding the zone store keeps the preview answer and header outcomes in step with
            // whichever side the card is held toward.
            CardZone.Bind(NarrativeVM_CardZoneChanged);
        }

        private void OnDestroy()
        {
            Services.Unregister<INarrativeViewModel>(this);
            LocalisationUtil.LanguageChanged -= RefreshLanguage;
            if (DeedEffectManager != null)
            {
                DeedEffectManager.OnSwipeBlocked -= RegisterBlockedSwipe;
            }
        }

        private void Update()
        {
            // The early returns run in order: automated testing, inactive screen, then an open
            // compendium. Any of them skips both the pending delayed selection and the tutorial
            // check.
            if (AutomatedTesting.IsRunning)
            { // No Input while Automated Testing is running
                return;
            }

            if (!m_IsActive.Value)
            {
                return;
            }

            if (CompendiumVM.IsActive.Value)
            {
                return; //Skip input logic while the Compendium is toggled open
            }

            // A scheduled end-card selection fires once its time has passed and is then cleared.
            // The return keeps the rest of that frame's input from being handled.
            if (!float.IsNaN(m_PerformSelectionAt) && m_PerformSelectionAt <= Time.time)
            {
                DoSelection(m_PerformSelectionZone);

                m_PerformSelectionAt = float.NaN;
                m_PerformSelectionZone = CardSelectionZones.None;
                return;
            }

            // The tutorial appears only after more than 7 seconds without interaction, and only
            // while the game requires it. Any interaction within 7 seconds hides it, even when no
            // tutorial is required.
            if (GameModel.RequiresTutorial && NarrativeInputs.TimeSinceInteraction > 7f)
            {
                StartTutorial();
            } else if (NarrativeInputs.TimeSinceInteraction <= 7f) {
                StopTutorial();
            }

            // Writes only when the position has moved noticeably, which skips redundant store
            // updates for tiny changes.
            if (!CardPosition.Value.Approximately(NarrativeInputs.Position))
            {
                CardPosition.Value = NarrativeInputs.Position;
            }

            if (NarrativeInputs.Zone != CardZone.Value)
            {
                CardSelectionZones previousZone = CardZone.Value;
                CardZone.Value = NarrativeInputs.Zone;
                // Drag events fire only when leaving a non-None zone. Going from Centre to Left
                // raises DragStarted and Left to Centre raises DragEnded, but None to Left raises
                // nothing.
                if (previousZone != CardSelectionZones.None)
                {
                    switch (CardZone.Value)
                    {
                        case CardSelectionZones.None:
                        case CardSelectionZones.Centre:
                            DragEnded?.Invoke();
                            break;
                        case CardSelectionZones.Left:
                        case CardSelectionZones.Right:
                            DragStarted?.Invoke();
                            break;
                    }
                }
            }

            CardSelectionZones selectedZone = NarrativeInputs.SelectedZone;

            if (selectedZone is CardSelectionZones.Left or CardSelectionZones.Right)
            {
                // On an end card the first selection is delayed by 0.75 s, using the current zone.
                // While one is already pending the check fails and the selection falls through to
                // an immediate DoSelection.
                if (GameModel.NodeData.bearerType[GameModel.CurrentNodeIndex] == BearerType.end && float.IsNaN(m_PerformSelectionAt))
                {
                    m_PerformSelectionAt = Time.time + 0.75f;
                    m_PerformSelectionZone = CardZone.Value;
                    return;
                }

                DoSelection(CardZone.Value);
                return;
            }

            // Handle swift-footed swipe selection (no input detected, use cached state)
            selectedZone = DeedEffectManager.SwiftFootedSelection;
            // When no direct input selected a side, a side cached by the deed-effect manager is
            // used. It bumps the swift-footed counter in the context, is performed, and is then
            // reset to None so it runs only once.
            if (selectedZone is CardSelectionZones.Left or CardSelectionZones.Right)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_swift_footed_count, 1);
                DoSelection(DeedEffectManager.SwiftFootedSelection);
                DeedEffectManager.SetSwiftFootedSwipeSelection(CardSelectionZones.None);
            }
        }

        public PropertyStore<bool> IsActive => m_IsActive;
        public PropertyStore<Vector2> CardPosition => m_CardPosition;
        public PropertyStore<CardSelectionZones> CardZone => m_CardZone;
        public PropertyStore<int> CardIndex => m_CardIndex;
        
        public PropertyStore<string> CurrentQuestion => m_CurrentQuestion;
        public PropertyStore<string> CurrentBearerName => m_CurrentBearerName;
        public PropertyStore<string> CurrentBearerTitle => m_CurrentBearerTitle;
        public PropertyStore<string> CurrentNarration => m_CurrentNarration;
        public PropertyStore<string> PreviewAnswer => m_PreviewAnswer;
        public PropertyStore<int[]> PreviewHeaderOutcomes => m_PreviewHeaderOutcomes;
        public PropertyStore<int> CurrentDays => m_CurrentDays;
        public PropertyStore<int> CurrentTotalDays => m_CurrentTotalDays;
        
        /// <summary>
        /// The index check keeps a -1 node index, meaning no node selected, from being used to read
        /// the bearer type array.
        /// </summary>
        public bool IsEndCard => GameModel.CurrentNodeIndex >= 0 && GameModel.NodeData.bearerType[GameModel.CurrentNodeIndex] == BearerType.end;
        public bool IsDeathTransition => !float.IsNaN(m_PerformSelectionAt);

        /// <summary>
        /// Prefers the stored snapshot's bearer, which may already have been resolved from a
        /// companion or a trait, and falls back to the node's raw bearer type. Either way the value
        /// indexes m_BearerData.Traits directly.
        /// </summary>
        public bool IsCurrentBearerMale()
        {
            int currentBearer = -1;
            if (GameModel.CurrentGame.Snapshot != null)
            {
                currentBearer = (int)GameModel.CurrentGame.Snapshot.bearer;
            }
            else
            {
                currentBearer = (int)(NodeManager.nodeData.bearerType[GameModel.CurrentNodeIndex]);
            }

            return m_BearerData.Traits[currentBearer].Traits.Contains(TraitType.male);
        }

        public void Show()
        {
            m_IsActive.Value = true;
        }

        /// <summary>
        /// Clears every text store and any pending delayed selection so that a later Show starts
        /// blank. The preview outcomes become a zeroed array of length 4.
        /// </summary>
        public void Hide()
        {
            m_IsActive.Value = false;
            m_CurrentQuestion.Value = "";
            m_CurrentBearerName.Value = "";
            m_CurrentBearerTitle.Value = "";
            m_CurrentNarration.Value = "";
            m_PreviewAnswer.Value = "";
            m_PreviewHeaderOutcomes.Value = new int[4];
            m_CurrentDays.Value = -1;
            m_CurrentTotalDays.Value = -1;
            m_PerformSelectionAt = float.NaN;
            m_PerformSelectionZone = CardSelectionZones.None;
        }

        /// <summary>
        /// Listeners receive RefreshRequest as a callback, and the next card is shown only when
        /// they invoke it.
        /// </summary>
        public event Action<Action> NarrativeResumed;
        public event Action NarrativeExited;
        public event Action<bool> ChoiceMade;
        public event Action<CardSelectionZones> SwipeDirectionSet;
        public event Action<CardSelectionZones> SelectionAttempted;
        public event Action Refreshed;
        public event Action DragStarted;
        public event Action DragEnded;
        public event INarrativeViewModel.DeathCardShownDelegate DeathCardShown;
        public event INarrativeViewModel.NonDeathCardShownDelegate NonDeathCardShown;
        public event INarrativeViewModel.BearerChangedDelegate BearerChanged;
        
        public void ResumeNarrative()
        {
            Show();
            
            NarrativeResumed?.Invoke(RefreshRequest);
        }

        public void ExitNarrative()
        {
            Hide();

            NarrativeExited?.Invoke();
        }

        /// <summary>
        /// Advances the card slot first. It then either restores the whole screen after a reload
        /// from the menu or refreshes the current node.
        /// </summary>
        private void RefreshRequest()
        {
            NextCard();

            if (GameModel.RefreshFromLoad)
            { // Reloaded from Menu
                RefreshFromLoad();
                return;
            }

            // Next card
            Refresh();
        }

        private void DoSelection(CardSelectionZones state)
        {
            // Raised before the block check, so listeners also see attempts that a blocked swipe
            // then cancels.
            SelectionAttempted?.Invoke(state);

            if (m_IsSwipeBlocked)
            { // Cancels Selection Attempt
                m_IsSwipeBlocked = false;
                return;
            }

            // Centre and None are ignored. For a side choice the card slot is advanced before
            // MakeChoice refreshes, so the new content lands on the next slot.
            if (state != CardSelectionZones.Centre && state != CardSelectionZones.None)
            {
                NextCard();
                MakeChoice(state);
                // Reset silently so the bound zone handler does not run for the old node. The
                // preview is cleared by hand on the next two lines, and the outcome array length
                // is the header count, from human to monster inclusive.
                m_CardZone.SetValueSilently(CardSelectionZones.None);
                m_PreviewAnswer.Value = null;
                m_PreviewHeaderOutcomes.Value = new int[(int)(HeaderType.monster - (int)HeaderType.human) + 1];
            }
        }

        public void SelectNewNode()
        {
            // Passing -1 lets the game model pick the node. Refresh ignores a returned index of
            // -1.
            int newIndex = GameModel.SelectNode(-1);
            Refresh(newIndex);
        }

        public void SelectNewNode(int nodeID)
        {
            int newIndex = GameModel.SelectNode(nodeID);
            Refresh(newIndex);
        }

        /// <summary>
        /// The order is: record the choice, report via ChoiceMade whether the node lacks narration
        /// for the chosen side, announce the direction, and only then ask for the next node.
        /// GetNextNode returning -1 means the game ended and no refresh happens.
        /// </summary>
        private void MakeChoice(CardSelectionZones selectedZone)
        {
            if (selectedZone == CardSelectionZones.Centre || selectedZone == CardSelectionZones.None)
            {
                return;
            }

            bool inputIsLeft = selectedZone == CardSelectionZones.Left;

            GameModel.RecordChoice(selectedZone);

            NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex);
            // If current node doesn't have narration corresponding to the user's choice
            ChoiceMade?.Invoke(!nodeLoc.HasNarration(inputIsLeft));

            SwipeDirectionSet?.Invoke(selectedZone);

            int newIndex = GameModel.GetNextNode(inputIsLeft);
            if (newIndex == -1)
            {
                // Signals the game is over, jump over refresh
                return;
            }

            Refresh(newIndex);
        }

        /// <summary>
        /// The objective type is not used; any block only arms the one-shot cancel flag.
        /// </summary>
        private void RegisterBlockedSwipe(ObjectiveType objectiveType)
        {
            m_IsSwipeBlocked = true;
        }

        /// <summary>
        /// Re-localises the card that is already showing without picking a new bearer: it reuses
        /// the stored snapshot when there is one. Re-running the zone handler rebuilds the preview
        /// answer in the new language.
        /// </summary>
        public void RefreshLanguage(int languageIndex)
        {
            if (!IsActive)
            {
                return;
            }

            int nodeIndex = GameModel.CurrentNodeIndex;
            NodeData nodeData = NodeManager.nodeData;

            string narration = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);
            CurrentNarration.Value = narration;

            NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex);
            ProcessQuestion(nodeLoc);

            ViewSnapshot bearerInfo = GameModel.CurrentGame.Snapshot ?? GetBearer(nodeData, nodeIndex);

            bool isDeath = bearerInfo.bearer == BearerType.end;

            CurrentBearerName.Value = isDeath ? "" : bearerInfo.currentName[LocalisationUtil.CurrentLanguageIndex];
            
            CurrentBearerTitle.Value = isDeath ? "" : LocalisationManager.GetBearerLoc((int)bearerInfo.bearer).GetTitle();

            NarrativeVM_CardZoneChanged(m_CardZone.Value);

            Refreshed?.Invoke();
        }

        public void Refresh()
        {
            Refresh(GameModel.CurrentNodeIndex);
        }

        /// <summary>
        /// A -1 index leaves the screen untouched. Otherwise the bearer is resolved again through
        /// GetBearer, which may return a bearer already cached for this reign.
        /// </summary>
        private void Refresh(int nodeIndex)
        {
            if (nodeIndex == -1)
            {
                return;
            }
            NodeData nodeData = NodeManager.nodeData;

            ViewSnapshot bearerInfo = GetBearer(nodeData, nodeIndex);

            BearerData.BearerVisual visual = GameModel.BearerData.BearerVisuals[(int)bearerInfo.bearer];

            // A sprite index of -1 means no variation sprite was chosen, so the visual's default
            // body, eye and blink are sent.
            if (bearerInfo.spriteIndex == -1)
            { // Fail to find a sprite variation
                BearerChanged?.Invoke(visual.DefaultBody, visual.DefaultEye, visual.DefaultBlink);
            }
            else
            {
                BearerChanged?.Invoke(visual.SpriteVariation[bearerInfo.spriteIndex], visual.EyeVariation[bearerInfo.spriteIndex], visual.BlinkVariation[bearerInfo.spriteIndex]);
            }

            GameModel.NotifyBearerChanged(nodeIndex, bearerInfo);

            CurrentDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.days);
            CurrentTotalDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.totaldays);

            bool isDeath = bearerInfo.bearer == BearerType.end;

            CurrentBearerName.Value = isDeath ? "" : bearerInfo.currentName[LocalisationUtil.CurrentLanguageIndex];

            CurrentBearerTitle.Value = isDeath ? "" : LocalisationManager.GetBearerLoc((int)bearerInfo.bearer).GetTitle();

            if (isDeath)
            {
                // The death type is the position of the current node in DeathData.nodeIndex. If
                // that array were {12, 40} and the current node were 40, the result would be
                // (DeathType)1. The current node must therefore appear in that array.
                DeathType deathType = (DeathType)Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex, m_GameModel.Ref.CurrentNodeIndex);
                bool isNewDeath = !m_GameModel.Ref.CurrentGame.DeathsMet[(int)deathType];
                DeathCardShown?.Invoke(deathType, isNewDeath);
            }
            else
            {
                NonDeathCardShown?.Invoke();
            }

            // The snapshot is stored before the narration is processed. That way the gender check
            // in ProcessNarrativeText, along with later RefreshLanguage and Speak calls, uses this
            // card's bearer.
            GameModel.CurrentGame.Snapshot = bearerInfo;

            string narration = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);
            CurrentNarration.Value = narration;

            // While the game model is still processing narration, the question is not refreshed.
            if (!GameModel.ProcessingNarration)
            {
                NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(nodeIndex);
                ProcessQuestion(nodeLoc);
            }

            Refreshed?.Invoke();
        }

        public void RefreshFromLoad()
        {
            // The reload flag is cleared first so that the next RefreshRequest takes the normal
            // Refresh path.
            GameModel.ClearRefreshFromLoad();
            GameModel.NotifyHeaderRefreshed();

            // Re-announces every header from human to monster inclusive, with identical old and
            // new values and the final flag set to true, so header views redraw from the loaded
            // context.
            for (int i = (int)HeaderType.human; i <= (int)HeaderType.monster; i++)
            {
                ContextElement header = GameModel.CurrentContext.GetHeader((HeaderType)i);
                GameModel.NotifyHeaderChanged(i, header.value, header.value, true);
            }

            // A loaded game keeps its saved bearer if a snapshot exists. Unlike Refresh, this path
            // does not write a snapshot back.
            ViewSnapshot currentBearer = GameModel.CurrentGame.Snapshot ?? GetBearer(NodeManager.nodeData, GameModel.CurrentNodeIndex);

            BearerData.BearerVisual visual = GameModel.BearerData.BearerVisuals[(int)currentBearer.bearer];

            if (currentBearer.spriteIndex == -1)
            { // No index found, used default
                BearerChanged?.Invoke(visual.DefaultBody, visual.DefaultEye, visual.DefaultBlink);
            }
            else
            {
                BearerChanged?.Invoke(visual.SpriteVariation[currentBearer.spriteIndex], visual.EyeVariation[currentBearer.spriteIndex], visual.BlinkVariation[currentBearer.spriteIndex]);
            }

            CurrentDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.days);
            CurrentTotalDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.totaldays);

            bool isDeath = currentBearer.bearer == BearerType.end;

            CurrentBearerName.Value = isDeath ? "" : currentBearer.currentName[LocalisationUtil.CurrentLanguageIndex];
            
            CurrentBearerTitle.Value = isDeath ? "" : LocalisationManager.GetBearerLoc((int)currentBearer.bearer).GetTitle();

            if (isDeath)
            {
                DeathType deathType = (DeathType)Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex, m_GameModel.Ref.CurrentNodeIndex);
                bool isNewDeath = !m_GameModel.Ref.CurrentGame.DeathsMet[(int)deathType];
                DeathCardShown?.Invoke(deathType, isNewDeath);
            }
            else
            {
                NonDeathCardShown?.Invoke();
            }
            string narration = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);

            CurrentNarration.Value = narration;

            if (GameModel.ProcessingNarration)
            {
                return;
            }
            
            NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex);
            ProcessQuestion(nodeLoc);
        }

        /// <summary>
        /// Refreshes only the narration store, without touching the bearer, question or days.
        /// </summary>
        public void RefreshNarration()
        {
            string narration = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);
            CurrentNarration.Value = narration;
        }

        /// <summary>
        /// Transforms applied in list order to the node's bearer variation string. Each one
        /// receives the node's raw bearer type and the result of the one before it.
        /// </summary>
        private readonly List<Func<BearerType, string, string>> PreProcessBearerVariation = new();

        /// <summary>
        /// Resolves which bearer shows a node and which sprite it uses. A companion slot becomes a
        /// random present companion, and a trait requirement then overrides that with a random
        /// present bearer holding the trait. Bearers whose node has a non-empty variation, and that
        /// are not end bearers, are cached per reign and reused. For example, a second node with
        /// the same bearer type and variation returns the first snapshot unchanged.
        /// </summary>
        public ViewSnapshot GetBearer(NodeData nd, int nodeIndex)
        {
            ViewSnapshot bearer = null;
            int bearerType = (int)nd.bearerType[nodeIndex];
            // BearerType.companion is compared against the raw bearer type index from the node
            // data.
            if (bearerType == (int)BearerType.companion) // companion
            {
                List<int> knownCompanions = new(1);
                for (int i = 0; i < GameModel.CurrentContext.companions.Length; i++)
                {
                    ContextElement companion = GameModel.CurrentContext.companions[i];
                    if (companion.value > 0)
                    {
                        knownCompanions.Add(i);
                    }
                }

                if (knownCompanions.Count > 0)
                {
                    // The companion maps to the BearerType whose enum name matches the
                    // CompanionType name. If no name matches, bearerType keeps the companion
                    // value.
                    if (Enum.TryParse(((CompanionType)knownCompanions.RandomElement()).ToString(), out BearerType newBearerType))
                    {
                        bearerType = (int)newBearerType;
                    }

                }
                else {
                    // With no companion present, the code logs an error and falls back to bearer
                    // type 0.
                    bearerType = 0;
                    Debug.LogError("Bearer companion failure: No companions present"); 
                }

            }
            // A non-zero trait picks uniformly from the bearers that are both present in the
            // context and hold the trait. This replaces any companion chosen above.
            if ((int)nd.bearerTrait[nodeIndex] != 0)
            {
                // CandidateList must be the people who are a) Present b) Have the specified Trait
                IEnumerable<int> presentCandidates = GetBearersInContext();
                IEnumerable<int> traitCandidates = GetBearersWithTrait(nd.bearerTrait[nodeIndex]);
                // Get intersection of results
                var candidateList = presentCandidates.Intersect(traitCandidates).ToList();
                // An empty candidate list is logged and the bearer chosen so far is kept.
                if (candidateList.Count == 0)
                {
                    Log.Error($"No viable bearers with Trait: {nd.bearerTrait[nodeIndex]} - NODE ID:{nodeIndex}");
                }
                else
                {
                    int randomOffset = UnityEngine.Random.Range(0, candidateList.Count());
                    bearerType = candidateList[randomOffset];
                }
                
            }

            // BearerType.end is treated as the death bearer for this check.
            bool isDeath = bearerType == (int)BearerType.end;

            BearerData.BearerVisual bearerVisual = GameModel.BearerData.BearerVisuals[bearerType];
            string bearerVariation = nd.bearerVariation[nodeIndex];

            foreach (var preprocess in PreProcessBearerVariation)
            {
                bearerVariation = preprocess(nd.bearerType[nodeIndex], bearerVariation);
            }

            string nameOverride = "";

            // Check if this bearer is eligible for same-reign saving
            bool hasVariation = !string.IsNullOrEmpty(nd.bearerVariation[nodeIndex])
                                && nd.bearerType[nodeIndex] != BearerType.end;
            // The cache key uses the node's raw bearer type and its variation before
            // preprocessing. The key does not depend on which companion or trait candidate was
            // drawn.
            string bearerKey = $"{nd.bearerType[nodeIndex]}>{nd.bearerVariation[nodeIndex]}";
            bool bearerResumed = false;

            if (hasVariation && GameModel.CurrentReign.GeneratedBearers.TryGetValue(bearerKey, out bearer))
            {
                bearerResumed = true;
            }

            int bearerIndex = -1;

            if (bearerResumed && bearer != null)
            {
                return bearer;
            }

            // Death cards get no name, so the name array stays null.
            string[] name = isDeath ? null : GetName(bearerType, nameOverride);

            // No matching var to sprites
            if (bearerVisual.DefaultBody == null && string.IsNullOrEmpty(bearerVariation))
            { // choose from sprites
                if (bearerVisual.SpriteVariation.Length == 0)
                {
                    Log.Error($"Error with bearer associated with NODE ID: {nodeIndex}");
                }

                Sprite newSprite = bearerVisual.SpriteVariation.RandomElement();
                bearerIndex = Array.IndexOf(bearerVisual.SpriteVariation, newSprite);
            }
            else if (!string.IsNullOrEmpty(bearerVariation))
            { //there is a match between a variation label and sprite
                // A sprite matches when its name, minus a trailing "Sprite", split on '-',
                // contains the variation as a whole part. For example, "A-B-CSprite" gives the
                // parts A, B and C.
                Sprite[] variations = Array.FindAll(bearerVisual.SpriteVariation, (ele) => ele.name.RemoveSuffix("Sprite").Split('-').Contains(bearerVariation)); // get the variations that match the string
                if (variations.Length == 0 && bearerType == (int)BearerType.end)
                {
                    // For end cards only, there is a looser fallback: the last '_'-separated
                    // segment of the name just has to contain the variation as a substring.
                    variations = Array.FindAll(bearerVisual.SpriteVariation, (ele) => ele.name.RemoveSuffix("Sprite").Split('_', StringSplitOptions.RemoveEmptyEntries).Last().Contains(bearerVariation)); // get the variations that match the string
                }


                if (variations.Length > 0)
                {
                    Sprite newSprite = variations.RandomElement();

                    bearerIndex = Array.IndexOf(bearerVisual.SpriteVariation, newSprite);
                }
                else if (bearerVisual.SpriteVariation.Length != 0)
                { 
                    Sprite newSprite = bearerVisual.SpriteVariation.RandomElement();

                    bearerIndex = Array.IndexOf(bearerVisual.SpriteVariation, newSprite);
                }
                else
                {
                    Log.Warning($"Bearer variation failure: {(BearerType)bearerType} | variation: {bearerVariation} - falling back to defaults.");
                    bearerIndex = -1;
                }
            }
            // Cache bearer if it qualifies
            if (hasVariation && !bearerResumed)
            {
                // The cached snapshot is a separate object from the one returned below. Later
                // lookups get the cached object itself.
                ViewSnapshot cachedSnap = new();
                cachedSnap.PopulateView(name, (BearerType)bearerType, bearerIndex);
                GameModel.CurrentReign.GeneratedBearers.Add(bearerKey, cachedSnap);
            }

            return new ViewSnapshot
            {
                bearer = (BearerType)bearerType,
                spriteIndex = bearerIndex,
                currentName = name
            };
        }

        public void Speak()
        {
            // Only speaks once narration processing is finished. It reuses the stored snapshot so
            // the voice matches the bearer that is shown.
            if (!GameModel.ProcessingNarration)
            {
                NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex);
                ViewSnapshot bearerInfo = GameModel.CurrentGame.Snapshot ??
                                          GetBearer(NodeManager.nodeData, GameModel.CurrentNodeIndex);
                SpeechManager.Speak(nodeLoc.GetQuestion(), bearerInfo.bearer);
            }
        }

        private void ProcessQuestion(NodeLoc nodeLoc)
        {
            CurrentQuestion.Value = ProcessNarrativeText(nodeLoc.GetQuestion());
        }

        private IEnumerable<int> GetBearersInContext()
        {
            return GetBearersInContext(GameModel.CurrentContext);
        }

        /// <summary>
        /// Returns the indices from 0 to bearerCount - 1 whose context bearer value is positive,
        /// meaning present.
        /// </summary>
        private IEnumerable<int> GetBearersInContext(Context context)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < ReignsConstants.bearerCount; i++)
            {
                if (context.bearer[i].value > 0)
                {
                    indices.Add(i);
                }
            }

            return indices;
        }

        /// <summary>
        /// Returns every index in the serialized trait table whose trait list contains the given
        /// trait.
        /// </summary>
        private IEnumerable<int> GetBearersWithTrait(TraitType trait)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < m_BearerData.Traits.Length; i++)
            {
                if (m_BearerData.Traits[i].Traits.Contains(trait))
                {
                    indices.Add(i);
                }
            }
            return indices;
        }

        private string[] GetName(int bearerIndex, string nameOverride)
        {
            // Returns one entry per language. When a region manager exists, each entry goes
            // through its text replacement.
            string[] name = NameUtil.GenerateName(GameModel.BearerData.Names[bearerIndex], bearerIndex, nameOverride);
            if (RegionManager != null)
            {
                // (Optional) Process text for Region-specific overrides
                for (int i = 0; i < name.Length; i++)
                {
                    name[i] = RegionManager.ReplaceText(name[i]);
                }
            }

            return name;
        }

        private string ProcessNarrativeText(string textValue)
        {
            // Empty or null narration is returned unchanged, and no substitution runs.
            if (string.IsNullOrEmpty(textValue))
            { // This is when narration is empty (example, Tropical Monsoon, The Far North in Instalment II)
                return textValue;
            }
            // The order is: colour, italics and line-break markup, then region replacement, then
            // the gender forms for the current bearer, then bearer name tokens.
            textValue = TextUtil.RedReplace(textValue);

            textValue = TextUtil.ItalicsReplace(textValue);

            textValue = TextUtil.NewLineReplace(textValue);

            // Pass narration text through Region Manager prior to any other substitutions
            textValue = RegionManager?.ReplaceText(textValue) ?? textValue;

            // Process Narration for Gender
            textValue = TextUtil.ProcessCurrentGender(textValue, IsCurrentBearerMale());

            var bearersToReplace = NameUtil.GetBearersToReplaceInString(textValue);
            foreach (var bearerToReplace in bearersToReplace)
            {
                // Each bearer referenced in the text is replaced with a name from GetName for that
                // bearer type, in the current language.
                textValue = NameUtil.DoNameReplacement(textValue, bearerToReplace,
                    GetName((int)bearerToReplace, "")[LocalisationUtil.CurrentLanguageIndex]);
            }

            return textValue;
        }

        private void NextCard()
        {
            // Cycles the slot through 0 to 4. From -1 it goes to 0, and from 4 it wraps to 0.
            int size = 5;
            int index = (CardIndex.Value + 1) % size;

            CardIndex.Value = index;
        }

        private IGameModel GameModel => m_GameModel.Ref;
        private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;
        private INarrativeInputs NarrativeInputs => m_NarrativeInputs.Ref;
        private NarrativeInputsTutorial NarrativeInputsTutorial => m_NarrativeInputsTutorial.Ref;
        private NodeManager NodeManager => m_NodeManager.Ref;
        private SpeechManager SpeechManager => m_SpeechManager.Ref;
        private DeedEffectManager DeedEffectManager => m_DeedEffectManager.Ref;
        private RegionManager RegionManager => m_RegionManager.Ref;
        private CompendiumViewModel CompendiumVM => m_CompendiumViewModel.Ref;
        private DesignerVarsComponent DesignerVars => (DesignerVarsComponent)m_DesignerVars;
        private CheatsComponent Cheats => (CheatsComponent)m_Cheats;

        private void StartTutorial()
        {
            NarrativeInputsTutorial?.gameObject.SetActive(true);
        }

        private void StopTutorial()
        {
            NarrativeInputsTutorial?.gameObject.SetActive(false);
        }

        private void ResetCardIndex()
        {
            CardIndex.Value = -1;
        }

        /// <summary>
        /// Rebuilds the preview for the zone the card is held in. Centre or None clears it; a side
        /// shows that side's answer text and its header deltas.
        /// </summary>
        private void NarrativeVM_CardZoneChanged(CardSelectionZones value)
        {
            if (value == CardSelectionZones.Centre || value == CardSelectionZones.None)
            { // Neither selected
                m_PreviewAnswer.Value = null;
                m_PreviewHeaderOutcomes.Value = new int[(int)(HeaderType.monster - (int)HeaderType.human) + 1];
            }
            else
            { // One of two hold zones
                string[] answerResult = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex).GetResponses(value == CardSelectionZones.Left, false);

                // If the response has no text in its first language entry, generic general-loc
                // text is shown instead: left uses the "no" key and right the "yes" key.
                if (string.IsNullOrEmpty(answerResult[0]))
                { // No narration for this choice
                    string key = (value == CardSelectionZones.Left) ? "no" : "yes";
                    GeneralLoc generalLoc = LocalisationManager.GetGeneralLoc(key);

                    PreviewAnswer.Value = generalLoc.GetValue(LocalisationUtil.CurrentLanguageIndex);
                }
                else
                {
                    PreviewAnswer.Value = ProcessNarrativeText(answerResult[LocalisationUtil.CurrentLanguageIndex]);
                }

                // Only header-type outcome elements are previewed. Their uid, minus the human
                // header, gives the slot in the outcome array.
                var outcomes = Array.FindAll(GameModel.GetOutcomeValues(value == CardSelectionZones.Left), (ele) => ele.type == DataElementType.header);

                int[] outcomeValues = new int[(int)(HeaderType.monster - (int)HeaderType.human) + 1];

                foreach (var element in outcomes)
                {
                    if (element.op == ElementOp.Soft)
                    {
                        // For a soft outcome the magnitude indexes the balance table and the sign
                        // is kept. A value of -2 becomes -BalanceValues[2]. Other operations show
                        // the raw value.
                        var clampDirection = element.value < 0 ? -1 : 1;
                        var balIndex = Mathf.Abs(element.value);
                        var balanceValue = DesignerVars.NarrativeBalance.BalanceValues[balIndex] * clampDirection;
                        outcomeValues[element.uid - (int)HeaderType.human] = balanceValue;
                    }
                    else
                    {
                        outcomeValues[element.uid - (int)HeaderType.human] = element.value;
                    }
                }

                PreviewHeaderOutcomes.Value = outcomeValues;
            }
        }
    }

}
