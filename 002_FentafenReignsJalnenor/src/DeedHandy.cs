/*
 * While applied, this deed forces the nonhuman and sorcerer changes of a choice to one shared
 * value. It raises its triggered signal on the two hunter fishing variables and scores three
 * outcome counters at run end as multiplier entries. The shared value is picked by magnitude. When
 * the two changes have equal size but opposite sign, the card zone currently selected in the
 * narrative view decides. Apply and Remove pair the subscription to the custom-value event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor {

    public class DeedHandy : DeedEffectModel {

        private DeedHandyParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_handy;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedHandyParameters;
        }

        public override void Apply() {
            GameModel.OnCustomValueSet += EffectTriggered;
        }
        
        public override void Remove() {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState) {

            var nonhumanChange = headerState.Values[HeaderType.nonhuman];
            var sorcererChange = headerState.Values[HeaderType.sorcerer];

            // With neither header changed the state is copied unchanged, and human and monster are
            // always carried through as given.
            if (nonhumanChange == 0 && sorcererChange == 0) {
                return new HeaderState {
                    Values = {
                        [HeaderType.human] = headerState.Values[HeaderType.human],
                        [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman],
                        [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer],
                        [HeaderType.monster] = headerState.Values[HeaderType.monster]
                    }
                };
            }

            int chosenVal;
            
            // The change with the larger absolute size wins and keeps its sign, so nonhuman -8 and
            // sorcerer +3 give -8 to both headers.
            if (Math.Abs(nonhumanChange) > Math.Abs(sorcererChange)) {
                chosenVal = nonhumanChange;
            } else if (Math.Abs(sorcererChange) > Math.Abs(nonhumanChange)) {
                chosenVal = sorcererChange;
            } else if (nonhumanChange == sorcererChange) {
                chosenVal = nonhumanChange;
            } else {
                var narrativeViewModel = Scaffold.Services.Get<INarrativeViewModel>(false);
                var currentSelection   = (CardSelectionZones)narrativeViewModel.CardZone;

                if (currentSelection == CardSelectionZones.Left) {
                    chosenVal = Math.Min(nonhumanChange, sorcererChange);
                }
                else {
                    chosenVal = Math.Max(nonhumanChange, sorcererChange);
                }
            }

            // Both headers receive the chosen value, so one of the original two changes is
            // discarded.
            return new HeaderState {
                Values = {
                    [HeaderType.human] = headerState.Values[HeaderType.human],
                    [HeaderType.nonhuman] = chosenVal,
                    [HeaderType.sorcerer] = chosenVal,
                    [HeaderType.monster] = headerState.Values[HeaderType.monster]
                }
            };
        }
        
        /// <summary>
        /// Only the two fishing variables pass. Their values are not checked, so any set of either
        /// one raises the signal.
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter) {
            if ( ((int)CustomType.CVHunterHasCastLine != (int)uid) && ((int)CustomType.CVHunterPersonallyCaughtFish != (int)uid)) {
                return;
            }

            OnEffectTriggered?.Invoke();
        }
        
        public override List<RunRecordEntry> GetResults() {
            var records = new List<RunRecordEntry>();
            
            var devolDead = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVHarpyDevoleDead);
            if (devolDead > 0) {
                // Each counter adds a multiplier entry only when positive, and the same key is
                // used for both text forms.
                records.Add(GenerateMultiplierAwardedRecord(devolDead, deedEffectParameters.deglovedRepMultiplier, "deed_handy_reward_harpydeath", "deed_handy_reward_harpydeath"));
            }

            var weddingDead = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVWeddingSkipped);
            if (weddingDead > 0) {
                records.Add(GenerateMultiplierAwardedRecord(weddingDead, deedEffectParameters.weddingRepMultiplier, "deed_handy_reward_wedding", "deed_handy_reward_wedding"));
            }

            var witnessWanted = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDeglovedWitness);
            if (witnessWanted > 0) {
                records.Add(GenerateMultiplierAwardedRecord(witnessWanted, deedEffectParameters.witnessRepMultiplier, "deed_handy_reward_ridiculous", "deed_handy_reward_ridiculous"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();

            // Two and three stars use localised lines for the current language, while one star
            // keeps the objective string.
            var star1Text = NameUtil.NameFromKeyword("deed_handy_score_1")[LocalisationUtil.CurrentLanguageIndex];
            var star2Text = NameUtil.NameFromKeyword("deed_handy_score_2")[LocalisationUtil.CurrentLanguageIndex];
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: ObjectiveString, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: star1Text, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: star2Text, Theme: (int)type));

            return result;
        }
    }
}
