/*
 * This deed has no event hooks. It scores the run at its end from three counters and supplies star
 * text. Each counter adds an entry only when positive, through the base-class helpers, which take
 * the count, a parameter value and two text keys.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor {
    public class DeedGlaucus : DeedEffectModel {

        private DeedGlaucusParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_glaucus;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;
        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedGlaucusParameters;
        }

        public override List<RunRecordEntry> GetResults() {
            var records = new List<RunRecordEntry>();

            var glaucusFishSpared = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGlaucusFishSpared);
            if (glaucusFishSpared > 0) {
                // The same key is passed for both forms, so this text does not switch between
                // singular and plural with the count.
                records.Add(GenerateRepAwardedRecord(glaucusFishSpared, deedEffectParameters.fishRepAwarded, "deed_glaucus_reward_glaucusfish", "deed_glaucus_reward_glaucusfish"));
            }

            var linesCast = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVHunterCastLinesTotal);
            if (linesCast > 0) {
                // Lines cast feed a multiplier entry through castRepMultiplier rather than flat
                // reputation.
                records.Add(GenerateMultiplierAwardedRecord(linesCast, deedEffectParameters.castRepMultiplier, "deed_glaucus_reward_fishing_sg", "deed_glaucus_reward_fishing_pl"));
            }

            var humanFishSpared = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGlaucusHumanSpared);
            if (humanFishSpared > 0) {
                // Spared humans follow the same pattern as spared fish, with fishermanRepAwarded
                // and one key for both forms.
                records.Add(GenerateRepAwardedRecord(humanFishSpared, deedEffectParameters.fishermanRepAwarded, "deed_glaucus_reward_glaucushuman", "deed_glaucus_reward_glaucushuman"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();
            
            // Two lines for the upper stars are looked up by keyword for the current language,
            // while one star keeps the objective string.
            var starText1 = NameUtil.NameFromKeyword("deed_glaucus_score_1")[LocalisationUtil.CurrentLanguageIndex];
            var starText2 = NameUtil.NameFromKeyword("deed_glaucus_score_2")[LocalisationUtil.CurrentLanguageIndex];
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: ObjectiveString, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: starText1, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: starText2, Theme: (int)type));

            return result;
        }
    }
}
