/*
 * Deed effect that ties a roach immunity to the RoachRescued custom value and scores rescues at
 * run end. Apply subscribes to custom-value changes and to swipe events, and Remove unsubscribes
 * the same two handlers, so the two calls must come in matching pairs or a handler runs twice.
 * While immunity_roach is above zero, the tilt feedback shows and every swipe raises
 * OnEffectTriggered. GetResults and GenerateStarRatingRecords both read the RoachRescued count
 * from the current context.
 */
using System.Collections.Generic;
using ReignsCore.DoD;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedRoach : DeedEffectModel
    {
        /// <summary>
        /// Filled by Init from the deed manager's parameter set. Parameters, PopUp and GetResults
        /// all read it, so Init must run before any of them.
        /// </summary>
        private DeedRoachParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_roach; }
        }

        public override ObjectiveParameters Parameters
        {
            get { return deedEffectParameters; }
        }

        public override string PopUp
        {
            get { return deedEffectParameters.popUp; }
        }
        
        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedRoachParameters;
        }

        public override void Apply()
        {
            base.Apply();

            GameModel.OnCustomValueSet += EffectTriggered;
            
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet += TriggerShake;
        }

        public override void Remove()
        {
            base.Remove();
            GameModel.OnCustomValueSet -= EffectTriggered;
            
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet -= TriggerShake;
        }

        protected override bool ShowTiltFeedback()
        {
            return GameModel.CurrentContext.GetCustomVarValue(CustomType.immunity_roach) > 0;
        }

        /// <summary>
        /// Receives every custom-value change, and only RoachRescued passes the filter. A new value
        /// above zero calls AddImmunity for immunity_roach with an amount of 2, so a set from 0 to
        /// 1 grants it. A value of 0 or below grants nothing.
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            if (uid != CustomType.RoachRescued)
            {
                return;
            }

            //Increment immunity
            if (valueAfter > 0)
            {
                AddImmunity(CustomType.immunity_roach, 2, false);
            }
        }

        /// <summary>
        /// Runs on each swipe whatever the zone. The event fires only while immunity_roach is
        /// positive, the same check ShowTiltFeedback makes.
        /// </summary>
        private void TriggerShake(CardSelectionZones zone)
        {
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.immunity_roach) > 0)
            {
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            var records = new List<RunRecordEntry>();
            int roachRescued = GameModel.CurrentContext.GetCustomVarValue(CustomType.RoachRescued);

            // No record is added when nothing was rescued. Otherwise the count and
            // proRoachRepMultiplier feed a multiplier record with singular and plural text keys.
            if (roachRescued > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(roachRescued, deedEffectParameters.proRoachRepMultiplier, "deed_roach_reward_proroach_sg", "deed_roach_reward_proroach_pl"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            int roachRescued = GameModel.CurrentContext.GetCustomVarValue(CustomType.RoachRescued);
            string description = roachRescued > 0 ? TextUtil.GetTextForReward(roachRescued, "deed_roach_score_sg", "deed_roach_score_pl") : ObjectiveString;
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, description, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, description, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
