/*
 * Deed that scores a run from four dryad- and druid-related custom variables and has no live event
 * handling. Joining the dryads and befriending druids each earn a flat rep award per count.
 * Recruitment and executions each earn a rep multiplier. Each record is added only for a positive
 * count. The star tiers use the objective string and two localised texts.
 */
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedWild : DeedEffectModel
    {
        DeedWildParameters deedEffectParameters;

        public override ObjectiveType type { get => ObjectiveType.deed_wild; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }

        public override void Init()
        {
            // Must run before PopUp or Parameters, which both dereference this field.
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedWildParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // join the dryads
            int numJoinedDryads = GameModel.CurrentContext.GetCustomVarValue(CustomType.prodryad);
            // Counted from prodryad; zero or less adds nothing.
            if (numJoinedDryads > 0)
            {
                records.Add(GenerateRepAwardedRecord(numJoinedDryads, deedEffectParameters.proDryadRepAwarded, "deed_wild_reward_dryad_sg", "deed_wild_reward_dryad_pl"));
            }

            // join druids
            int numJoinedDruids = GameModel.CurrentContext.GetCustomVarValue(CustomType.druidfriend);
            // Counted from druidfriend, with separate singular and plural keys.
            if (numJoinedDruids > 0)
            {
                records.Add(GenerateRepAwardedRecord(numJoinedDruids, deedEffectParameters.druidFriendRepAwarded, "deed_wild_reward_druid_sg", "deed_wild_reward_druid_pl"));
            }

            //counted moonsongs recruitment line
            int numRecruited = GameModel.CurrentContext.GetCustomVarValue(CustomType.dryadrecruit);
            if (numRecruited > 0)
            {
                // The same key is passed for both forms, so the text does not switch with the
                // count.
                records.Add(GenerateMultiplierAwardedRecord(numRecruited, deedEffectParameters.dryadRecruitRepMultiplier, "deed_wild_reward_recruitment", "deed_wild_reward_recruitment"));
            }

            // execute the dryad (antidryad)
            int numExecutedDryads = GameModel.CurrentContext.GetCustomVarValue(CustomType.antidryad);
            if (numExecutedDryads > 0)
            {
                // Counted from antidryad; this and recruitment are this deed's only multipliers.
                records.Add(GenerateMultiplierAwardedRecord(numExecutedDryads, deedEffectParameters.antiDryadRepMultiplier, "deed_wild_reward_shot", "deed_wild_reward_shot"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            // Looked up per call by the current language index.
            string stars1Text = NameUtil.NameFromKeyword("deed_wild_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string stars2Text = NameUtil.NameFromKeyword("deed_wild_score_2")[LocalisationUtil.CurrentLanguageIndex];

            // One star shows the deed's own objective string.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, stars1Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars2Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
