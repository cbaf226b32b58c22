/*
 * Deed that plays a one-shot violence overlay whenever the fists-of-fury custom value is set above
 * zero while the deed is applied. At the end of a run, the plain CountAnswers count earns a rep
 * multiplier, and a count taken with four extra flags earns a flat rep award. All star tiers share
 * one text built from the first count.
 */
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedViolence : DeedEffectModel
    {
        DeedViolenceParameters deedEffectParameters;

        /// <summary>
        /// Used through Ref only inside EffectTriggered.
        /// </summary>
        ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM;

        public override ObjectiveType type { get => ObjectiveType.deed_violence; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedViolenceParameters;
        }

        public override void Apply()
        {
            // Needs a matching Remove, or the handler keeps firing overlays after the deed ends.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Sets to zero or below are ignored; every positive set replays the effect.
            if (uid == CustomType.FistsOfFury && valueAfter > 0)
            {
                m_EffectOverlayVM.Ref.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedViolence);
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Wanted for Use on TV
            int numPositiveCards = CountAnswers(CustomType.FistsOfFury);
            // Adds nothing when no answers are counted, so an empty list is a valid result.
            if (numPositiveCards > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(numPositiveCards, deedEffectParameters.violenceRepMultiplier, "deed_violence_reward_plus_sg", "deed_violence_reward_plus_pl"));
            }

            // Peace and Quiet
            int numNegativeCards = CountAnswers(CustomType.FistsOfFury, true, true, false, true);
            if (numNegativeCards > 0)
            {
                // Unlike the multiplier above, this record pays a flat rep per counted answer.
                records.Add(GenerateRepAwardedRecord(numNegativeCards, deedEffectParameters.peacefulRepAwarded, "deed_violence_reward_minus_sg", "deed_violence_reward_minus_pl"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            // This counts the same answers as the multiplier reward.
            int numPositiveCards = CountAnswers(CustomType.FistsOfFury);
            // With zero counted answers the text falls back to the objective string.
            string scoreString = numPositiveCards > 0 ? TextUtil.GetTextForReward(numPositiveCards, "deed_violence_score_sg", "deed_violence_score_pl") : ObjectiveString;
            // The same string is used for all three tiers.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
