/*
 * Counts afterlife cards swiped while the deed is active and turns that count, plus a separately
 * stored unearthed count, into end-of-run reward records. Apply adds the swipe handler and Remove
 * drops it, so they must be called in pairs.
 */
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedAntigone : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_antigone; } }

        DeedAntigoneParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedAntigoneParameters;
        }

        public override void Apply()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet += CountAfterlifeCards;
        }

        public override void Remove()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet -= CountAfterlifeCards;
        }

        public void CountAfterlifeCards(CardSelectionZones inputState)
        {
            // Any nonzero AFTERLIFE value on the current context marks the card as an afterlife
            // card, whatever the swipe direction.
            bool isAfterlifeCard = GameModel.CurrentContext.GetCustomVarValue(CustomType.AFTERLIFE) != 0;

            if (!isAfterlifeCard)
            {
                return;
            }
            // The increment is stored on the context, not on this object, so the tally is read
            // back from the same var in GetResults.
            GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_antigone_afterlifecount, 1);
            OnEffectTriggered?.Invoke();
        }


        /// <summary>
        /// Each record is added only when its count is above zero, so the list can be empty.
        /// </summary>
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int afterlifeCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_antigone_afterlifecount);
            if (afterlifeCount > 0)
                records.Add(GenerateRepAwardedRecord(afterlifeCount, deedEffectParameters.afterlifeEncounterRepAwarded, "deed_antigone_reward_afterlife_sg", "deed_antigone_reward_afterlife_pl"));


            // This count is only read here; nothing in this class writes it. The same text key is
            // passed for both singular and plural.
            int unearthedCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_ANTIGONE_UNEARTHED);
            if (unearthedCount > 0)
                records.Add(GenerateMultiplierAwardedRecord(unearthedCount, deedEffectParameters.unearthedRepMultiplier, "deed_antigone_reward_solved", "deed_antigone_reward_solved"));

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();

            // With the count set to zero the condition is false, so every tier receives
            // ObjectiveString.
            int unweededCount = 0;
            string recordValue = unweededCount > 0
                ? TextUtil.GetTextForReward(unweededCount, "deed_antigone_score_sg", "deed_antigone_score_pl")
                : ObjectiveString;


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, recordValue, 0, 0, 0, false, null, (int)type));
            return returnList;
        }

    }
}
