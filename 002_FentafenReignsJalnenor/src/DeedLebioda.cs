/*
 * Tracks a deed through game events and custom context variables, then turns those counters into
 * end-of-run records. Init must run first because every handler and result reads the parameters it
 * loads. Apply subscribes two handlers and Remove detaches the same two. Header updates bump a
 * monster-decrease counter, and combat wins spend a witnessed flag to push a human-header penalty.
 * GetResults and GenerateStarRatingRecords later turn those context values, plus counters this
 * class only reads, into reward and star entries.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedLebioda : DeedEffectModel
    {
        /// <summary>
        /// Loaded by Init and null until then, so PopUp and every handler depend on Init having
        /// run.
        /// </summary>
        private DeedLebiodaParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_lebioda; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedLebiodaParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnPostHeaderUpdates += this.CountNegativeMonsterHeaderChanges;
            this.GameModel.OnCombatWin += this.EffectTriggered;
        }

        public override void Remove()
        {
            this.GameModel.OnPostHeaderUpdates -= this.CountNegativeMonsterHeaderChanges;
            this.GameModel.OnCombatWin -= this.EffectTriggered;
        }

        private void EffectTriggered(BearerType bearerID, bool isNewVictory, bool isNarrative, bool wasAutoWon)
        {
            // The witnessed flag is stored as an int; any positive value counts as set.
            bool cultistWitnessed = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.BOOL_LEBIODA_WITNESSED) > 0;
            if (cultistWitnessed)
            {
                // Cleared before anything else, so one setting of the flag yields exactly one
                // penalty even if several wins follow.
                this.GameModel.CurrentContext.SetCustomVarValue(CustomType.BOOL_LEBIODA_WITNESSED, 0);
                this.OnEffectTriggered?.Invoke();

                // Reads all four headers so the outcome array is filled with current values, with
                // only the human one altered.
                int church = this.GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
                int people = this.GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
                int cults = this.GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
                int monster = this.GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);
                   
                // Example: a human header of 50 and a monsterKillHumanChange of 10 put 40 in slot
                // 0; a negative parameter would raise it instead.
                church -= this.deedEffectParameters.monsterKillHumanChange;
                        
                // deedActivationEffect is a shared static array whose slots 0 to 3 are filled here
                // as human, nonhuman, sorcerer and monster. It is overwritten on each trigger, so
                // its contents hold only until the next writer.
                ConstantDataElements.deedActivationEffect[0].SetValue(church);
                ConstantDataElements.deedActivationEffect[1].SetValue(people);
                ConstantDataElements.deedActivationEffect[2].SetValue(cults);
                ConstantDataElements.deedActivationEffect[3].SetValue(monster);                                    
                this.GameModel.IntegrateOutcomes(ConstantDataElements.deedActivationEffect);
            }
        }

        private void CountNegativeMonsterHeaderChanges(bool isLeft)
        {
            // Only the change caused by the chosen card side counts, not the whole header update.
            HeaderState change = this.DeedEffectManager.GetCardBasedHeaderChanges(isLeft);
                   
            int monsterChange = change.Values[HeaderType.monster];
            // Each update with any drop counts once, whatever its size: a drop of 1 and a drop of
            // 20 both add 1.
            if (monsterChange < 0)
            {
                this.GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_monster_header_down_count);
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                       
            // Offered only when the flag is set and the objective state is still zero.
            if (this.GameModel.CurrentContext.GetCustomVarValue(CustomType.BOOL_DEED_NOT_TELL_ARCHITECT_SEEING) > 0 && 
                this.GameModel.CurrentGame.ObjectivesState[(int)ObjectiveType.ARTIFACT_ARCHITECT_SEEING] == 0)
            {
                // A single set operation that writes 1 into the objective's state.
                ReignsCore.DoD.DataElement[] unlockOutcomes = new[]
                {
                    new ReignsCore.DoD.DataElement(
                        DataElementType.objective,
                        (int)ObjectiveType.ARTIFACT_ARCHITECT_SEEING,
                        1,
                        ReignsCore.DoD.ElementOp.set,
                        false,
                        "")
                };

                string popUp = "";
                RunRecordEntry record = new RunRecordEntry(
                    RunRecordType.Deed,
                    popUp,
                    this.deedEffectParameters.cultWitnessRepAwarded,
                    0f,
                    0,
                    true,
                    unlockOutcomes,
                    (int)this.type);
                results.Add(record);
                // GetResults has a side effect here: the unlock is integrated into the game at
                // once, not only reported in the record.
                this.GameModel.IntegrateOutcomes(unlockOutcomes);
            }

            int count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_LEBIODA_HUMAN_HELPED);
            if (count > 0)
            {
                string popUp = "";
                // The helped count scales the float slot while the integer award stays 0; for
                // example, 3 helps at 0.5 give 1.5.
                RunRecordEntry record = new RunRecordEntry(
                    RunRecordType.Deed,
                    popUp,
                    0,
                    count * this.deedEffectParameters.cultistHelpedRepMultiplier,
                    0,
                    false,
                    null,
                    (int)this.type);
                results.Add(record);
            }

            count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_LEBIODA_FIGHTS_AVOIDED);
            if (count > 0)
            {
                string popUp = "";
                // Here the count scales the integer award instead: 4 avoided fights at 25 each
                // give 100.
                RunRecordEntry record = new RunRecordEntry(
                    RunRecordType.Deed,
                    popUp,
                    count * this.deedEffectParameters.fightAvoidanceAwarded,
                    0f,
                    0,
                    false,
                    null,
                    (int)this.type);
                results.Add(record);
            }

            count = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_monster_header_down_count);
            if (count > 0)
            {
                // Uses the counter that CountNegativeMonsterHeaderChanges builds up during play.
                results.Add(GenerateRepAwardedRecord(count, this.deedEffectParameters.monsterHeaderMinusAwarded, "deed_cultists_score_sg", "deed_cultists_score_pl"));
            }

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
                        
            int humansHelped = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_COUNT_LEBIODA_HUMAN_HELPED);
            // With no helps, the star text falls back to the objective string.
            string starPopUpText = humansHelped > 0 ? TextUtil.GetTextForReward(humansHelped, "deed_cultists_score_sg", "deed_cultists_score_pl") : this.ObjectiveString;

            // The one-star entry always shows the objective string; only two and three stars
            // switch to the count text.
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, this.ObjectiveString, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
