/*
 * Implements the dancing deed. Apply subscribes to the narrative view's choice event, sets the
 * active flag, adds an overlay effect and registers combatSpeed as a minigame speed modifier keyed
 * by this instance; Remove undoes each of these. While active, every choice increments
 * deed_violence_dancing and raises OnEffectTriggered. The end-of-run builders score the difference
 * between that counter and deed_violence_dancing_cancel.
 */
using System.Collections.Generic;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedDancing : DeedEffectModel
    {
        private DeedDancingParameters deedEffectParameters;
        /// <summary>
        /// Gates the choice handler; it is true only between Apply and Remove.
        /// </summary>
        private bool m_TimedSwipe;

        public override ObjectiveType type => ObjectiveType.deed_dancing;

        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;
        

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedDancingParameters;
        }

        public override void Apply()
        {
            Services.Get<INarrativeViewModel>().ChoiceMade += CountTimedSwipeCards;
            m_TimedSwipe = true;
            Services.Get<EffectOverlayViewModel>()?.AddDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedDancing);
            // The modifier is keyed by this object, which is how RemoveSpeedModifier(this) finds
            // it again.
            Services.Get<MinigameManager>().AddSpeedModifier(this, deedEffectParameters.combatSpeed);
        }

        public override void Remove()
        {
            // Cleared before unsubscribing, so a choice that arrives during Remove is no longer
            // counted.
            m_TimedSwipe = false;
            Services.Get<INarrativeViewModel>().ChoiceMade -= CountTimedSwipeCards;
            Services.Get<EffectOverlayViewModel>()?.RemoveDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedDancing);
            Services.Get<MinigameManager>().RemoveSpeedModifier(this);
        }

        private void CountTimedSwipeCards(bool hide)
        {
            // Every choice counts while active, whatever the hide argument is.
            if (m_TimedSwipe)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deed_violence_dancing, 1);
                OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // The net count is the dancing counter minus the cancel counter. For example, 7 - 2 =
            // 5, paid as 5 × speedSwipeRepAwarded; a zero or negative result adds no entry.
            int deedDancingPlus = GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_violence_dancing) - GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_violence_dancing_cancel);
            
            if (deedDancingPlus > 0 )
            {
                string record = "";

                var deedEntry = new RunRecordEntry(RunRecordType.Deed, record, deedDancingPlus * deedEffectParameters.speedSwipeRepAwarded, 0, 0, false, null, (int)this.type);
                records.Add(deedEntry);
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();
           
            int deedDancingPlus = GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_violence_dancing) - GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_violence_dancing_cancel);
            // Uses the same net count as GetResults, with ObjectiveString when it isn't positive.
            string score = deedDancingPlus > 0 ? deedDancingPlus.GetTextForReward("deed_dancing_score_sg", "deed_dancing_score_pl") : ObjectiveString;
            
            records.Add(new RunRecordEntry(RunRecordType.OneStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
