/*
 * While applied, this deed tracks the cat-hat variable and counts two things through narrative
 * view events: choices made while the hat variable is positive, and swipe directions set on cards
 * whose bearer trait is Halfling. Apply subscribes three handlers and shows the hat overlay if the
 * hat is already on. Remove detaches the same three and clears the overlay, so the two have to be
 * called in pairs. The counts live in custom variables and become reputation and a multiplier at
 * run end.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor {
    public class DeedHat : DeedEffectModel {

        private DeedHatParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_hat;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;
        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedHatParameters;
        }
        
        public override void Apply() {
            GameModel.OnCustomValueSet += EffectTriggered;
            
            // Remove looks up this same service to detach both narrative handlers.
            var narrativeViewModel = Scaffold.Services.Get<INarrativeViewModel>(false);
            narrativeViewModel.ChoiceMade += CountHattedCards;

            // This covers a hat that is already on when the deed is applied, since EffectTriggered
            // reacts only to later sets.
            var currentHat = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVCatWearingHat);
            if (currentHat > 0) {
                Scaffold.Services.Get<EffectOverlayViewModel>(false)?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedHat);
            }
            
            narrativeViewModel.SwipeDirectionSet += CountHalflings;

        }
        
        public override void Remove() {
            GameModel.OnCustomValueSet -= EffectTriggered;

            INarrativeViewModel narrativeViewModel = Scaffold.Services.Get<INarrativeViewModel>(false);
            narrativeViewModel.ChoiceMade -= CountHattedCards;
            narrativeViewModel.SwipeDirectionSet -= CountHalflings;
            
            Scaffold.Services.Get<EffectOverlayViewModel>(false)?.RemoveDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedHat);
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter) {
            if ((int)CustomType.CVCatWearingHat != (int)uid) {
                return;
            }

            // Only a positive new value shows the overlay. Setting the variable to zero does not
            // clear it here; only Remove does.
            if (valueAfter > 0) {
                OnEffectTriggered?.Invoke();
                Scaffold.Services.Get<EffectOverlayViewModel>(false)?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedHat);
            }
        }

        /// <summary>
        /// Each ChoiceMade event while the hat variable is positive adds one to the hatted card
        /// count and raises the signal.
        /// </summary>
        private void CountHattedCards(bool hide) {
            var currentHat = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVCatWearingHat);

            if (currentHat > 0) {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_hat_card_count, 1);
                OnEffectTriggered?.Invoke();
            }
        }

        /// <summary>
        /// The count comes from the bearer trait of the node at GameModel.CurrentNodeIndex each
        /// time a swipe direction is set, whatever the direction.
        /// </summary>
        private void CountHalflings(CardSelectionZones inputState) {
            var nodeManager = Scaffold.Services.Get<NodeManager>(false);
            var curNodeIndex = GameModel.CurrentNodeIndex;
            
            if (nodeManager.nodeData.bearerTrait[curNodeIndex] == TraitType.Halfling) {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_hat_halfling_count, 1);
                OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults() {
            var records = new List<RunRecordEntry>();

            var halflingsSpared = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_hat_halfling_count);
            if (halflingsSpared > 0) {
                records.Add(GenerateRepAwardedRecord(halflingsSpared, deedEffectParameters.halflingRepAwarded, "deed_hat_reward_halfling_sg", "deed_hat_reward_halfling_pl"));
            }

            var deedHatHatted = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_hat_card_count);
            // Integer division drops the remainder, so 12 hatted cards give 2 rounds, while 4 give
            // 0 and no entry.
            var rounds = deedHatHatted / 5; //Give bonus every five cards.
            if (rounds > 0) {
                records.Add(GenerateMultiplierAwardedRecord(rounds, deedEffectParameters.hatRepMultiplier, "deed_hat_reward_hat", "deed_hat_reward_hat"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();
            
            var nHalflingsCarded = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_hat_halfling_count);
            // Star text is built from the halfling count alone, and zero falls back to the
            // objective string for all three stars.
            var hatText = nHalflingsCarded > 0 ? nHalflingsCarded.GetTextForReward("deed_hat_score_sg", "deed_hat_score_pl") : ObjectiveString;
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: hatText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: hatText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: hatText, Theme: (int)type));

            return result;
        }
    }
}
