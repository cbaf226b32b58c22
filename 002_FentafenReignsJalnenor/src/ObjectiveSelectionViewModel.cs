/*
 * Builds the three deed choices offered before a run, lets the player swap one slot for a prepared
 * reroll, and, once the choice is confirmed, applies the chosen deeds to the game model and the
 * deed effect manager. GetSelectionOptions sorts each valid, non-collectible deed into a
 * preferred, other-incomplete or three-star pool. It places any forced cheat deeds first, fills
 * the remaining slots from the pools in that priority order, then draws the reroll queue from what
 * is left, so rerolls never repeat the opening three. Show calls it and then sets the reroll
 * budget, and RerollSelection uses up the queue for the slot picked through SelectIndex. When the
 * narrative resumes, the star rating of each displayed deed is written into a custom variable for
 * its slot.
 */
using MonsterLove.Data;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Scaffold;

using UnityEngine.EventSystems;
using ReignsCore;


namespace Fentafen.Reigns.Jalnenor
{
    public class ObjectiveSelectionViewModel : MonoBehaviour
    {
        public PropertyStore<bool> active = new PropertyStore<bool>(false);
        /// <summary>
        /// Index into selection of the slot the player has highlighted; GetSelectedData and
        /// RerollSelection read it without a bounds check, so it must stay within selection.
        /// </summary>
        public PropertyStore<int> selected = new PropertyStore<int>(0);
        
        /// <summary>
        /// Reroll budget: 0 blocks RerollSelection, a positive count is decremented on each reroll,
        /// and -1 means unlimited, in which case the queue is refilled when it runs dry.
        /// </summary>
        public int     numRerollsLeft;
        /// <summary>
        /// Set by a successful RerollSelection and cleared by OnRerollComplete or Show; this class
        /// only writes it.
        /// </summary>
        public bool    rerollInProgress;

        [SerializeField] private StartSelectionTestData testDeedData;
        
        ServiceRef<IGameModel>          _model;
        ServiceRef<LocalisationManager> _localisationManager;
        ServiceRef<DeedEffectManager>   _deedEffectManager;
        
        ServiceRef<CheatsComponent>     _cheats;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        /// <summary>
        /// The deeds currently displayed, one entry per slot; null after SetSelection receives no
        /// active deeds.
        /// </summary>
        private SelectionData[]             selection;
        public SelectionData[] Selection { get { return selection; } }

        /// <summary>
        /// Queue of replacement deeds taken from the front by RerollSelection; it holds at most
        /// three entries, or up to 48 when rerolls are unlimited.
        /// </summary>
        private List<SelectionData>     rerolls;

        void Awake()
        {
            Services.Register<ObjectiveSelectionViewModel>(this);
        }

        void Start()
        {
            INarrativeViewModel narrativeViewModel = Services.Get<INarrativeViewModel>(false);
            // The handler ignores the Action argument that the event passes and only records star
            // ratings.
            narrativeViewModel.NarrativeResumed += RecordPreRunObjectiveStarRatings;
        }
        void OnDestroy()
        {
            Services.Unregister<ObjectiveSelectionViewModel>(this);
        }
        public void Show()
        {
            // Must run before the budget is set below, because it may set numRerollsLeft to -1 and
            // it rebuilds the rerolls queue whose size caps the budget.
            GetSelectionOptions();

            active.Value = true;

            //When we are not allowed to reroll, set numRerollsLeft to 0
            if (_model.Ref.CurrentGame.ObjectiveRatings[9] < 3 || _model.Ref.CurrentGame.ObjectiveRatings[2] < 3 || _model.Ref.CurrentGame.ObjectiveRatings[3] < 3)
            {
                numRerollsLeft = 0;
            }
            //In normal cases, we do
            else if (numRerollsLeft != -1)
            {
                // Caps the budget at the queue size. For example, with only four deeds available,
                // three fill the slots, one is queued and the budget becomes 1. A -1 from
                // GetSelectionOptions is kept here, but the rating check above replaces it with 0.
                numRerollsLeft = Math.Min(rerolls.Count, 3);
            }

            rerollInProgress = false;
        }

        public void Hide()
        {
            active.Value = false;
        }
        /// <summary>
        /// Applies only deed-type entries, each by its model index and in slot order; the event
        /// fires afterwards even if no entry was a deed. Expects selection to be non-null.
        /// </summary>
        public void ObjectivesSelected()
        {
            for (int i = 0; i < selection.Length; ++i)
            {
                if (selection[i].type == SelectionType.Deed)
                {
                    _model.Ref.AddSelectionOutcomes(selection[i].index);
                    _deedEffectManager.Ref.TryAdd(selection[i].index);
                }
            }

            OnObjectivesSelected?.Invoke();
        }

        /// <summary>
        /// Handler for NarrativeResumed; it requests slots 0 to 2, and
        /// RecordPreRunObjectiveStarRating skips any slot beyond the current selection.
        /// </summary>
        public void RecordPreRunObjectiveStarRatings(Action action)
        {
            for (int i = 0; i < 3; ++i)
            {
                RecordPreRunObjectiveStarRating(i);
            }
        }

        /// <summary>
        /// Rebuilds selection directly from a per-deed flag array indexed like the objectives,
        /// keeping ascending deed order; the array must cover ReignsConstants.objectiveCount
        /// entries. An all-false or empty array sets selection to null rather than to an empty
        /// array.
        /// </summary>
        public void SetSelection(bool[] activeDeeds)
        {
            List<SelectionData> deedSelection = new List<SelectionData>(3);

            if (activeDeeds.All(e => !e))
            {
                selection = null;

                return;
            }

            for (int i = 0; i < ReignsConstants.objectiveCount; ++i)
            {
                if (activeDeeds[i])
                {
                    ObjectiveLoc localisation = _localisationManager.Ref.GetObjectiveLoc(i);
                    deedSelection.Add(new SelectionData(true, localisation.GetTitle(), localisation.GetEffect(), localisation.GetObjective()
                                                      , _model.Ref.ObjectiveData.deedIcon[i], SelectionType.Deed, _model.Ref.CurrentGame.ObjectiveRatings[i], i));
                }
            }

            selection = deedSelection.ToArray();
        }

        public void GetSelectionOptions()
        {
            List<ObjectiveType> preferredDeeds = m_DesignerVars.Ref.NarrativeBalance.PreferredDeeds;

            List<SelectionData> availablePreferredDeeds   = new List<SelectionData>();
            List<SelectionData> availableDeeds            = new List<SelectionData>();
            List<SelectionData> availableThreeStarredDeeds  = new List<SelectionData>();

            //Find valid deeds and sort them into three categories:
            // - availablePreferredDeeds : Incomplete deeds listed as preferred in the designer vars
            // - availableDeeds          : Other incomplete deeds
            // - availableThreeStarredDeeds : Completed deeds
            for (int i = 0; i < ReignsConstants.objectiveCount; ++i)
            {
                // Deeds not marked valid in the objective data, or in the Collectible state, are
                // never offered.
                if (_model.Ref.ObjectiveData.valid[i] && _model.Ref.CurrentGame.ObjectivesState[i] != (int)ObjectiveState.Collectible)
                {
                    ObjectiveLoc localisation = _localisationManager.Ref.GetObjectiveLoc(i);
                    SelectionData newDeed = new SelectionData(true, localisation.GetTitle(), localisation.GetEffect(), localisation.GetObjective()
                                                        , _model.Ref.ObjectiveData.deedIcon[i], SelectionType.Deed, _model.Ref.CurrentGame.ObjectiveRatings[i], i);
                    // A rating of exactly 3 sends a deed to the three-star pool even if it is on
                    // the preferred list.
                    if (_model.Ref.CurrentGame.ObjectiveRatings[i] != 3)
                    {
                        if (preferredDeeds.Contains((ObjectiveType)i))
                        {
                            availablePreferredDeeds.Add(newDeed);
                        }
                        else
                        {
                            availableDeeds.Add(newDeed);
                        }
                    }
                    else
                    {
                        availableThreeStarredDeeds.Add(newDeed);
                    }
                    
                }
            }

            //When all 51 deeds have three stars, rerolls are unlimited
            if (availableThreeStarredDeeds.Count == 51)
            {
                // This value persists. Show does not recompute the budget while it is -1, and a
                // later call here will again draw 48 rerolls.
                numRerollsLeft = -1;
            }

            var selectedSelection = new List<SelectionData>(3);

            // Cheat deeds are removed from the pools as they are taken, so the random picks below
            // cannot duplicate them; at most three are added, one per cheat field.
            AddDeedSelectionCheats(availablePreferredDeeds, availableDeeds, availableThreeStarredDeeds, selectedSelection);
            
            int numRemainingDeeds = 3 - selectedSelection.Count;
            
            //Select initial 3 deeds randomly from sorted deeds.
            SelectDeeds(numRemainingDeeds, availablePreferredDeeds, availableDeeds, availableThreeStarredDeeds, selectedSelection);

            selection = selectedSelection.ToArray();

            // ToArray copied the entries, so the list can be cleared and reused to collect the
            // reroll queue.
            selectedSelection.Clear();

            //If we got all 51 deeds on 3 stars: There are 48 deeds to reroll from
            int numSelections = 3;
            if (numRerollsLeft == -1)
            {
                numSelections = 48;
            }
            // The displayed deeds were already drawn out of the pools, so rerolls come only from
            // what remains; if fewer remain than requested, the queue is shorter.
            SelectDeeds(numSelections, availablePreferredDeeds, availableDeeds, availableThreeStarredDeeds, selectedSelection);

            rerolls = selectedSelection;
        }

        /// <summary>
        /// Draws numToSelect deeds one at a time, taking a random element from the first non-empty
        /// pool in priority order and removing it so it cannot be drawn twice. For example, with
        /// two preferred deeds, five other deeds and numToSelect 3, both preferred deeds are taken,
        /// then one random other. Once every pool is empty, further iterations add nothing. The
        /// pools passed in are modified.
        /// </summary>
        public void SelectDeeds(int numToSelect, List<SelectionData> availablePreferredDeeds, List<SelectionData> availableDeeds, List<SelectionData> availableThreeStarredDeeds, List<SelectionData> results)
        {
            for (int i = 0; i < numToSelect; ++i)
            {
                //First select candidates from preferred ones, when we are set for them
                if (availablePreferredDeeds.Count > 0)
                {
                    SelectionData newDeed = availablePreferredDeeds.RandomElement();
                    availablePreferredDeeds.Remove(newDeed);
                    results.Add(newDeed);
                }
                //When we have exhausted all deeds from that pool, go one up
                else if (availableDeeds.Count > 0)
                {
                    SelectionData newDeed = availableDeeds.RandomElement();
                    availableDeeds.Remove(newDeed);
                    results.Add(newDeed);
                }
                //When we have exhausted all deeds from that pool, go one up
                else if (availableThreeStarredDeeds.Count > 0)
                {
                    SelectionData newDeed = availableThreeStarredDeeds.RandomElement();
                    availableThreeStarredDeeds.Remove(newDeed);
                    results.Add(newDeed);
                }
            }
        }

        public void SelectIndex(int i)
        {
            if (selected.Value == i)
            {
                return;
            }

            selected.Value = i;
        }

        public SelectionData GetSelectedData()
        {
            return selection[selected.Value];
        }
        
        /// <summary>
        /// Returns false and changes nothing when the budget is 0. Otherwise it replaces the
        /// highlighted slot with the front of the rerolls queue, which must be non-empty at that
        /// point. With a finite budget such as 3 the counter drops to 2; with -1 it stays unlimited
        /// and the queue is refilled once it empties.
        /// </summary>
        public bool RerollSelection()
        {
            if (numRerollsLeft == 0)
            {
                return false;
            }

            // SelectionData is a struct, so the slot receives a copy of the queued entry.
            selection[selected.Value] = rerolls[0];
            rerolls.RemoveAt(0);

            //When number of rerolls is not infinite, decrement them
            if (numRerollsLeft != -1)
            {
                numRerollsLeft--;
            }
            //Once all deeds are seen, refill the pool, excluding the currently displayed deeds
            else if (rerolls.Count == 0)
            {
                // Runs after the slot was replaced, so the newly shown deed is also excluded from
                // the refill.
                GetNewRerolls(rerolls);
                // Shuffled because GetNewRerolls adds deeds in ascending index order.
                rerolls.Shuffle();
            }

            rerollInProgress = true;
            return true;
        }
        
        public void OnRerollComplete()
        {
            rerollInProgress = false;
        }

        /// <summary>
        /// Appends every valid, non-collectible deed that is not already displayed, whatever its
        /// rating or preference, so the refilled queue mixes all three pools.
        /// </summary>
        private void GetNewRerolls(List<SelectionData> results)
        {
            for (int i = 0; i < ReignsConstants.objectiveCount; ++i)
            {
                if (_model.Ref.ObjectiveData.valid[i] && _model.Ref.CurrentGame.ObjectivesState[i] != (int)ObjectiveState.Collectible)
                {
                    ObjectiveLoc localisation = _localisationManager.Ref.GetObjectiveLoc(i);
                    SelectionData newDeed = new SelectionData(true, localisation.GetTitle(), localisation.GetEffect(), localisation.GetObjective()
                                                        , _model.Ref.ObjectiveData.deedIcon[i], SelectionType.Deed, _model.Ref.CurrentGame.ObjectiveRatings[i], i);

                    //Filter out the current displayed ones from the reroll options, so we don't get one of those again
                    bool isContainedInSelection = false;
                    for (int j = 0; j < selection.Length; ++j)
                    {
                        if (selection[j].index == i)
                        {
                            isContainedInSelection = true;
                        }
                    }
                    if (!isContainedInSelection)
                    {
                        results.Add(newDeed);
                    }
                }
            }
        }

        public event Action OnObjectivesSelected;

        /// <summary>
        /// Writes the current model rating of the deed in the given slot into the custom variable
        /// for the left, middle or right slot. It uses the model's rating, not the starsEarned
        /// snapshot taken when the slot was built. Slots outside 0 to 2 or beyond the selection are
        /// ignored.
        /// </summary>
        void RecordPreRunObjectiveStarRating(int index)
        {
            if (selection == null || index >= selection.Length)
            {
                return;
            }
            
            int deedIndex = selection[index].index;
            
            int deedStars = _model.Ref.CurrentGame.ObjectiveRatings[deedIndex];
            
            CustomType cvarName;
            switch (index)
            {
                case 0: cvarName = CustomType.narrative_slot_rating_start_left; break;
                case 1: cvarName = CustomType.narrative_slot_rating_start_middle; break;
                case 2: cvarName = CustomType.narrative_slot_rating_start_right; break;
                default: return;
            }
            
            _model.Ref.CurrentContext.SetCustomVarValue(cvarName, deedStars);

        }

        /// <summary>
        /// Runs only when the cheats service exists and its deed settings force a selection; the
        /// pools are scanned in priority order, so forced deeds appear in results in pool order.
        /// </summary>
        void AddDeedSelectionCheats(List<SelectionData> preferredDeeds, List<SelectionData> nonThreeStarredDeeds, List<SelectionData> threeStarredDeeds, List<SelectionData> results)
        {
            bool hasCheats = _cheats.Ref?.Deeds?.ForceDeedSelection == true;
            if (!hasCheats)
            {
                return;
            }
            
            AddDeedCheats(preferredDeeds, results);
            AddDeedCheats(nonThreeStarredDeeds, results);
            AddDeedCheats(threeStarredDeeds, results);
        }
        
        void AddDeedCheats(List<SelectionData> deeds, List<SelectionData> results)
        {
            DeedsCheats cheats = _cheats.Ref?.Deeds;
            if (cheats == null)
            {
                return;
            }
            
            // Cheat fields are offset by one before being compared with deed indices; for example,
            // a Deed1 value that casts to 4 matches the deed at index 5.
            int deedOneIndex = (int)cheats.Deed1 + 1;
            int deedTwoIndex = (int)cheats.Deed2 + 1;
            int deedThreeIndex = (int)cheats.Deed3 + 1;

            foreach (SelectionData deed in deeds)
            {
                int deedIndex = deed.index;
                if (deedIndex == deedOneIndex || deedIndex == deedTwoIndex || deedIndex == deedThreeIndex)
                {
                    results.Add(deed);
                }
            }
            
            // Removing the chosen deeds from the available list prevents duplicates.
            foreach (SelectionData deed in results)
            {
                // results also holds deeds taken from earlier pools; List.Remove on an item that
                // is absent just returns false.
                deeds.Remove(deed);
            }
        }
    }
    
    /// <summary>
    /// Value type describing one displayed choice; index is the deed's position in the objective
    /// arrays and starsEarned is its rating at the time the entry was built.
    /// </summary>
    [Serializable]
    public struct SelectionData
    {
        public bool         unlocked;
        public string       title;
        public string       effect;
        public string       objective;
        public Sprite       image;
        public SelectionType type;
        public int          starsEarned;
        public int          index;

        public SelectionData(bool unlocked, string title, string effect, string objective, Sprite image, SelectionType type, int starsEarned, int index)
        {
            this.unlocked    = unlocked;
            this.title       = title;
            this.effect      = effect;
            this.objective    = objective;
            this.image       = image;
            this.type        = type;
            this.starsEarned = starsEarned;
            this.index       = index;
        }
    }
}
