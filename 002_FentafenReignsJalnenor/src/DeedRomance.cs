/*
 * Deed effect that listens for custom-value changes and grants romance immunity when
 * GweneveresFlirting is set above zero. At run end it scores the number of flirt answers counted
 * by CountAnswers. Apply and Remove add and remove the same handler, so the calls must be paired.
 */
using System.Collections.Generic;
using Scaffold;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Deed that grants TheJalnenorActivated immunity whenever GweneveresFlirting is set above zero
    /// and rewards each flirt answer.
    /// </summary>
    public class DeedRomance : DeedEffectModel
    {
        /// <summary>
        /// Set by Init. Every property and result method reads it, so Init must come before them.
        /// </summary>
        private DeedRomanceParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_romance; }
        }

        public override ObjectiveParameters Parameters
        {
            get { return deedEffectParameters; }
        }

        public override string PopUp
        {
            get { return deedEffectParameters.popUp; }
        }

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedRomanceParameters;
        }

        public override void Apply()
        {
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        /// <summary>
        /// Ignores every other custom type. A value of 0 or below on GweneveresFlirting adds
        /// nothing, while a positive value calls AddImmunity for immunity_romance with 1, once for
        /// each such change.
        /// </summary>
        private void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            if (uid != CustomType.GweneveresFlirting)
            {
                return;
            }

            if (valueAfter > 0)
            {
                AddImmunity(CustomType.immunity_romance, 1);
                
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {            
            var records = new List<RunRecordEntry>();
            // The count comes from CountAnswers rather than GetCustomVarValue, and the same call
            // is repeated for the star ratings below.
            int flirtCount = CountAnswers(CustomType.GweneveresFlirting);

            if (flirtCount > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(flirtCount, deedEffectParameters.romanceRepMultiplier, "deed_romance_reward_flirt_sg", "deed_romance_reward_flirt_pl"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            int flirtCount = CountAnswers(CustomType.GweneveresFlirting);
            // With no flirts, all three star tiers fall back to ObjectiveString. Otherwise each
            // tier gets the singular or plural score text for the count.
            string description = flirtCount > 0 ? TextUtil.GetTextForReward(flirtCount, "deed_romance_score_sg", "deed_romance_score_pl") : ObjectiveString;
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, description, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
