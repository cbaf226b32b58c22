/*
 * While applied, this deed merges the nonhuman and sorcerer changes of a choice into one combined
 * value. It also raises its triggered signal whenever either hunter fishing variable is set, and
 * at run end it scores reputation per line cast. Apply and Remove pair the subscription to the
 * custom-value event. ProcessUniqueDeedEffects takes a header state and returns a new one rather
 * than editing the one given.
 */
using System.Collections.Generic;
using Scaffold;
using UnityEngine;


namespace Fentafen.Reigns.Jalnenor
{
    public class DeedFishing : DeedEffectModel {
        
        private DeedFishingParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_fishing;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedFishingParameters;
        }

        public override void Apply() {
            GameModel.OnCustomValueSet += EffectTriggered;
        }
        
        public override void Remove() {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState) {

            // The incoming state holds a value per header. Only the nonhuman and sorcerer entries
            // are replaced; human and monster are copied as they are.
            var nonhumanChange = headerState.Values[HeaderType.nonhuman];
            var sorcererChange = headerState.Values[HeaderType.sorcerer];

            // With neither header changed the state is copied unchanged. The sum would also be
            // zero here, so the result matches the general path.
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

            // Both headers receive the sum. Nonhuman +10 and sorcerer -4 give +6 to each, and
            // nonhuman +5 with sorcerer 0 gives +5 to each, so a change to one header is mirrored
            // onto the other.
            var sum = nonhumanChange + sorcererChange;
            
            return new HeaderState {
                Values = {
                    [HeaderType.human] = headerState.Values[HeaderType.human],
                    [HeaderType.nonhuman] = sum,
                    [HeaderType.sorcerer] = sum,
                    [HeaderType.monster] = headerState.Values[HeaderType.monster]
                }
            };
        }
        
        /// <summary>
        /// Only the two fishing variables pass this filter. The before and after values are not
        /// checked, so any set of either one, including to zero, raises the signal.
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter) {
            if (((int)CustomType.CVHunterPersonallyCaughtFish != (int)uid) && ((int)CustomType.CVHunterHasCastLine != (int)uid)) {
                return;
            }

            OnEffectTriggered?.Invoke(); 
        }
        
        
        public override List<RunRecordEntry> GetResults() {
            var linesCast = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVHunterCastLinesTotal);
            var recordText = "";
            // Reputation is repPerGoneFishing times the total lines cast, for example 4 lines at
            // 25 each gives 100. The entry is added even when no line was cast.
            var firstEntry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, deedEffectParameters.repPerGoneFishing * linesCast, Theme : (int)type);
            var result = new List<RunRecordEntry>();
            
            result.Add(firstEntry);
            
            return result;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();
            
            var linesCast = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVHunterCastLinesTotal);
            // A positive count picks singular or plural text, and zero falls back to the objective
            // string shared by all three stars.
            var fishingText = linesCast > 0 ? linesCast.GetTextForReward("deed_fishing_score_sg", "deed_fishing_score_pl") : ObjectiveString;
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: fishingText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: fishingText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: fishingText, Theme: (int)type));

            return result;
        }
    }
}
