/*
 * This deed has no event hooks. It builds its end-of-run score from five custom variables, and
 * each adds an entry only when positive. The dragon-fed, mountain and dead-dragon counters scale
 * flat reputation by their value. The two goat outcomes each add a fixed multiplier once, whatever
 * their value. Star-rating text for all three levels comes from localisation keys.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;


namespace Fentafen.Reigns.Jalnenor
{
    public class DeedGoldenGoat : DeedEffectModel {
        private DeedGoldenGoatParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_goldengoat;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;
        
        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedGoldenGoatParameters;
        }
        
        public override List<RunRecordEntry> GetResults() {

            var records = new List<RunRecordEntry>();
            var dragonFed = GameModel.CurrentContext.GetCustomVarValue(CustomType.dragonfed);
            string recordText;

            if (dragonFed > 0) {
                recordText = "";
                // Reputation scales with the count: 2 dragons fed with dragonFedRepAwarded 15
                // gives 30.
                var entry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: dragonFed * deedEffectParameters.dragonFedRepAwarded, Theme : (int)type);
                records.Add(entry);
            }
            
            var mountainsLost = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVMountainsDestroyed);
            if (mountainsLost > 0) {
                recordText = "";
                // Each destroyed mountain adds mountainsLostRepAwarded, so 3 at 10 gives 30.
                var entry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: mountainsLost * deedEffectParameters.mountainsLostRepAwarded, Theme : (int)type);
                records.Add(entry);
            }
            
            var deadDragons = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDragonsKilled);
            if (deadDragons > 0) {
                recordText = "";
                // Each dragon killed adds dragonDeadRepAwarded in the same way.
                var entry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: deadDragons * deedEffectParameters.dragonDeadRepAwarded, Theme : (int)type);
                records.Add(entry);
            }
            
            var savedGoat = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGoatThankedForBackScratch);
            if (savedGoat > 0) {
                recordText = "";
                // Unlike the counters above, this multiplier does not depend on the size of the
                // variable. Any positive value adds goatShavedRepMultiplier once, with no flat
                // reputation.
                var entry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: 0, Mul: deedEffectParameters.goatShavedRepMultiplier, Theme : (int)type);
                records.Add(entry);
            }
            
            var refusedGoat = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGoatForcedToRefuseHelp);
            if (refusedGoat > 0) {
                recordText = "";
                // The refused-help outcome follows the same once-only rule, so both goat entries
                // appear in one run if both variables are positive.
                var entry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: 0, Mul: deedEffectParameters.goatRefusedRepMultiplier, Theme : (int)type);
                records.Add(entry);
            }
            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords() {

            var result = new List<RunRecordEntry>();
            
            // Each star level has its own localised line, looked up by keyword and indexed by the
            // current language.
            var star1Text = NameUtil.NameFromKeyword("deed_gold_score_1")[LocalisationUtil.CurrentLanguageIndex];
            var star2Text = NameUtil.NameFromKeyword("deed_gold_score_2")[LocalisationUtil.CurrentLanguageIndex];
            var star3Text = NameUtil.NameFromKeyword("deed_gold_score_3")[LocalisationUtil.CurrentLanguageIndex];
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: star1Text, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: star2Text, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: star3Text, Theme: (int)type));

            return result;
        }
    }
}
