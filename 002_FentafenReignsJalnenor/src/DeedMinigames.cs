/*
 * Reports narrative combat wins and rewards minigame wins at the end of a run. Apply subscribes
 * EffectTriggered to combat wins and Remove detaches it. The handler only raises the effect event
 * and keeps no count itself. The win counter read by GetResults and the star ratings is a context
 * variable this class never writes.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedMinigames : DeedEffectModel
    {
        private DeedMinigamesParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_minigames; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedMinigamesParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnCombatWin += this.EffectTriggered;
        }

        public override void Remove()
        {
            this.GameModel.OnCombatWin -= this.EffectTriggered;
        }

        public void EffectTriggered(BearerType bearerID, bool isNewVictory, bool isNarrative, bool wasAutoWon)
        {
            // Combat wins outside the narrative are ignored, and the other arguments are unused.
            if (isNarrative)
            {
                this.OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                        
            // No record is produced for zero wins, so the list can be empty.
            int wins = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_minigamewin);
            if (wins > 0)
            {
                // The win count and per-duel multiplier go to the base helper together with
                // singular and plural text keys.
                results.Add(GenerateMultiplierAwardedRecord(wins, this.deedEffectParameters.duelsRepMultiplier, "deed_minigames_reward_win_sg", "deed_minigames_reward_win_pl"));
            }

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
                        
            int numDuels = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_minigamewin);
            // Uses the same counter as GetResults; zero falls back to the objective string for all
            // three stars.
            string starPopUpText = numDuels > 0 ? TextUtil.GetTextForReward(numDuels, "deed_minigames_score_sg", "deed_minigames_score_pl") : this.ObjectiveString;

            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
