/*
 * Builds a multiplier that grows every fixed number of cards and rewards noble deaths at the end
 * of a run. Apply zeroes both fields and subscribes TryIncrement to node index changes, and
 * GetVariableMultiplier returns the running factor. The death count for results comes from a
 * context variable, separate from the card counter kept in this instance.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedNobleDeaths : DeedEffectModel
    {
        private DeedNobleDeathsParameters deedEffectParameters;

        private float m_VariableMultiplierFactor;
        /// <summary>
        /// Counts node index changes since Apply; the index value passed in is ignored.
        /// </summary>
        private int m_CardsSeen;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_nobledeaths; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedNobleDeathsParameters;
        }

        public override void Apply()
        {
            // Reset here rather than in Init, so each activation starts from zero.
            this.m_VariableMultiplierFactor = 0f;
            this.m_CardsSeen = 0;
            this.GameModel.OnNodeIndexChanged += this.TryIncrement;
        }

        public override float GetVariableMultiplier()
        {
            return this.m_VariableMultiplierFactor;
        }

        private void TryIncrement(int index)
        {
            this.m_CardsSeen++;
            // Example: everyXCards 3 and an increase of 0.5 give 0.5 after the third card and 1.0
            // after the sixth. everyXCards must be nonzero.
            if (this.m_CardsSeen % this.deedEffectParameters.everyXCards == 0)
            {
                // This accumulates instead of being recomputed, so it resets only when Apply runs.
                this.m_VariableMultiplierFactor += this.deedEffectParameters.negativeHumanChangeIncrease;
                this.OnEffectTriggered?.Invoke();
            }
        }

        public override void Remove()
        {
            this.GameModel.OnNodeIndexChanged -= this.TryIncrement;
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();

            int nobleDeaths = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_NOBLE_DEATH);
            string popUp = "";
            // Always added, even with no deaths, in which case the multiplier is 0.
            RunRecordEntry record = new RunRecordEntry(
                RunRecordType.Deed,
                popUp,
                0,
                nobleDeaths * this.deedEffectParameters.repMultiplier,
                0,
                false,
                null,
                (int)this.type);
            results.Add(record);
                        
            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
            
            int nobleDeaths = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_NOBLE_DEATH);
            // Zero deaths fall back to the objective string.
            string starPopUpText = nobleDeaths > 0 ? TextUtil.GetTextForReward(nobleDeaths, "deed_nobledeaths_score_sg", "deed_nobledeaths_score_pl") : this.ObjectiveString;

            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
