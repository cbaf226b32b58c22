/*
 * Implements the djinn deed with no live listeners, turning two custom variables into end-of-run
 * records. abstain_count_fishing gives a rep award and the star text for one and two stars.
 * djinn_answercount gives a multiplier award, and three stars show a fixed localised text.
 */
using System.Collections.Generic;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedDjinn : DeedEffectModel
    {
        private DeedDjinnParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_djinn;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedDjinnParameters;
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Each entry is added only when its variable is positive, so the list holds zero to
            // two entries, fishing first.
            int fishingAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.abstain_count_fishing);
            if (fishingAnswers > 0)
            {
                records.Add(GenerateRepAwardedRecord(fishingAnswers, deedEffectParameters.fishRepAwarded, "deed_djinn_reward_fishing_sg", "deed_djinn_reward_fishing_pl"));
            }
            
            int djinnAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.djinn_answercount);
            if (djinnAnswers > 0)
            {
                // The same text key is passed twice, so the label doesn't change with the count.
                records.Add(GenerateMultiplierAwardedRecord(djinnAnswers, deedEffectParameters.djinnRepMultiplier, "deed_djinn_reward_djinn", "deed_djinn_reward_djinn"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int fishingStarRating = GameModel.CurrentContext.GetCustomVarValue(CustomType.abstain_count_fishing);
            // Falls back to ObjectiveString when no fishing answers were counted.
            string fishingScore = fishingStarRating > 0 ? fishingStarRating.GetTextForReward("deed_djinn_score_1_sg", "deed_djinn_score_1_pl") : ObjectiveString;
            string djinnRelationship = NameUtil.NameFromKeyword("deed_djinn_score_2")[LocalisationUtil.CurrentLanguageIndex];
            records.Add(new RunRecordEntry(RunRecordType.OneStar, fishingScore, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar,fishingScore, 0, 0, 0, false, null, (int)this.type));
            // Three stars use a fixed localised text chosen by the current language index,
            // independent of any count.
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, djinnRelationship, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
