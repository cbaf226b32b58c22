/*
 * Counts unique bearers through CountUniqueBearers, which Apply hooks to post-header updates and
 * Remove unhooks. The stored count is turned into a reward record and into star-tier text.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedBearers : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_bearers; } }

        DeedBearersParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedBearersParameters;
        }

        public override void Apply()
        {
            // Calling Apply twice without Remove would subscribe the handler twice, so each update
            // would be handled twice.
            GameModel.OnPostHeaderUpdates += CountUniqueBearers;
        }

        public override void Remove()
        {
            GameModel.OnPostHeaderUpdates -= CountUniqueBearers;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int uniqueTotal = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_unique_bearers_count);
            // A zero or negative count returns the empty list, so no reward record appears.
            if (uniqueTotal <= 0) return records;
            // The count and highFiveRepMultiplier are passed together, along with separate
            // singular and plural text keys.
            records.Add(GenerateMultiplierAwardedRecord(uniqueTotal, deedEffectParameters.highFiveRepMultiplier, "deed_bearers_reward_highfive_sg", "deed_bearers_reward_highfive_pl"));

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();


            int uniqueTotal = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_unique_bearers_count);
            // A count above zero gives count-based text for all three tiers, while zero gives
            // ObjectiveString.
            string recordValue = uniqueTotal > 0
                ? TextUtil.GetTextForReward(uniqueTotal, "deed_bearers_score_sg", "deed_bearers_score_pl")
                : ObjectiveString;


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, recordValue, 0, 0, 0, false, null, (int)type));
            return returnList;
        }

    }
}
