/*
 * Implements the dwarf-inventor deed with no live listeners. GetResults reads three custom
 * variables: teamwork_offerhelp_answers for a rep award, and centipede_answercount and
 * notexist_answercount for multiplier awards from deathRepMultiplier and completeRepMultiplier.
 * The star builder reuses the first count for one and two stars and shows a fixed localised text
 * for three.
 */
using System.Collections.Generic;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedDwarfInventor : DeedEffectModel
    {
        private DeedDwarfInventorParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_dwarfinventor;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;
      
        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedDwarfInventorParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
            
            // Each of the three entries is added only when its variable is positive, so zero to
            // three come back in this order.
            int invAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.teamwork_offerhelp_answers);
            if (invAnswers > 0)
            {
                records.Add(GenerateRepAwardedRecord(invAnswers, deedEffectParameters.inventionsRepAwarded, "deed_dwarfinventor_reward_invention_sg", "deed_dwarfinventor_reward_invention_pl"));
            }
            
            int centipedeAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.centipede_answercount);
            if (centipedeAnswers > 0)
            {
                // Both multiplier entries pass one key twice, so their labels don't vary with the
                // count.
                records.Add(GenerateMultiplierAwardedRecord(centipedeAnswers, deedEffectParameters.deathRepMultiplier, "deed_dwarfinventor_reward_centipede", "deed_dwarfinventor_reward_centipede"));
            }
                        
            int notexistAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.notexist_answercount);
            if (notexistAnswers > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(notexistAnswers, deedEffectParameters.completeRepMultiplier, "deed_dwarfinventor_reward_complete", "deed_dwarfinventor_reward_complete"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int invAnswers = GameModel.CurrentContext.GetCustomVarValue(CustomType.teamwork_offerhelp_answers);
            // Zero help answers fall back to ObjectiveString for both the one-star and two-star
            // tiers.
            string invRep = invAnswers > 0 ? invAnswers.GetTextForReward("deed_dwarfinventor_score_1_sg", "deed_dwarfinventor_score_1_pl") : ObjectiveString;
            string allDeals = NameUtil.NameFromKeyword("deed_dwarfinventor_score_2")[LocalisationUtil.CurrentLanguageIndex];
            records.Add(new RunRecordEntry(RunRecordType.OneStar,invRep, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar,invRep, 0, 0, 0, false, null, (int)this.type));
            // Three stars show a fixed localised text picked by the current language index.
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, allDeals, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
