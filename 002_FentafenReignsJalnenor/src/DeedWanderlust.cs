/*
 * Deed that scores a run from four custom variables and has no live event handling. Gallop
 * selections, runs from fools and portal uses each earn a rep multiplier, and pestering earns a
 * flat rep award. Each record is added only for a positive count, so the list can be empty. The
 * star tiers use the objective string and two localised texts.
 */
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using ReignsCore.DoD;
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedWanderlust : DeedEffectModel
    {
        DeedWanderlustParameters deedEffectParameters;

        public override ObjectiveType type { get => ObjectiveType.deed_wanderlust; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }

        public override void Init()
        {
            // Must run before PopUp or Parameters are read, since both go through this field.
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedWanderlustParameters;
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            //short gallop, had good luck 
            int gallopCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.GalopSelectionCount);
            if (gallopCount > 0)
            {
                // The same key is passed for both forms, so the text does not switch with the
                // count.
                records.Add(GenerateMultiplierAwardedRecord(gallopCount, deedEffectParameters.gallopRepMultiplier, "deed_wanderlust_reward_gallop", "deed_wanderlust_reward_gallop"));
            }

            //fool had 2 rolls
            int foolCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.RanFromFools);
            // Counted from RanFromFools; zero or less adds nothing.
            if (foolCount > 0)
            {
                records.Add(
                    GenerateMultiplierAwardedRecord(
                        foolCount,
                        deedEffectParameters.foolRepMultiplier,
                        "deed_wanderlust_reward_fool",
                        "deed_wanderlust_reward_fool"
                    )
                );
            }

            // portal service
            int portalCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.JalnenorsLinkLibertine);
            // Counted from the JalnenorsLinkLibertine variable.
            if (portalCount > 0)
            {
                records.Add(
                    GenerateMultiplierAwardedRecord(
                        portalCount,
                        deedEffectParameters.portalRepMultiplier,
                        "deed_wanderlust_reward_portal",
                        "deed_wanderlust_reward_portal"
                    )
                );
            }

            // pestered the child, moved the map
            int pesteredChild = GameModel.CurrentContext.GetCustomVarValue(CustomType.PesteredTheWaitress);
            // Counted from PesteredTheWaitress; this is the deed's only flat award rather than a
            // multiplier.
            if (pesteredChild > 0)
            {
                records.Add(
                    GenerateRepAwardedRecord(
                        pesteredChild,
                        deedEffectParameters.pesterRepAwarded,
                        "deed_wanderlust_reward_child_sg",
                        "deed_wanderlust_reward_child_sg"
                    )
                );
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            // Both texts are looked up by the current language index on each call, so they follow
            // a language change.
            string stars1Text = NameUtil.NameFromKeyword("deed_wanderlust_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string stars2Text = NameUtil.NameFromKeyword("deed_wanderlust_score_2")[LocalisationUtil.CurrentLanguageIndex];

            // One star shows the deed's own objective string.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, stars1Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars2Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
