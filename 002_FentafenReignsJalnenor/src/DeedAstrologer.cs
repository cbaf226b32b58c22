/*
 * On each node change, gives a random chance to reveal the values of all four headers, and counts
 * right swipes on cards from magical bearers. SeeFutureTriggered sets m_SeeFuture, which
 * ShowTiltFeedback reports. MageEffectTriggered writes the mage tally to a custom var that
 * GetResults and GenerateStarRatingRecords read. Remove unhooks both handlers and hides any header
 * values that are showing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedAstrologer : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_astrologer; } }

        DeedAstrologerParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        /// <summary>
        /// True while the current node's header values are revealed; it is set again on every node
        /// change.
        /// </summary>
        bool m_SeeFuture;

        public override void Init()
        {
        deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedAstrologerParameters;
        }
        public override void Apply()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet += MageEffectTriggered;
            GameModel.OnNodeIndexChanged += SeeFutureTriggered;
        }

        public override void Remove()
        {
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet -= MageEffectTriggered;
            GameModel.OnNodeIndexChanged -= SeeFutureTriggered;
            // Hiding here clears any values that a successful roll left visible.
            DeedEffectManager.HideHeaderValues();
        }

        protected override bool ShowTiltFeedback()
        {
            return m_SeeFuture;
        }

        public void SeeFutureTriggered(int nodeIndex)
        {
            // Random.value lies in [0, 1], so a showValueChance of 0.3 reveals the values on about
            // three node changes in ten, while a roll of 0.45 hides them.
            float randomValue = Random.value;

            if (randomValue > deedEffectParameters.showValueChance)
            {
                m_SeeFuture = false;
                DeedEffectManager.HideHeaderValues();
                return;
            }
            
            m_SeeFuture = true;
            DeedEffectManager.ShowHeaderValues(HeaderType.human);
            DeedEffectManager.ShowHeaderValues(HeaderType.nonhuman);
            DeedEffectManager.ShowHeaderValues(HeaderType.sorcerer);
            DeedEffectManager.ShowHeaderValues(HeaderType.monster);
        }
        
        public void MageEffectTriggered(CardSelectionZones inputState)
        {
            // Only a right swipe can count; a left swipe returns at once.
            if (inputState != CardSelectionZones.Right)
            {
                return;
            }

            NodeManager nodeManager = Scaffold.Services.Get<NodeManager>();
            BearerType[] magicalBearers =
            {
                BearerType.HUNK_MAGE,
                BearerType.VALTES,
                BearerType.TRIONELLA,
                BearerType.MARIE
            };
            TraitType[] magicalTraits =
            {
                TraitType.CAN_CAST_MAGIC,
                TraitType.CAN_SEE_ASTRAL
            };

            int currentNodeIndex = GameModel.CurrentNodeIndex;

            BearerType bearerType = nodeManager.nodeData.bearerType[currentNodeIndex];

            // A card counts if its bearer is one of the four listed or its trait is magical; both
            // checks use the current node.
            if (!magicalBearers.Contains(bearerType) &&
                !magicalTraits.Contains(nodeManager.nodeData.bearerTrait[currentNodeIndex])) return;

            GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_astrologer_magecount, 1);
            OnEffectTriggered?.Invoke();
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();


            int magesMet = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_astrologer_magecount);
            // Unlike the other deeds, this record is added even when magesMet is zero.
            records.Add(GenerateMultiplierAwardedRecord(magesMet, deedEffectParameters.repMultiplier, "deed_astrologer_reward_mage_sg", "deed_astrologer_reward_mage_pl"));

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();


            int magesMet = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_astrologer_magecount);
            // Zero mages falls back to ObjectiveString, and all three tiers get the same text.
            string recordValue = magesMet > 0
                ? TextUtil.GetTextForReward(magesMet, "deed_astrologer_score_sg", "deed_astrologer_score_pl")
                : ObjectiveString;


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, recordValue, 0, 0, 0, false, null, (int)type));
            return returnList;
        }
    }
}
