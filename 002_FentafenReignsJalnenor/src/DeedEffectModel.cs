/*
 * Defines the abstract base for deed effects. Each subclass supplies its objective type,
 * parameters, pop-up text, Init and GetResults, and the base supplies the shared machinery:
 * service lookups, header multiplier matching, run record builders, card tilt feedback and helpers
 * that scan the current reign's card history. Subclasses raise OnEffectTriggered through the
 * immunity check, unique-bearer counting and footer triggers. It fires again once HookDeedFeedback
 * subscribes to the game model's custom value changes. Each HookDeedFeedback call adds one more
 * subscription, so it needs a matching UnhookDeedFeedback to stop duplicate or stale callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using ReignsCore.DoD;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public abstract class DeedEffectModel
    {
        public abstract ObjectiveType type { get; }
        public abstract ObjectiveParameters Parameters { get; }
        public abstract string PopUp { get; }
        /// <summary>
        /// Raised when a deed visibly does something. Callers include TriggerDeedShakeOnImmune,
        /// CountUniqueBearers and TriggerFooterDeedFeedback.
        /// </summary>
        public Action OnEffectTriggered;
        #region ServiceLocators
        ServiceRef<IGameModel> m_GameModel;
        protected IGameModel GameModel
        {
            get { return m_GameModel.Ref; }
        }

        ServiceRef<DesignerVarsComponent> m_DesignerVars;

        DeedEffectManager m_DeedEffectManager;
        /// <summary>
        /// Lazily resolved and cached once found. If the lookup returns null, nothing is cached and
        /// the next access tries again.
        /// </summary>
        protected DeedEffectManager DeedEffectManager
        {
            get
            {
                if (m_DeedEffectManager != null)
                    return m_DeedEffectManager;
                m_DeedEffectManager = Services.Get<DeedEffectManager>(false);
                return m_DeedEffectManager;
            }
        }


        LocalisationManager m_LocalisationManager;
        /// <summary>
        /// Resolved and cached the same way as DeedEffectManager: a null result is retried on the
        /// next access.
        /// </summary>
        LocalisationManager LocalisationManager
        {
            get
            {
                if (m_LocalisationManager != null)
                    return m_LocalisationManager;
                m_LocalisationManager = Services.Get<LocalisationManager>(false);
                return m_LocalisationManager;
            }
        }

        ObjectiveLoc m_ObjectiveLoc;
        ObjectiveLoc ObjectiveLoc
        {
            get
            {
                if (m_ObjectiveLoc != null)
                    return m_ObjectiveLoc;

                LocalisationManager.GetObjectiveLoc((int)type);
                return m_ObjectiveLoc;
            }
        }  
        #endregion

        public abstract void Init();

        public abstract List<RunRecordEntry> GetResults();

        public virtual void Apply()
        {
        }

        public virtual void Remove()
        {
        }

        public void HookDeedFeedback()
        {
            GameModel.OnCustomValueSet += TriggerFooterDeedFeedback;
        }

        public void UnhookDeedFeedback()
        {
            GameModel.OnCustomValueSet -= TriggerFooterDeedFeedback;
        }

        /// <summary>
        /// The base adds nothing to multipliers; subclasses override it to feed the
        /// variableMultiplier argument of CalculateMultipliers.
        /// </summary>
        public virtual float GetVariableMultiplier() { return 0; }
        /// <summary>
        /// These base versions return null rather than the incoming header state.
        /// </summary>
        public virtual HeaderState ProcessUniqueDeedEffects(HeaderState headerState) { return null; }
        public virtual HeaderState ProcessNormaliseDeedEffects(HeaderState headerState) { return null; }

        public virtual void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after, Dictionary<CustomType, int> postHeaderEffectChanges)
        {
        }

        /// <summary>
        /// Returns one value per matching multiplier, possibly none; HeaderType.all matches every
        /// header.
        /// </summary>
        public List<float> CalculateMultipliers(KeyValuePair<HeaderType, int> element, float variableMultiplier)
        {
            List<float> multipliers = new List<float>();
            // For example, an element (H, -3) with variableMultiplier 0.05 and multipliers {all,
            // Negative, 0.2}, {H, Positive, 0.5} and {H, Both, 0.1} yields [0.25, 0.15]. A value
            // of 0 only matches Both.
            foreach (HeaderValueMultiplier multiplier in Parameters.headerMultipliers)
            {
                if (element.Key == multiplier.Header || multiplier.Header == HeaderType.all)
                {
                    if (multiplier.Delta == MultiplierDelta.Positive && element.Value > 0 ||
                        multiplier.Delta == MultiplierDelta.Negative && element.Value < 0 ||
                        multiplier.Delta == MultiplierDelta.Both)
                    {
                        multipliers.Add(multiplier.Value + variableMultiplier);
                    }
                }
            }
            return multipliers;
        }

        /// <summary>
        /// Treats any positive value of the custom variable in the current context as immune; zero
        /// or negative means not immune.
        /// </summary>
        protected bool CheckImmunity(CustomType customType)
        {
            return GameModel.CurrentContext.GetCustomVarValue(customType) > 0;
        }

        protected void TriggerDeedShakeOnImmune(CustomType customType)
        {
            if (CheckImmunity(customType))
            {
                OnEffectTriggered?.Invoke();
            }
        }

        /// <summary>
        /// Maps the deed's frame to a reputation value from the designer balance data; a frame
        /// outside the four cases gives 0. The reputation goes in the entry's xp slot, and
        /// (int)type lands in its id.
        /// </summary>
        public RunRecordEntry GenerateDeedFrameRecord()
        {
            int deedFrameReputation = 0;
            switch (Parameters.frame)
            {
                case ObjectiveFrame.Bronze:
                    deedFrameReputation = m_DesignerVars.Ref.NarrativeBalance.BronzeFrameRepValue;
                    break;
                case ObjectiveFrame.Silver:
                    deedFrameReputation = m_DesignerVars.Ref.NarrativeBalance.SilverFrameRepValue;
                    break;
                case ObjectiveFrame.Gold:
                    deedFrameReputation = m_DesignerVars.Ref.NarrativeBalance.GoldFrameRepValue;
                    break;
                case ObjectiveFrame.Dimeritium:
                    deedFrameReputation = m_DesignerVars.Ref.NarrativeBalance.DimeritiumFrameRepValue;
                    break;
            }
            return new RunRecordEntry(RunRecordType.Deed, "", deedFrameReputation, 0, 0, false, null, (int)type);
        }

        /// <summary>
        /// The multiplier is scaled by the count, e.g. 3 awards at 0.1 give mult 0.3 with no xp.
        /// </summary>
        protected RunRecordEntry GenerateMultiplierAwardedRecord(int timesAwarded, float repMultiplierAmount, string textSingular, string textPlural)
        {
            string text = "";
            return new RunRecordEntry(RunRecordType.Deed, text, 0, timesAwarded * repMultiplierAmount, 0, false, null, (int)type);
        }
        /// <summary>
        /// The reputation is scaled by the count, e.g. 3 awards of 5 give xp 15 with no multiplier.
        /// </summary>
        protected RunRecordEntry GenerateRepAwardedRecord(int timesAwarded, int repAwardAmount, string textSingular, string textPlural)
        {
            string text = "";
            return new RunRecordEntry(RunRecordType.Deed, text, timesAwarded * repAwardAmount, 0, 0, false, null, (int)type);
        }

        /// <summary>
        /// Builds a single outcome that sets the unlocked objective to 1, then flags the entry as a
        /// lightbulb and attaches that outcome.
        /// </summary>
        protected RunRecordEntry GenerateDeedUnlockedRecord(int repAwarded,float repMultiplierAmount, ObjectiveType unlockedDeed, string unlockText)
        {
            DataElement[] outcomes = new DataElement[] { new DataElement(DataElementType.objective, (int)unlockedDeed, 1, ElementOp.set) };
            string text = "";
            RunRecordEntry runRecordEntry = new RunRecordEntry(RunRecordType.Deed, text, repAwarded, repMultiplierAmount, 0, true, outcomes, (int)type);
            // Applies the unlock to the game model immediately, not when the record is shown, so
            // each call integrates the outcome again.
            GameModel.IntegrateOutcomes(outcomes);
            return runRecordEntry;
        }

        public virtual List<RunRecordEntry> GenerateStarRatingRecords()
        {
            return null;
        }

        #region Tilt Feedback
        public delegate void DeedTiltFeedbackDelegate(float tilt, Vector3 feedbackOffset);
        public event DeedTiltFeedbackDelegate DeedTiltFeedback;

        protected virtual bool ShowTiltFeedback()
        {
            return true;
        }

        /// <summary>
        /// Both the deed's parameter flag and ShowTiltFeedback must allow it before listeners are
        /// told.
        /// </summary>
        public void ApplyCardTiltFeedback(float tilt, Vector3 feedbackOffset)
        {
            if (!Parameters.enableCardTiltFeedback)
                return;
            if (!ShowTiltFeedback())
                return;
            DeedTiltFeedback?.Invoke(tilt, feedbackOffset);
        }
        #endregion

        #region  Binding help

        /// <summary>
        /// Walks the reign's NodePath alongside ChoicesMade by position, so ChoicesMade needs at
        /// least as many entries as NodePath. Only Yes and No choices are considered.
        /// </summary>
        protected int CountAnswers(CustomType answerType, bool countYesSwipes = true, bool countNoSwipes = true, bool countPositiveOutcomes = true, bool countNegativeOutcomes = false)
        {
            int count = 0;
            var gameModel = Services.Get<IGameModel>(false);
            var nodeManager = Services.Get<NodeManager>(false);
            for (int i = 0; i < gameModel.CurrentReign.NodePath.Count; i++)
            {
                ChoiceType choice = gameModel.CurrentReign.ChoicesMade[i];
                if (choice == ChoiceType.Yes || choice == ChoiceType.No)
                {
                    if (choice == ChoiceType.Yes && !countYesSwipes) continue;
                    if (choice == ChoiceType.No && !countNoSwipes) continue;
                    int nodeIndex = gameModel.CurrentReign.NodePath.ElementAt(i);
                    var outcomes = choice == ChoiceType.Yes ? nodeManager.nodeData.yes[nodeIndex].values : nodeManager.nodeData.no[nodeIndex].values;
                    // Each matching custom element counts separately, so one card with two
                    // positive matches adds 2. A value of 0 never counts; by default only positive
                    // outcomes count.
                    foreach (var element in outcomes)
                    {
                        if (element.type == DataElementType.custom && element.uid == (int)answerType)
                        {
                            if (countPositiveOutcomes && element.value > 0)
                                count++;
                            if (countNegativeOutcomes && element.value < 0)
                                count++;
                        }
                    }
                }
            }
            return count;
        }

        protected int CountAnswers(TraitType traitType, bool countYesSwipes = true, bool countNoSwipes = true)
        {
            int count = 0;
            var gameModel = Services.Get<IGameModel>(false);
            var nodeManager = Services.Get<NodeManager>(false);
            for (int i = 0; i < gameModel.CurrentReign.NodePath.Count; i++)
            {
                ChoiceType choice = gameModel.CurrentReign.ChoicesMade[i];
                if (choice == ChoiceType.Yes || choice == ChoiceType.No)
                {
                    if (choice == ChoiceType.Yes && !countYesSwipes) continue;
                    if (choice == ChoiceType.No && !countNoSwipes) continue;
                    // Passes the path position i, not a node id, because NodeHasTrait maps the
                    // position through NodePath itself.
                    if (NodeHasTrait(traitType, i))
                        count++;
                }
            }
            return count;
        }

        /// <summary>
        /// nodeIndex is a position in the reign's NodePath. It resolves to a node, then to that
        /// node's bearer type, then to a linear search of that bearer's trait list.
        /// </summary>
        protected bool NodeHasTrait(TraitType traitType, int nodeIndex)
        {
            var gameModel = Services.Get<IGameModel>(false);
            var nodeManager = Services.Get<NodeManager>(false);
            int nodeValue = gameModel.CurrentReign.NodePath.ElementAt(nodeIndex);
            BearerType bearerType = nodeManager.nodeData.bearerType[nodeValue];
            foreach (var trait in gameModel.BearerData.Traits[(int)bearerType].Traits)
            {
                if (trait == traitType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts distinct bearer types across cards answered Yes and compares the count with the
        /// stored unique-bearer variable. It fires OnEffectTriggered only when the count grew, e.g.
        /// stored 2 and now 3. The new count is then stored even if it is lower.
        /// </summary>
        protected void CountUniqueBearers(bool isLeft)
        {
            var gameModel = Services.Get<IGameModel>(false);
            var nodeManager = Services.Get<NodeManager>(false);

            
            List<BearerType> bearersTypes = new List<BearerType>();
            for (int i = 0; i < gameModel.CurrentReign.NodePath.Count; i++)
            {
                if (gameModel.CurrentReign.ChoicesMade[i] != ChoiceType.Yes)
                    continue;
                int nodeIndex = gameModel.CurrentReign.NodePath.ElementAt(i);
                BearerType bearerType = nodeManager.nodeData.bearerType[nodeIndex];
                if (!bearersTypes.Contains(bearerType))
                    bearersTypes.Add(bearerType);
            }
            if (gameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_unique_bearers_count) < bearersTypes.Count)
            {
                OnEffectTriggered?.Invoke();
            }
            gameModel.CurrentContext.SetCustomVarValue(CustomType.deedeffect_unique_bearers_count, bearersTypes.Count);
        }

        protected int GetCardCount()
        {
            // Counts every card on the path, whatever choice was made on it.
            return GameModel.CurrentReign.NodePath.Count;
        }

        protected void AddImmunity(CustomType customType, int numTurns, bool immediate = false)
        {
            var deedEffectManager = Services.Get<DeedEffectManager>(false);
            // Does nothing when no DeedEffectManager is registered.
            deedEffectManager?.RegisterImmunity(customType, numTurns, immediate);
        }

        /// <summary>
        /// Reads the current card's swipe zone, with Right as yes and Left as no, then searches the
        /// current node's yes, no and load outcome lists for an element whose uid matches. The load
        /// list is checked whenever checkLoad is set, whatever the direction.
        /// </summary>
        protected bool CheckLastAnswerCustomVar(CustomType customVar, bool checkYes, bool checkNo, bool checkLoad = false)
        {
            var narrativeView = Services.Get<INarrativeViewModel>(false);
            var cardDirection = narrativeView.CardZone;
            bool isYes = (CardSelectionZones)(cardDirection) == CardSelectionZones.Right;
            bool isNo = (CardSelectionZones)(cardDirection) == CardSelectionZones.Left;
            int nodeIndex = GameModel.CurrentNodeIndex;
            // A negative node index, a missing NodeManager or missing node data all return false
            // rather than throwing.
            if (nodeIndex < 0)
                return false;
            var nodeManager = Services.Get<NodeManager>(false);
            if (nodeManager == null)
                return false;
            var nodeData = nodeManager.nodeData;
            if (nodeData == null)
                return false;
            if (checkYes && isYes)
            {
                foreach (DataElement element in nodeData.yes[nodeIndex].values)
                {
                    if (element.uid == (int)customVar)
                        return true;
                }
            }
            if (checkNo && isNo)
            {
                foreach (DataElement element in nodeData.no[nodeIndex].values)
                {
                    if (element.uid == (int)customVar)
                        return true;
                }
            }
            if (checkLoad)
            {
                foreach (DataElement element in nodeData.load[nodeIndex].values)
                {
                    if (element.uid == (int)customVar)
                        return true;
                }
            }
            return false;
        }


        protected string ObjectiveString = "objective";

        /// <summary>
        /// Handler for the game model's custom value changes; it fires once the changed variable
        /// appears in the deed's footer trigger list, whatever the before and after values.
        /// </summary>
        void TriggerFooterDeedFeedback(CustomType uid, int valueBefore, int valueAfter)
        {
            bool foundTrigger = false;
            foreach (string statName in Parameters.footerFeedbackTriggers)
            {
                CustomType triggerType;
                // Trigger names are parsed as CustomType members by exact, case-sensitive name;
                // names that don't parse are skipped.
                if (!Enum.TryParse(statName, out triggerType))
                    continue;
                if (uid == triggerType)
                {
                    foundTrigger = true;
                    break;
                }
            }
            if (foundTrigger)
                OnEffectTriggered?.Invoke();
        }
        #endregion

    }
}
