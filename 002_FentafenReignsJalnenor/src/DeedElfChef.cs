/*
 * Implements the elf-chef deed with no live listeners. GetResults turns cosyhome_food into a rep
 * award, and wilderness_easy_answercount and elfcook_answercount into multiplier awards, each only
 * when positive. The star records go from the plain objective text, to a count of wilderness_easy
 * answers, to a fixed localised text.
 */
using Fentafen.Reigns.Jalnenor.Combat;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedElfChef : DeedEffectModel
    {
        private DeedElfChefParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_elfchef;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedElfChefParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Reads the same cosyhome_food variable that the cosy deed turns into a multiplier
            // award; here it is paid through wellFedRepAwarded.
            int wellFedAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.cosyhome_food);
            if (wellFedAnswers > 0)
            {
                records.Add(GenerateRepAwardedRecord(wellFedAnswers, deedEffectParameters.wellFedRepAwarded, "deed_elfchef_reward_eating_sg", "deed_elfchef_reward_eating_pl"));
            }
            
            int easyAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.wilderness_easy_answercount);
            if (easyAnswers > 0)
            {
                // Added only when positive; like the other two entries, this leaves zero to three
                // entries in the order eating, new food, chef.
                records.Add(GenerateMultiplierAwardedRecord(easyAnswers, deedEffectParameters.newFoodRepMultiplier, "deed_elfchef_reward_newfood_sg", "deed_elfchef_reward_newfood_pl"));
            }

            int cookAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.elfcook_answercount);
            if (cookAnswers > 0)
            {
                // One key is passed twice, so the label is the same for any count.
                records.Add(GenerateMultiplierAwardedRecord(cookAnswers, deedEffectParameters.elfChefRepMultiplier, "deed_elfchef_reward_chef", "deed_elfchef_reward_chef"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            int easyFoodTotal = GameModel.CurrentContext.GetCustomVarValue(CustomType.wilderness_easy_answercount);
            // Zero easy answers fall back to ObjectiveString, so two stars then show the same text
            // as one star.
            string easyFoodRep = easyFoodTotal > 0 ? easyFoodTotal.GetTextForReward("deed_elfchef_score_1_sg", "deed_elfchef_score_1_pl") : ObjectiveString;
            string allFood = NameUtil.NameFromKeyword("deed_elfchef_score_2")[LocalisationUtil.CurrentLanguageIndex];
            // One star always shows ObjectiveString, whatever the counts.
            records.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, easyFoodRep, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, allFood, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
