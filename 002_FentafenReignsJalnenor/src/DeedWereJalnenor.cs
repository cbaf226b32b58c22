/*
 * Deed that shifts all four header values together when the last answer touched the ChatWithWere
 * variable, and scores were-board meetings and reunions at the end of a run. Three
 * CheckLastAnswerCustomVar calls classify the last answer as yes, no or load. Yes and load push
 * every header up by a fixed step, no pushes them down, and any other answer returns null. Results
 * always include a rep record for meetings and add a multiplier record if a reunion happened.
 */
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedWereJalnenor : DeedEffectModel
    {
        /// <summary>
        /// Filled by Init; PopUp, Parameters and every reward value read through it.
        /// </summary>
        private DeedWereJalnenorParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get => ObjectiveType.deed_werejalnenor;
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedWereJalnenorParameters;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState)
        {
            // Each check sets exactly one of the three flags, standing for the yes, no and load
            // outcome sets.
            bool inYesOutcomes = CheckLastAnswerCustomVar(CustomType.ChatWithWere, true, false, false);
            bool inNoOutcomes = CheckLastAnswerCustomVar(CustomType.ChatWithWere, false, true, false);
            bool inLoadOutcomes = CheckLastAnswerCustomVar(CustomType.ChatWithWere, false, false, true);

            // Returns null rather than an unchanged state when the last answer touched none of
            // them.
            if (!inYesOutcomes && !inNoOutcomes && !inLoadOutcomes)
            {
                return null;
            }

            // If both the yes and the no checks hold, yes wins and the direction is up.
            int direction = inYesOutcomes || inLoadOutcomes ? 1 : -1;

            // Every header moves by the same amount: with headerValueChange 2 and a no answer,
            // human 5 becomes 3 and monster -1 becomes -3.
            return new HeaderState()
            {
                Values =
                    {
                        [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman] + deedEffectParameters.headerValueChange * direction,
                        [HeaderType.human] = headerState.Values[HeaderType.human] + deedEffectParameters.headerValueChange * direction,
                        [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer] + deedEffectParameters.headerValueChange * direction,
                        [HeaderType.monster] = headerState.Values[HeaderType.monster] + deedEffectParameters.headerValueChange * direction
                    }
            };
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int numWereBoardsMet = GameModel.CurrentContext.GetCustomVarValue(CustomType.ChatWithWere);

            // Always added, even with zero meetings; the third argument is the flat rep, so 4
            // meetings at 5 each give 20.
            RunRecordEntry gainedSingleRepForBoards = new RunRecordEntry(RunRecordType.Deed, "", numWereBoardsMet * deedEffectParameters.wereBoardMetRepAwarded, 0, 0, false, null, (int)type, RunRecordTheme.None);
            records.Add(gainedSingleRepForBoards);

            // A single flat multiplier, whatever the size of the reunion count.
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.wereboars_reunited) > 0)
            {
                RunRecordEntry gainedMultiplierRepForReunion = new RunRecordEntry(RunRecordType.Deed, "", 0, deedEffectParameters.reunitedRepMultiplier, 0, false, null, (int)type, RunRecordTheme.None);
                records.Add(gainedMultiplierRepForReunion);
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            string stars3Text = NameUtil.NameFromKeyword("deed_werejalnenor_score")[LocalisationUtil.CurrentLanguageIndex];

            // One and two stars share the objective string; only three stars get the localised
            // text.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars3Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
