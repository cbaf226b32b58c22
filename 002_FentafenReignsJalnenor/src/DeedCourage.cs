/*
 * Implements the courage deed with no live listeners: it only loads its parameters in Init and
 * builds end-of-run records from answer counts. GetResults counts ret_courage with two flag sets,
 * one feeding a multiplier award and one a rep award. The star text instead counts
 * ret_courage_test with the first flag set.
 */
using System.Collections.Generic;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedCourage : DeedEffectModel
    {
        private DeedCourageParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_courage;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedCourageParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // The two counts differ only in the last two CountAnswers flags, and each entry is
            // added only when its count is positive.
            int courageThree = CountAnswers(CustomType.ret_courage, true, true, true, false);
            if (courageThree > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(courageThree, deedEffectParameters.courageRepMultiplier, "deed_courage_reward_plus_sg", "deed_courage_reward_plus_pl"));
            }
            
            int courageZero = CountAnswers(CustomType.ret_courage, true, true, false, true);
            if (courageZero > 0)
            {
                records.Add(GenerateRepAwardedRecord(courageZero, deedEffectParameters.coweredRepAwarded, "deed_courage_reward_minus_sg", "deed_courage_reward_minus_pl"));
            }
            
            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Reads ret_courage_test, not the ret_courage variable used by GetResults, so this
            // count can differ from the awarded one.
            int courageThreeTotal = CountAnswers(CustomType.ret_courage_test, true, true, true, false);
            string score = courageThreeTotal > 0 ? courageThreeTotal.GetTextForReward("deed_courage_score_sg", "deed_courage_score_pl") : ObjectiveString;
            
            // All three star tiers show the same text.
            records.Add(new RunRecordEntry(RunRecordType.OneStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
