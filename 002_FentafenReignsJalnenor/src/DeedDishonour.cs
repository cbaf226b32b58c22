/*
 * Implements the dishonour deed. While applied, it plays a one-shot overlay effect whenever a
 * custom-variable set leaves shady_answer above zero, without raising OnEffectTriggered. The
 * end-of-run builders count shady_answer with two CountAnswers flag sets. One gives a multiplier
 * award from shadyRepMultiplier and the other a rep award from honestyRepAwarded.
 */
using Fentafen.Reigns.Jalnenor.Combat;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedDishonour : DeedEffectModel
    {
        private DeedDishonourParameters deedEffectParameters;
        private ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM = default;

        public override ObjectiveType type => ObjectiveType.deed_dishonour;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedDishonourParameters;
        }

        public override void Apply()
        {
            // Must be paired with Remove; a second Apply without Remove doubles the handler.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        /// <summary>
        /// Do stuff when shady_answer is incremented
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Only valueAfter is tested, so lowering shady_answer to a still-positive value also
            // plays the effect.
            if (uid == CustomType.shady_answer && valueAfter > 0)
            {
                m_EffectOverlayVM.Ref.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedDishonour);
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // The two counts differ only in the last two flags, and each entry is added only when
            // positive, so zero, one or two entries come back.
            int honestyThree = CountAnswers(CustomType.shady_answer, true, true, true, false);
            if (honestyThree > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(honestyThree, deedEffectParameters.shadyRepMultiplier, "deed_dishonour_reward_plus_sg", "deed_dishonour_reward_plus_pl"));
            }
            
            int honestyZero = CountAnswers(CustomType.shady_answer, true, true, false, true);
            if (honestyZero > 0)
            {
                records.Add(GenerateRepAwardedRecord(honestyZero, deedEffectParameters.honestyRepAwarded, "deed_dishonour_reward_minus_sg", "deed_dishonour_reward_minus_pl"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Same variable and flags as the multiplier entry in GetResults.
            int honestyThreeTotal = CountAnswers(CustomType.shady_answer, true, true, true, false);
            string score = honestyThreeTotal > 0 ? honestyThreeTotal.GetTextForReward("deed_dishonour_score_sg", "deed_dishonour_score_pl") : ObjectiveString;
            
            // One star always shows the plain objective text. Two and three stars share the count
            // text, which itself falls back to ObjectiveString at zero.
            records.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
