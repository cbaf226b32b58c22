/*
 * Counts the in-game days reached during a run and pays a reward per day. Apply subscribes
 * CountDays to time increments and resets the counter, and Remove detaches it. The day count is
 * held in this instance rather than in the context, so it restarts whenever Apply runs again.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedMortal : DeedEffectModel
    {
        private DeedMortalParameters deedEffectParameters;

        /// <summary>
        /// Highest day value seen since Apply; both result methods read it.
        /// </summary>
        private int m_DaysCount;
                
        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_mortal; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedMortalParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnTimeIncremented += this.CountDays;
                        
            DeedEffectManager manager = Scaffold.Services.Get<DeedEffectManager>();
            // Overwrites the parameters that Init loaded with those of the registered
            // DeedEffectManager service.
            this.deedEffectParameters = manager.DeedEffectParameters.DeedMortalParameters;
            this.m_DaysCount = 0;                
        }

        public override void Remove()
        {
            this.GameModel.OnTimeIncremented -= this.CountDays;
        }
        
        public void CountDays()
        {
            int days = this.GameModel.CurrentContext.GetTimeValue(TimeType.days);
            // Only a higher day value counts, so increments within the same day raise no event and
            // leave the count unchanged.
            if (days > this.m_DaysCount)
            {
                this.m_DaysCount = days;
                this.OnEffectTriggered?.Invoke();                
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                      
            // Always exactly one record, even at zero days: 7 days at 5 each give 35.
            results.Add(new RunRecordEntry(
                RunRecordType.Deed,
                "",
                this.m_DaysCount * this.deedEffectParameters.daysRepAwarded,
                0f,
                0,
                false,
                null,
                (int)this.type));

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
                       
            // There is no fallback to the objective string here; zero days still go through the
            // reward text.
            string popUpText = TextUtil.GetTextForReward(this.m_DaysCount, "deed_longlife_score_sg", "deed_longlife_score_pl");
                        
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, popUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, popUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, popUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
