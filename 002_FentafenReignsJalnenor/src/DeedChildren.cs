/*
 * Boosts all four header changes when the last answer was a nice answer to a child. At the end of
 * a run, rewards the count of such answers plus a bonus when the childreturned var is set.
 * ProcessUniqueDeedEffects does the boost based on the DEED_CHILDREN_NICE_ANSWER check, and
 * GetResults and GenerateStarRatingRecords read the counts from custom vars on the current
 * context.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedChildren : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_children; } }

        DeedChildrenParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedChildrenParameters;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState)
        {
            // Without a nice answer on the last card, null is returned and no header is changed
            // here.
            bool positiveChildAnswer = CheckLastAnswerCustomVar(CustomType.DEED_CHILDREN_NICE_ANSWER, true, true);
            if (!positiveChildAnswer)
                return null;

            // The same headerValueChange is added to every header: with a change of 5, an incoming
            // human -3 becomes +2 and a sorcerer 0 becomes +5.
            return new HeaderState
            {
                Values =
                {
                    [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman] + deedEffectParameters.headerValueChange,
                    [HeaderType.human] = headerState.Values[HeaderType.human] + deedEffectParameters.headerValueChange,
                    [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer] + deedEffectParameters.headerValueChange,
                    [HeaderType.monster] = headerState.Values[HeaderType.monster] + deedEffectParameters.headerValueChange
                }
            };
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int childAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_CHILDREN_NICE_ANSWER);
            
            string objective = "";
            // This record is added even for zero answers. Its third argument is the count times
            // niceAnswerRepAwarded, so 4 answers at 10 give 40.
            RunRecordEntry runRecordEntryOne = new RunRecordEntry(RunRecordType.Deed, objective, childAnswers * deedEffectParameters.niceAnswerRepAwarded, 0, 0, false, null, (int)type);
            records.Add(runRecordEntryOne);


            int girlReturned = GameModel.CurrentContext.GetCustomVarValue(CustomType.childreturned);
            if (girlReturned > 0)
            {
                objective = "";
                // Unlike the first record, this one puts the multiplier itself in the fourth
                // argument, not a count-based product.
                RunRecordEntry runRecordEntryTwo = new RunRecordEntry(RunRecordType.Deed, objective, 0,
                    deedEffectParameters.girlReturnedRepMultiplier, 0, false, null, (int)type);
                records.Add(runRecordEntryTwo);
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();

            // Reads the same custom var as GetResults.
            int childAnswersCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_CHILDREN_NICE_ANSWER);
            string levelTwoObjective = childAnswersCount > 0
                ? TextUtil.GetTextForReward(childAnswersCount, "deed_children_score_1_sg", "deed_children_score_1_pl")
                : ObjectiveString;
            // The third tier is a fixed localised text for the current language, independent of
            // the count.
            string levelThreeObjective = NameUtil.NameFromKeyword("deed_children_score_2")[LocalisationUtil.CurrentLanguageIndex];

            // The first tier always shows ObjectiveString.
            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, levelTwoObjective, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, levelThreeObjective, 0, 0, 0, false, null, (int)type));

            return returnList;
        }
    }
}
