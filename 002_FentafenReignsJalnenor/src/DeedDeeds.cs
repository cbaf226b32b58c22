/*
 * Implements the deeds deed, which has no live listeners and awards nothing: GetResults always
 * returns an empty list. Its star records step up from the plain objective text, to a count read
 * from deed_industrious_average_relationship_count, to a fixed localised text.
 */
using System.Collections.Generic;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedDeeds : DeedEffectModel
    {
        private DeedDeedsParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_deeds;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedDeedsParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            // Returns a new empty list, so callers can add to it or iterate it without a null
            // check.
            return new List<RunRecordEntry>();
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
           
            int relationshipCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_industrious_average_relationship_count);
            string relationships = relationshipCount > 0 ? relationshipCount.GetTextForReward("deed_industrious_score_1_sg", "deed_industrious_score_1_pl") : ObjectiveString;
            string allRelationships = NameUtil.NameFromKeyword("deed_industrious_score_2")[LocalisationUtil.CurrentLanguageIndex];
            
            // One star always shows ObjectiveString, whatever the relationship count.
            records.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, relationships, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, allRelationships, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
