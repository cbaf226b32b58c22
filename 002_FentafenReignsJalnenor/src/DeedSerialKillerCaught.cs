/*
 * Deed effect that scores only at run end and registers no event handlers. GetResults may add a
 * one-off caught record and always adds a pursuit record. The star ratings use two localised score
 * strings, with the first one shared by the first two tiers.
 */
using System.Collections.Generic;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedSerialKillerCaught : DeedEffectModel
    {
        private DeedSerialKillerCaughtParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_serialkillercaught; }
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedSerialKillerCaughtParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            var records = new List<RunRecordEntry>(2);
            string description = "";

            // The caught reward applies only if serialkillercaught is positive and the
            // deed_serialkillertricked objective state is still 0. The outcome built here sets
            // that objective to 1 and is integrated into the game, so GetResults changes game
            // state as well as reporting it.
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.serialkillercaught) > 0 && GameModel.CurrentGame.ObjectivesState[(int) ObjectiveType.deed_serialkillertricked] == 0)
            {
                var outcomes = new[] { new DataElement(DataElementType.objective, (int)ObjectiveType.deed_serialkillertricked, 1, ElementOp.set, false) };
                description = "";
                RunRecordEntry recordCaught = new RunRecordEntry(RunRecordType.Deed, description, deedEffectParameters.repAwarded, 0f, 0, true, outcomes, (int)type);
                records.Add(recordCaught);
                GameModel.IntegrateOutcomes(outcomes);
            }

            //Counts pursued
            int killerPursued = GameModel.CurrentContext.GetCustomVarValue(CustomType.KillerPursued);

            description = "";
            // Always added, even when killerPursued is 0. The value goes into the float slot as
            // killerPursued times repMultiplier, so 3 pursuits with a multiplier of 2 give 6.
            var recordPursued = new RunRecordEntry(RunRecordType.Deed, description, 0, killerPursued * deedEffectParameters.repMultiplier, 0, false, null, (int)type);
            records.Add(recordPursued);

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRecords = new List<RunRecordEntry>();
            // Each name lookup is indexed by the current language index to pick one localised
            // string.
            string descriptionOneTwo = NameUtil.NameFromKeyword("deed_serialkiller_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string descriptionThree = NameUtil.NameFromKeyword("deed_serialkiller_score_2")[LocalisationUtil.CurrentLanguageIndex];

            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, descriptionOneTwo, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, descriptionOneTwo, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, descriptionThree, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
