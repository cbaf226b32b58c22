/*
 * Deed with no live event handling that scores a run from two custom variables. It may unlock a
 * follow-up objective, and it always adds a rep multiplier scaled by the number of defeated
 * opponents. GetResults also writes outcomes into the game model, so calling it changes game state
 * as well as building records.
 */
using ReignsCore.DoD;
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedTroll : DeedEffectModel
    {
        DeedTrollParameters deedEffectParameters;

        public override ObjectiveType type { get => ObjectiveType.deed_troll; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }


        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedTrollParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Becoming a Troll
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.EmptyBoastSays) > 0 && GameModel.CurrentGame.ObjectivesState[(int)ObjectiveType.D_T_TheExquisiteCorpse] == 0)
            {
                // The first element sets the objective to Active; the second adds 1 to the
                // Affiliation character meter.
                DataElement[] newJobOutcomes = new DataElement[2] {
                    new DataElement(DataElementType.objective, (int)ObjectiveType.D_T_TheExquisiteCorpse, (int)ObjectiveState.Active, ElementOp.set, false, ""),
                    new DataElement(DataElementType.CharMeter, (int)CharacterMeter.Affiliation, 1, ElementOp.add, true, "")
                };
                // The third argument carries the flat rep award; the outcomes array is attached to
                // the record and is also applied just below.
                RunRecordEntry gainedTrollReputation = new RunRecordEntry(RunRecordType.Deed, "", deedEffectParameters.newJobRepAwarded, 0, 0, true, newJobOutcomes, (int)type, RunRecordTheme.None);
                records.Add(gainedTrollReputation);
                // Applied here, inside result gathering, not deferred to the caller.
                GameModel.IntegrateOutcomes(newJobOutcomes);
            }

            // In to Win
            int numOpponents = GameModel.CurrentContext.GetCustomVarValue(CustomType.DefeatedOpponents);
            // Added even with no defeated opponents, when the multiplier is 0; 3 opponents at 2
            // per job give 6.
            RunRecordEntry gainedMultiplierRepForJobs = new RunRecordEntry(RunRecordType.Deed, "", 0, numOpponents * deedEffectParameters.repMultiplierPerJob, 0, false, null, (int)type, RunRecordTheme.None);
            records.Add(gainedMultiplierRepForJobs);

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            int numOpponents = GameModel.CurrentContext.GetCustomVarValue(CustomType.DefeatedOpponents);
            string stars1Text = NameUtil.NameFromKeyword("deed_troll_score_1")[LocalisationUtil.CurrentLanguageIndex];
            // With zero opponents the three-star text falls back to the objective string.
            string stars2Text = numOpponents > 0 ? TextUtil.GetTextForReward(numOpponents, "deed_troll_score_2_sg", "deed_troll_score_2_pl") : ObjectiveString;
            
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, stars1Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars2Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
