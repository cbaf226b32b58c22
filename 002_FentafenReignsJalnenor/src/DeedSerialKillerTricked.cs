/*
 * Deed effect that, on each card change, randomly hides the header change icons and counts a blind
 * swipe when it leaves a card whose icons were hidden. m_HeadersHidden carries the hidden state
 * from one OnNodeIndexChanged call to the next and also drives the tilt feedback. Remove
 * unsubscribes and shows the icons again, so they do not stay hidden after the deed ends.
 * GetResults scores blind swipes, catches and tricks from separate custom values.
 */
using UnityEngine;
using System.Collections.Generic;
using Scaffold;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedSerialKillerTricked : DeedEffectModel
    {
        private DeedSerialKillerTrickedParameters deedEffectParameters;
        /// <summary>
        /// True while the current card's header icons are hidden. The next node change reads it to
        /// credit the swipe that was made blind.
        /// </summary>
        private bool m_HeadersHidden;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_serialkillertricked; }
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedSerialKillerTrickedParameters;
        }

        public override void Apply()
        {
            GameModel.OnNodeIndexChanged += EffectTriggered;
        }
        
        public override void Remove()
        {
            GameModel.OnNodeIndexChanged -= EffectTriggered;
            DeedEffectManager.ShowHeaderChangeIcons();
        }

        protected override bool ShowTiltFeedback()
        {
            return m_HeadersHidden;
        }

        public void EffectTriggered(int nodeIndex)
        {
            // The credit comes before the reset and the new roll, because at this point the flag
            // still describes the card just left.
            if (m_HeadersHidden)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_blindswipe, 1);
            }

            m_HeadersHidden = false;

            // Random.Range with float bounds returns a value from 0 to 1. A hiddenValueChance of
            // 0.3 hides the icons on about 30% of cards, and 0 or less never hides them.
            if (Random.Range(0f, 1f) < deedEffectParameters.hiddenValueChance)
            {
                // Hide the headers
                DeedEffectManager.HideHeaderChangeIcons();
                
                // Remember that the headers are hidden for this card
                m_HeadersHidden = true;
                
                OnEffectTriggered?.Invoke();
            }
            else
            {
                // When the roll does not hide, Show is still called, so icons hidden for the
                // previous card come back.
                DeedEffectManager.ShowHeaderChangeIcons();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            var records = new List<RunRecordEntry>();
            
            int swiped = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_blindswipe);

            if (swiped > 0)
            {
                // Blind swipes use a fixed award per swipe, while the caught and tricked counts
                // below use multipliers. Caught and tricked pass the same key for singular and
                // plural.
                records.Add(GenerateRepAwardedRecord(swiped, deedEffectParameters.blindSwipeRepAwarded, "deed_serialkillertricked_reward_blind_sg", "deed_serialkillertricked_reward_blind_pl"));
            }

            // Killer caught
            int caught = GameModel.CurrentContext.GetCustomVarValue(CustomType.serialkillercaught);

            if (caught > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(caught, deedEffectParameters.killerCaughtRepMultiplier, "deed_serialkillertricked_reward_caught", "deed_serialkillertricked_reward_caught"));
            }
            
            // Killer pursued and tricked
            int tricked = GameModel.CurrentContext.GetCustomVarValue(CustomType.serialkillertricked);

            if (tricked > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(tricked, deedEffectParameters.killerTrickedRepMultiplier, "deed_serialkillertricked_reward_tricked", "deed_serialkillertricked_reward_tricked"));
            }
            
            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            string descriptionThree = NameUtil.NameFromKeyword("deed_serialkillertricked_score")[LocalisationUtil.CurrentLanguageIndex];
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, descriptionThree, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
