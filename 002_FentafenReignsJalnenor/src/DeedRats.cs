/*
 * Turns the numbers of rats and cats killed, both read from context counters, into two end-of-run
 * multiplier records. No event handlers are subscribed; everything is computed when results are
 * requested.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedRats : DeedEffectModel
    {
        private DeedRatsParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_rats; }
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
            // These parameters are the only state this class keeps.
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedRatsParameters;
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            // Capacity 2 matches the two records always added, one for rats and one for cats, even
            // when both counts are zero.
            List<RunRecordEntry> results = new List<RunRecordEntry>(2);
            int count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_RATS_KILLED);
            string popUp = "";
            // The rat count scales the float slot while the integer award stays 0: 4 rats at 0.25
            // each give 1.0.
            RunRecordEntry record = new RunRecordEntry(
                RunRecordType.Deed,
                popUp,
                0,
                count * this.deedEffectParameters.repMultiplierPerRat,
                0,
                false,
                null,
                (int)this.type);
            results.Add(record);

            count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_CATS_KILLED);
            popUp = "";
            // Built the same way as the rat record, from the cat counter and the per-cat
            // multiplier.
            record = new RunRecordEntry(
                RunRecordType.Deed,
                popUp,
                0,
                count * this.deedEffectParameters.repMultiplierPerCat,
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
            
            int ratsKilled = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_RATS_KILLED);
            // Only rats appear in the star text; with none killed, it falls back to the objective
            // string.
            string starPopUpText = ratsKilled > 0 ? TextUtil.GetTextForReward(ratsKilled, "deed_rats_score_sg", "deed_rats_score_pl") : this.ObjectiveString;

            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
