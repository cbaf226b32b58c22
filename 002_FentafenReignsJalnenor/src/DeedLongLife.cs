/*
 * Turns the number of cards played in a run into a growing value multiplier and end-of-run
 * rewards. Apply subscribes IncrementEffect to node index changes. Each change recomputes the
 * factor from the card count, and GetVariableMultiplier exposes the latest value. GetResults and
 * GenerateStarRatingRecords read the card count again rather than any stored state.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedLongLife : DeedEffectModel
    {
        private DeedLongLifeParameters deedEffectParameters;

        /// <summary>
        /// Set to 1 by Apply, then replaced on every node change; it is rebuilt from scratch each
        /// time, not accumulated.
        /// </summary>
        private float m_VariableMultiplierFactor;
                
        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_longlife; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedLongLifeParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnNodeIndexChanged += this.IncrementEffect;
            this.m_VariableMultiplierFactor = 1f;
        }

        public override float GetVariableMultiplier()
        {
            return this.m_VariableMultiplierFactor;
        }

        public override void Remove()
        {
            this.GameModel.OnNodeIndexChanged -= this.IncrementEffect;
        }

        private void IncrementEffect(int index)
        {
            // Start from the base value so earlier steps are not added twice.
            this.m_VariableMultiplierFactor = this.deedEffectParameters.initialValueChange;
                        
            int cardCount = this.GetCardCount();
            if (cardCount < this.deedEffectParameters.initialCardCount)
            {
                return;
            }

            // Example: initialCardCount 10, ongoingCardCount 5, ongoingValueChange 0.1,
            // initialValueChange 1 and 22 cards give 12 over, 2 completed steps and a factor of
            // 1.2. ongoingCardCount must be nonzero or the division throws.
            int cardsOverForMax = cardCount - this.deedEffectParameters.initialCardCount;
            int completionCount = cardsOverForMax / this.deedEffectParameters.ongoingCardCount;
            this.m_VariableMultiplierFactor += this.deedEffectParameters.ongoingValueChange * completionCount;
                        
            // The event fires only on exact step boundaries, including the threshold card itself
            // where the remainder is 0. At 22 cards there is no event; at 20 or 25 there is one.
            if (cardsOverForMax % this.deedEffectParameters.ongoingCardCount == 0)
            {
                this.OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                        
            int cardCount = this.GetCardCount();

            // Added even when the card count is at or below survivedCardCount, which gives a zero
            // or negative quantity.
            int revYears = cardCount - this.deedEffectParameters.survivedCardCount;
            results.Add(GenerateRepAwardedRecord(revYears, this.deedEffectParameters.survivedRepAwarded, "deed_longlife_reward_old_sg", "deed_longlife_reward_old_pl"));

            // Requires strictly more than gravediggerCardCount cards and an objective state that
            // is still zero.
            if (cardCount > this.deedEffectParameters.gravediggerCardCount && this.GameModel.CurrentGame.ObjectivesState[(int)ObjectiveType.ARTIFACT_GRAVEDIGGER_EXHUMED] == 0)
            {
                results.Add(GenerateDeedUnlockedRecord(0, 0f, ObjectiveType.ARTIFACT_GRAVEDIGGER_EXHUMED, "deed_antigone_reward_solved"));
            }
            
            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();

            int cardCount = this.GetCardCount();
            string starPopUpText = cardCount > 0 ? TextUtil.GetTextForReward(cardCount, "deed_longlife_score_sg", "deed_longlife_score_pl") : this.ObjectiveString;
                        
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
                        
            return starRatingEntries;
        }
    }
}
