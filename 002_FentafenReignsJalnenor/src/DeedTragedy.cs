/*
 * Deed that plays a one-shot overlay effect each time the breakup custom value is set above zero
 * while the deed is applied. At the end of a run it scores breakup answers in two ways. The plain
 * CountAnswers count earns a rep multiplier, and a second count taken with four extra flags earns
 * a flat rep award. The star texts reuse the first count.
 */
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedTragedy : DeedEffectModel
    {
        DeedTragedyParameters deedEffectParameters;

        /// <summary>
        /// Used through Ref only when the effect fires.
        /// </summary>
        ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM;

        public override ObjectiveType type { get => ObjectiveType.deed_tragedy; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedTragedyParameters;
        }

        public override void Apply()
        {
            // Must be balanced by Remove so the overlay stops reacting once the deed is removed.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // A set to zero or below plays nothing; a positive set plays the effect every time,
            // not just the first.
            if (uid == CustomType.BreakupPresented && valueAfter > 0)
            {
                m_EffectOverlayVM.Ref.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedTragedy);
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Light as a Feather
            int numPositiveCards = CountAnswers(CustomType.BreakupPresented);
            if (numPositiveCards > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(numPositiveCards, deedEffectParameters.tragedyRepMultiplier, "deed_tragedy_reward_plus_sg", "deed_tragedy_reward_plus_pl"));
            }

            // Heavy as a Lead
            int numNegativeCards = CountAnswers(CustomType.BreakupPresented, true, true, false, true);
            // This count, taken with four flags, pays a flat award per answer rather than a
            // multiplier.
            if (numNegativeCards > 0)
            {
                records.Add(GenerateRepAwardedRecord(numNegativeCards, deedEffectParameters.lightenedRepAwarded, "deed_tragedy_reward_minus_sg", "deed_tragedy_reward_minus_pl"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            // This is the same count as the multiplier reward above.
            int numPositiveCards = CountAnswers(CustomType.BreakupPresented);
            // With no counted answers every tier falls back to the objective string; otherwise the
            // text is built from the count and the two keys.
            string scoreString = numPositiveCards > 0 ? TextUtil.GetTextForReward(numPositiveCards, "deed_tragedy_score_sg", "deed_tragedy_score_pl") : ObjectiveString;
            // All three tiers show the same text.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, scoreString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
