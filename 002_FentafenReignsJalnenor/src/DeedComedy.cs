/*
 * Implements the comedy deed. Init loads its parameter block from the deed-effect manager. Apply
 * and Remove attach and detach a listener on custom-variable changes, which plays a one-shot
 * overlay effect when jarl_answer is set above zero. The two record builders turn answer counts
 * into end-of-run entries. Init must run before PopUp, Parameters or either builder is read, since
 * they all go through the parameter field.
 */
using Scaffold;
using System.Collections.Generic;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedComedy : DeedEffectModel
    {
        /// <summary>
        /// Set only by Init and null until then, so PopUp and the award values throw if read
        /// earlier.
        /// </summary>
        private DeedComedyParameters deedEffectParameters;
        private ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM = default;

        public override ObjectiveType type => ObjectiveType.deed_comedy;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedComedyParameters;
        }

        public override void Apply()
        {
            // Must be paired with Remove: adding the same handler twice makes it run twice per
            // change, and without Remove it keeps running after the deed ends.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        /// <summary>
        /// Do stuff when jarl_answer is incremented
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Only valueAfter is checked, so a set that lowers jarl_answer but leaves it positive
            // still plays the effect. This handler never raises OnEffectTriggered.
            if (uid == CustomType.jarl_answer && valueAfter > 0)
            {
                m_EffectOverlayVM.Ref.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedComedy);
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Both counts read jarl_answer and differ only in the last two CountAnswers flags.
            // Each count adds its own entry only when positive, so zero, one or two entries come
            // back.
            int gravityThree = CountAnswers(CustomType.jarl_answer, true, true, true, false);
            if (gravityThree > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(gravityThree, deedEffectParameters.jokeRepMultiplier, "deed_comedy_reward_plus_sg", "deed_comedy_reward_plus_pl"));
            }
            
            int gravityZero = CountAnswers(CustomType.jarl_answer, true, true, false, true);
            if (gravityZero > 0)
            {
                records.Add(GenerateRepAwardedRecord(gravityZero, deedEffectParameters.gravityRepAwarded, "deed_comedy_reward_minus_sg", "deed_comedy_reward_minus_pl"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            int gravityThree = CountAnswers(CustomType.jarl_answer, true, true, true, false);
            // A zero count falls back to ObjectiveString, and all three star tiers get the same
            // text either way.
            string score = gravityThree > 0 ? gravityThree.GetTextForReward("deed_comedy_score_sg", "deed_comedy_score_pl") : ObjectiveString;
            
            records.Add(new RunRecordEntry(RunRecordType.OneStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
