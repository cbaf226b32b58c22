/*
 * Gives a temporary value multiplier for a fixed number of choices after the potion count becomes
 * positive, and shows an overlay effect while it lasts. A context timer links the pieces:
 * EffectTriggered sets it on potion changes, DecrementPotionTimer lowers it on every choice, and
 * GetVariableMultiplier and Apply read it. Apply and Remove subscribe and detach both handlers. If
 * the overlay service is absent, the null-conditional calls skip the visuals.
 */
namespace Fentafen.Reigns.Jalnenor
{
    using System.Collections.Generic;

    public class DeedPotions : DeedEffectModel
    {
        private DeedPotionsParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_potions; }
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
            this.deedEffectParameters = this.DeedEffectManager.DeedEffectParameters.DeedPotionsParameters;
        }

        public override void Apply()
        {
            this.GameModel.OnCustomValueSet += this.EffectTriggered;
            Scaffold.Services.Get<INarrativeViewModel>().ChoiceMade += this.DecrementPotionTimer;
            
            // Restores the overlay when the timer in the context is already running at activation.
            bool isEffectActive = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_potion_timer) > 0;
            if (isEffectActive)
            {
                EffectOverlayViewModel effectOverlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
                effectOverlayViewModel?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedPotions);
            }
        }

        public override float GetVariableMultiplier()
        {
            bool isEffectActive = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_potion_timer) > 0;
            // Returns only the extra part: a potionValueMultiplier of 1.5 yields 0.5 while active
            // and 0 otherwise.
            return isEffectActive ? this.deedEffectParameters.potionValueMultiplier - 1 : 0;
        }

        public override void Remove()
        {
            this.GameModel.OnCustomValueSet -= this.EffectTriggered;
            Scaffold.Services.Get<INarrativeViewModel>().ChoiceMade -= this.DecrementPotionTimer;
                        
            // Removed whether or not the timer is still running.
            EffectOverlayViewModel effectOverlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
            effectOverlayViewModel?.RemoveDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedPotions);
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Changes to any other custom variable are ignored.
            if (uid != CustomType.INT_POTION_COUNT)
            {
                return;
            }

            // Any positive new count restarts the timer at the full potionTurnCount, so gaining
            // another potion while active refreshes it rather than adding turns. A drop to zero
            // leaves the timer running.
            if (valueAfter > 0)
            {
                this.GameModel.CurrentContext.SetCustomVarValue(CustomType.deedeffect_potion_timer, this.deedEffectParameters.potionTurnCount);
                EffectOverlayViewModel effectOverlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
                effectOverlayViewModel?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedPotions);
                this.OnEffectTriggered?.Invoke();
            }
        }

        private void DecrementPotionTimer(bool hide)
        {
            // Decrements on every choice, so the timer keeps going below zero; negative values
            // count as inactive because only values above 0 are treated as active.
            this.GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_potion_timer, -1);
            // Exact zero marks the one choice where the effect ends: with potionTurnCount 3, the
            // overlay goes after the third choice.
            if (this.GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_potion_timer) == 0)
            {
                EffectOverlayViewModel effectOverlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
                effectOverlayViewModel?.RemoveDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedPotions);            
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> results = new List<RunRecordEntry>();
                        
            int potionCount = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_POTION_COUNT);
            // No record is added when no potions are held at the end.
            if (potionCount > 0)
            {
                results.Add(GenerateMultiplierAwardedRecord(potionCount, this.deedEffectParameters.potionRepMultiplier, "deed_potions_reward_potions_sg", "deed_potions_reward_potions_pl"));
            }

            return results;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starRatingEntries = new List<RunRecordEntry>();
            
            int potionCount = this.GameModel.CurrentContext.GetCustomVarValue(CustomType.INT_POTION_COUNT);
            string starPopUpText = potionCount > 0 ? TextUtil.GetTextForReward(potionCount, "deed_potions_score_sg", "deed_potions_score_pl") : this.ObjectiveString;

            starRatingEntries.Add(new RunRecordEntry(RunRecordType.OneStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.TwoStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));
            starRatingEntries.Add(new RunRecordEntry(RunRecordType.ThreeStar, starPopUpText, 0, 0, 0, false, null, (int)this.type));

            return starRatingEntries;
        }
    }
}
