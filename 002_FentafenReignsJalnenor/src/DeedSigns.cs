/*
 * Deed effect with no event handlers that reads the MageCritic custom value at run end. GetResults
 * turns it into one deed record worth repPerSignCast per count, and the star rating text shows
 * either the count or the objective text.
 */
using System.Collections.Generic;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedSigns : DeedEffectModel
    {
        private DeedSignsParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_signs; }
        }

        public override ObjectiveParameters Parameters
        {
            get { return deedEffectParameters; }
        }

        public override string PopUp
        {
            get { return deedEffectParameters.popUp; }
        }

        public override void Init()
        {
            // Must run before GetResults, which reads repPerSignCast from this field.
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedSignsParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {            
            int mages = GameModel.CurrentContext.GetCustomVarValue(CustomType.MageCritic);
            string description = "";
            // Added even when mages is 0, in which case the record carries 0 reputation. A count
            // of 4 with repPerSignCast of 5 gives 20.
            var recordMage = new RunRecordEntry(RunRecordType.Deed, description, deedEffectParameters.repPerSignCast * mages, 0f, 0, false, null, (int)type);
            var records = new List<RunRecordEntry>();
            records.Add(recordMage);
            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRecords = new List<RunRecordEntry>();
            int mages = GameModel.CurrentContext.GetCustomVarValue(CustomType.MageCritic);
            // All three star tiers share one description, in singular or plural form once at least
            // one was recorded.
            string description = mages > 0 ? TextUtil.GetTextForReward(mages, "deed_signs_score_sg", "deed_signs_score_pl") : ObjectiveString;
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, description, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
