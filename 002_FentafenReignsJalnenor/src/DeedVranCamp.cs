/*
 * Deed that scores a run from five custom variables. Songs sung earn a flat rep award, while the
 * camp unlock, wrong known lines and bard cowardice each earn a rep multiplier. It has no Apply or
 * Remove of its own, so it reacts to nothing during play; everything is read when GetResults runs.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedVranCamp : DeedEffectModel
    {
        /// <summary>
        /// Set by Init; PopUp reads it, so Init has to run first.
        /// </summary>
        private DeedVranCampParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get => ObjectiveType.deed_vrancamp;
        }

        public override ObjectiveParameters Parameters
        {
            get => deedEffectParameters;
        }

        public override string PopUp
        {
            get => deedEffectParameters.popUp;
        }

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedVranCampParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            //Vran Soiree - numSongsSung 
            int numSongsSung = GameModel.CurrentContext.GetCustomVarValue(CustomType.SongsSung);
            // Each record below is added only for a positive count, so a run with none of them
            // yields an empty list.
            if (numSongsSung > 0)
            {
                records.Add(
                    GenerateRepAwardedRecord(
                        numSongsSung,
                        deedEffectParameters.earsPleasedRepAwarded,
                        "deed_vrancamp_reward_music_sg",
                        "deed_vrancamp_reward_music_pl"
                    )
                );
            }

            //this is the "Open the Camp Quest"
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.UnlockedMusicDeeds) > 0 && GameModel.CurrentGame.ObjectivesState[(int)ObjectiveType.DH_VranCampUnlocked] == 0)
                records.Add(
                    GenerateDeedUnlockedRecord(
                        0,
                        deedEffectParameters.CampReachedRepMultiplier,
                        ObjectiveType.DH_VranCampUnlocked,
                        "deed_vrancamp_reward_camp"
                    )
                );

            // Bring down the house
            int numFatalNavigations = GameModel.CurrentContext.GetCustomVarValue(CustomType.KnownLinesWrong);
            // Read from the KnownLinesWrong variable; the same key covers singular and plural.
            if (numFatalNavigations > 0)
            {
                records.Add(
                    GenerateMultiplierAwardedRecord(
                        numFatalNavigations,
                        deedEffectParameters.FatalNavRepMultiplier,
                        "deed_vrancamp_reward_caught",
                        "deed_vrancamp_reward_caught"
                    )
                );
            }
            // Read from the BardCowardice variable, with separate singular and plural keys.
            int numBardHelps = GameModel.CurrentContext.GetCustomVarValue(CustomType.BardCowardice);
            if (numBardHelps > 0)
            {
                records.Add(
                    GenerateMultiplierAwardedRecord(
                        numBardHelps,
                        deedEffectParameters.BardAssistedRepMultiplier,
                        "deed_vrancamp_reward_dandelion_sg",
                        "deed_vrancamp_reward_dandelion_pl"
                    )
                );
            }



            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            // Only the three-star tier has its own localised text.
            string stars3Text = NameUtil.NameFromKeyword("deed_vrancamp_score")[LocalisationUtil.CurrentLanguageIndex];

            // One and two stars both show the objective string.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars3Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
