/*
 * Implements the cosy deed. While applied, any custom-variable set that leaves cosyhome_food or
 * cosyhome_drink above zero raises OnEffectTriggered and plays a one-shot overlay effect. The
 * end-of-run builders read cosyhome_cosy, cosyhome_food and cosyhome_drink. The first becomes a
 * rep award and the other two become multiplier awards, and all three are summed for the star
 * text.
 */
using System.Collections.Generic;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedCosy : DeedEffectModel
    {
        private DeedCosyParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_cosy;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedCosyParameters;
        }

        public override void Apply()
        {
            // Must be paired with Remove; subscribing twice runs the handler twice per change.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        /// <summary>
        /// Do stuff when cosyhome_food or cosyhome_drink is incremented
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            if (uid == CustomType.cosyhome_drink || uid == CustomType.cosyhome_food)
            {
                // valueBefore isn't consulted, so a decrease that still leaves the value positive
                // also triggers, while a set to zero or below does not.
                if (valueAfter > 0)
                {
                    OnEffectTriggered?.Invoke();
                    // The null-conditional skips the effect when no overlay service is returned;
                    // OnEffectTriggered has already been raised by then.
                    Services.Get<EffectOverlayViewModel>()?.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedCosy);
                }
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Each of the three entries is added only when its own variable is positive, so the
            // list holds zero to three entries in the order cosy, food, drink.
            int cosyAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_cosy);
            if (cosyAnswers > 0)
            {
                records.Add(GenerateRepAwardedRecord(cosyAnswers, deedEffectParameters.cosyAnswerRepAwarded, "deed_cosy_reward_cosy_sg", "deed_cosy_reward_cosy_pl"));
            }
            
            int mealsAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_food);
            if (mealsAnswers > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(mealsAnswers, deedEffectParameters.mealsRepMultiplier, "deed_cosy_reward_food_sg", "deed_cosy_reward_food_pl"));
            }

            int drinkAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_drink);
            if (drinkAnswers > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(drinkAnswers, deedEffectParameters.beveragesRepMultiplier, "deed_cosy_reward_drink_sg", "deed_cosy_reward_drink_pl"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            int cosyAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_cosy);
            int mealsAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_food);
            int drinkAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_drink);

            // For example, 2 cosy, 1 food and 3 drink answers give 6. A total of zero falls back
            // to ObjectiveString for every tier.
            var totalTriggers = cosyAnswers + mealsAnswers + drinkAnswers;
            
            string score = totalTriggers > 0 ? totalTriggers.GetTextForReward("deed_cosy_score_sg", "deed_cosy_score_pl") : ObjectiveString;
            
            records.Add(new RunRecordEntry(RunRecordType.OneStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
