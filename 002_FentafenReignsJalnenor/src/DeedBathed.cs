/*
 * Shows a persistent overlay effect while the deed is active and, at the end of a run, rewards
 * romantic answers counted through CountAnswers. Apply adds the effect and Remove takes it off, so
 * the two should be called in pairs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedBathed : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_bathed; } }

        DeedBathedParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;


        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedBathedParameters;
        }

        public override void Apply()
        {
            EffectOverlayViewModel overlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
            // The ?. skips the effect when no overlay view model is returned.
            overlayViewModel?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedBathed);
        }

        public override void Remove()
        {
            EffectOverlayViewModel overlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
            overlayViewModel?.RemoveDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedBathed);
        }

        public override List<RunRecordEntry> GetResults()
        {
            // The same CountAnswers call is repeated in GenerateStarRatingRecords, so both methods
            // report one tally.
            int totalValue = CountAnswers(CustomType.ROMANTIC_ANSWER_COUNT,
                true,
                true,
                true);

            // Exactly one record is always returned, even for zero answers. The fourth argument is
            // the count times the multiplier, so 3 answers at a multiplier of 2 give 6.
            RunRecordEntry runRecordEntry = new RunRecordEntry(RunRecordType.Deed, "", 0, totalValue * deedEffectParameters.repMultiplierPerRomanceAnswer,
                0, false, null, (int)type);

            List<RunRecordEntry> records = new List<RunRecordEntry> {runRecordEntry};

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();

            int countAnswers = CountAnswers(CustomType.ROMANTIC_ANSWER_COUNT, true, true, true);
            // Zero answers fall back to ObjectiveString, and all three tiers share the same text.
            string value = countAnswers > 0 ? TextUtil.GetTextForReward(countAnswers, "deed_bathed_score_sg", "deed_bathed_score_pl") : ObjectiveString;


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, value, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, value, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, value, 0, 0, 0, false, null, (int)type));
            return returnList;
        }
    }
}
