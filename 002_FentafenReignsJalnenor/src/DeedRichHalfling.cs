/*
 * Adds a turn-limited immunity on every combat win, and at the end of a run rewards killings and a
 * blood counter. Apply subscribes OnCombatWin and Remove detaches it. The handler ignores all its
 * arguments, so narrative and auto-won fights count alike. Results and star ratings read context
 * counters that this class does not write.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;
    using Scaffold;

    public class DeedRichHalfling : DeedEffectModel
    {
        private DeedRichHalflingParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_richhalfling; }
        }

        public override ObjectiveParameters Parameters
        {
            get { return this.deedEffectParameters; }
        }

        public override string PopUp
        {
            get { return this.deedEffectParameters.popUp; }
        }

        public override void Init()
        {
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedRichHalflingParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnCombatWin += this.OnCombatWin;
        }

        public override void Remove()
        {
            this.GameModel.OnCombatWin -= this.OnCombatWin;
        }
        
        public void OnCombatWin(BearerType bearerID, bool newVictory, bool isNarrative, bool wasAutoWon)
        {
            // Adds the immunity for turnsBlocked turns on every win, then raises the effect event.
            this.AddImmunity(CustomType.immunity_richhalfling, this.deedEffectParameters.turnsBlocked, true);
            this.OnEffectTriggered?.Invoke();
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
            
            int count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_PILGRIMS_KILLED);
            if (count > 0)
            {
                // The same text key is passed in both the singular and plural slots.
                results.Add(GenerateMultiplierAwardedRecord(count, this.deedEffectParameters.murderRepMultiplier, "deed_richhalfling_reward_killed", "deed_richhalfling_reward_killed"));
            }

            count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_BLOOD_NOSEBLEEDS_COUNT);
            if (count > 0)
            {
                // Each nosebleed earns the flat blood award rather than a multiplier.
                results.Add(GenerateRepAwardedRecord(count, this.deedEffectParameters.bloodRepAwarded, "deed_richhalfling_reward_minigame_sg", "deed_richhalfling_reward_minigame_pl"));
            }

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
                        
            // The three-star text is the localised name for the current language index, looked up
            // each time ratings are built.
            string threeStarText = NameUtil.NameFromKeyword("deed_richhalfling_score")[LocalisationUtil.CurrentLanguageIndex];
                       
            // One and two stars both show the objective string.
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, this.ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, this.ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, threeStarText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
