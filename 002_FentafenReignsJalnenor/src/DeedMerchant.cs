/*
 * Shows the human header values while active, counts swipes made while the nonhuman header sits at
 * or above a threshold, and reports those counts as rewards. Apply hooks the narrative view
 * model's swipe event and reveals the human header values; Remove undoes both. The nonhuman
 * counter lives in the context. GetResults and the star ratings combine it with a dead-monster
 * counter that this class only reads.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;
    using System.Linq;
    using Scaffold;

    public class DeedMerchant : DeedEffectModel
    {
        private DeedMerchantParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_merchant; }
        }

        public override ObjectiveParameters Parameters
        {
            get { return this.deedEffectParameters; }
        }

        public override string PopUp
        {
            get { return this.deedEffectParameters.popUp; }
        }

        public override void Init()
        {
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedMerchantParameters;
        }

        public override void Apply()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet += this.CountNonHumans;
        
            this.DeedEffectManager.ShowHeaderValues(HeaderType.human);
        }

        public override void Remove()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet -= this.CountNonHumans;
            this.DeedEffectManager.HideHeaderValues();
        }

        protected override bool ShowTiltFeedback()
        {
            // Looks for the first change marked Final; if none is recorded there is nothing to
            // tilt, so false is returned.
            HeaderStateChange lastChange = this.DeedEffectManager.HeaderStateChanges.FirstOrDefault(c => c.ChangeType == HeaderChangeType.Final);
            if (lastChange == null)
            {
                return false;
            }
            
            // Tilt feedback is shown only when that final change moves the human header by any
            // non-zero amount.
            return lastChange.Header.Values[HeaderType.human] != 0;
        }
        
        /// <summary>
        /// Runs on every swipe direction event; the direction itself is ignored, and only the
        /// current nonhuman header matters.
        /// </summary>
        private void CountNonHumans(CardSelectionZones inputState)
        {
            int people = this.GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            // With a threshold of 60, a header of 60 counts and 59 does not. Each event increments
            // separately, so repeated direction events while above the threshold each add one.
            if (people >= this.deedEffectParameters.nonHumanRepThreshold)
            {
                this.GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_merchant_nonhumans);
                this.OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                        
            int count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_MERCHANT_DEAD_MONSTERS);
            if (count > 0)
            {
                // The dead-monster count scales a multiplier, while the nonhuman count below earns
                // a flat award per swipe.
                results.Add(GenerateMultiplierAwardedRecord(count, this.deedEffectParameters.fakeMonsterRepMultiplier, "deed_merchant_reward_fake_sg", "deed_merchant_reward_fake_pl"));
            }

            count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_merchant_nonhumans);
            if (count > 0)
            {
                results.Add(GenerateRepAwardedRecord(count, this.deedEffectParameters.nonHumanRepAwarded, "deed_merchant_reward_nonhumans_sg", "deed_merchant_reward_nonhumans_pl"));
            }

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
                        
            int deadMonsters = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_MERCHANT_DEAD_MONSTERS);
            // The star text counts dead monsters, not nonhuman swipes; a count of zero falls back
            // to the objective string.
            string starPopUpText = deadMonsters > 0 ? TextUtil.GetTextForReward(deadMonsters, "deed_merchant_score_sg", "deed_merchant_score_pl") : this.ObjectiveString;
                        
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
