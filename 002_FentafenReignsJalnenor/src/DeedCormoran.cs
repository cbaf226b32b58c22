/*
 * Implements the cormoran deed. While applied, it listens to the narrative view's swipe-direction
 * event. On each right swipe over a card whose bearer trait is commoner, it bumps
 * deedeffect_cormoran_commonercount and raises OnEffectTriggered. It also raises OnEffectTriggered
 * when the deed manager reports a blocked swipe for this deed type. At run end, GetResults reads
 * deed_cormoran_failcount and walks the reign's node path to build reward entries, rather than
 * reading the live counter.
 */
using System.Collections.Generic;
using System.Linq;
using Scaffold;
using Fentafen.Reigns.Jalnenor.Combat;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedCormoran : DeedEffectModel
    {
        private DeedCormoranParameters deedEffectParameters;

        public override ObjectiveType type => ObjectiveType.deed_cormoran;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedCormoranParameters;
        }

        public override void Apply()
        {
            // Remove fetches the service again to unsubscribe, so it only detaches if Services.Get
            // returns the same instance both times.
            Services.Get<INarrativeViewModel>().SwipeDirectionSet += CommonerYesCount;
            DeedEffectManager.OnSwipeBlocked += RegisterBlockedSwipe;
        }

        public override void Remove()
        {
            Services.Get<INarrativeViewModel>().SwipeDirectionSet -= CommonerYesCount;
            DeedEffectManager.OnSwipeBlocked -= RegisterBlockedSwipe;
        }

        /// <summary>
        /// Counts right swipes on cards whose bearer is a commoner
        /// </summary>
        public void CommonerYesCount(CardSelectionZones inputState)
        {
            if (inputState == CardSelectionZones.Right)
            {
                var nodeManager = Services.Get<NodeManager>();

                // The current node index is used directly as the index into bearerTrait, so it
                // must be in range for nodeData.
                var currentIndex = GameModel.CurrentNodeIndex;
                if (nodeManager.nodeData.bearerTrait[currentIndex] == TraitType.commoner)
                {
                    GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_cormoran_commonercount, 1);
                    OnEffectTriggered?.Invoke();
                }
            }
        }

        private void RegisterBlockedSwipe(ObjectiveType objectiveType)
        {
            // The blocked-swipe event reaches every subscribed deed; this type check keeps blocks
            // for other deeds from firing this one.
            if (objectiveType == ObjectiveType.deed_cormoran)
            {
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            string record = "";

            // Any positive fail count adds exactly one entry, with questlineCompleteMultiplier in
            // the multiplier slot and no rep, however many failures there were.
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.deed_cormoran_failcount) > 0)
            {
                record = "";
                var deedEntry = new RunRecordEntry(RunRecordType.Deed, record, 0, deedEffectParameters.questlineCompleteMultiplier, 0, false, null, (int)this.type);
                records.Add(deedEntry);                
            }
            
            int pureYesswipes = 0;
            var nodeManager = Services.Get<NodeManager>();
            // Walks every entry of the reign's node path, so a node that appears on the path twice
            // is counted twice.
            for (int i = 0; i < GameModel.CurrentReign.NodePath.Count; i++)
            {
                var nodeIndex = GameModel.CurrentReign.NodePath.ElementAt(i);
                // This sums commoner-bearer nodes, the same trait the live counter tracks.
                if (nodeManager.nodeData.bearerTrait[nodeIndex] == TraitType.commoner)
                {
                    // Adds the number of yes values on the node, not one per node: for example,
                    // two commoner nodes with 3 and 2 yes values give 5, times
                    // repPerCommonerYesSwipe.
                    pureYesswipes += nodeManager.nodeData.yes[nodeIndex].values.Length;
                }
            }

            if (pureYesswipes > 0)
            {
                record = "";

                // Rep is the summed yes-value count times repPerCommonerYesSwipe; the multiplier
                // slot stays zero here.
                var deedEntry = new RunRecordEntry(RunRecordType.Deed, record, pureYesswipes * deedEffectParameters.repPerCommonerYesSwipe, 0, 0, false, null, (int)this.type);
                records.Add(deedEntry);
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // The localised name table is indexed by the current language index. One and two stars
            // share the first text and three stars show the second.
            string score1 = NameUtil.NameFromKeyword("deed_cormoran_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string score2 = NameUtil.NameFromKeyword("deed_cormoran_score_2")[LocalisationUtil.CurrentLanguageIndex];
            records.Add(new RunRecordEntry(RunRecordType.OneStar, score1, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.TwoStar, score1, 0, 0, 0, false, null, (int)this.type));
            records.Add(new RunRecordEntry(RunRecordType.ThreeStar, score2, 0, 0, 0, false, null, (int)this.type));

            return records;
        }
    }
}
