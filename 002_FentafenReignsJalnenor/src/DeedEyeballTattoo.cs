/*
 * This deed has no event hooks. It only scores the run at its end from the tattoo and pro-squirrel
 * custom variables and supplies star-rating text, and both result methods rely on Init having
 * loaded the parameters.
 */
using System.Collections.Generic;


namespace Fentafen.Reigns.Jalnenor
{
    public class DeedEyeballTattoo : DeedEffectModel {
        private DeedEyeballTattooParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_eyeballtattoo;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedEyeballTattooParameters;
        }
        
        public override List<RunRecordEntry> GetResults() {
            var records = new List<RunRecordEntry>();
            var recordText = "";
            
            // The tattoo award is a flat amount, added once whenever the variable is positive,
            // however large it is.
            if(GameModel.CurrentContext.GetCustomVarValue(CustomType.eyeballtattoo) > 0) {
                recordText = "";
                var firstEntry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, deedEffectParameters.tattooRepAwarded, Theme : (int)type);
                records.Add(firstEntry);
            }

            // This entry is added on every call, even when the variable is zero. It carries no
            // flat reputation, and its multiplier is the variable times proSquirrelRepMultiplier,
            // so a value of 2 with multiplier 3 gives 6.
            var proSquirrelValue = GameModel.CurrentContext.GetCustomVarValue(CustomType.prosquirrel);
            recordText = "";
            var secondEntry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: 0, Mul: proSquirrelValue * deedEffectParameters.proSquirrelRepMultiplier, Theme : (int)type);
            records.Add(secondEntry);

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();
            
            // The three-star line is looked up by keyword and indexed by the current language,
            // while one and two stars reuse the objective string.
            var starText = NameUtil.NameFromKeyword("deed_inked_score")[LocalisationUtil.CurrentLanguageIndex];
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: ObjectiveString, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: ObjectiveString, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: starText, Theme: (int)type));

            return result;
        }
    }
}
