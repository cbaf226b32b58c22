/*
 * Deed effect that tracks right swipes on mage-type cards and, after a streak, pulls the four
 * faction headers toward 50. CountMages runs on each swipe; it counts mages and the mad wizard and
 * keeps a consecutive counter that any non-right swipe clears. ProcessNormaliseDeedEffects reads
 * that counter to decide whether to return a correction, and ProcessPostHeaderChangeEffects
 * requests a reset once the counter exceeds 2. GetResults rewards mages, wizards and the
 * ShrunkHeadBetrayed count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scaffold;
using ReignsCore.DoD;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedShrunkCouple : DeedEffectModel
    {
        private DeedShrunkCoupleParameters deedEffectParameters;
        
        /// <summary>
        /// mad_wizard is listed here and is also checked on its own in CountMages, so a mad wizard
        /// card counts toward both magecount and wizardcount.
        /// </summary>
        private static readonly BearerType[] LostPartyMembers = {BearerType.GeraltMage, BearerType.LambertMage, BearerType.ErydMage, BearerType.mad_wizard};
        /// <summary>
        /// A card also counts as a party member by its bearer trait, whatever its bearer type.
        /// </summary>
        private static readonly TraitType[] PartyMemberTraits = {TraitType.PartyTwo, TraitType.PartyThree};

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_shrunkcouple; }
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedShrunkCoupleParameters;
        }

        public override void Apply()
        {
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet += CountMages;
        }

        public override void Remove()
        {
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet -= CountMages;
        }
        
        /// <summary>
        /// Returns null, meaning no correction, until the consecutive counter reaches 2. From then
        /// on it returns per-header deltas measured from the current header values, not from the
        /// incoming change.
        /// </summary>
        public override HeaderState ProcessNormaliseDeedEffects(HeaderState headerState)
        {
            // Once applied at least twice, shift the game faction headers back towards 50
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_shrunkcouple_consecutive) < 2)
            {
                return null;
            }
            
            int currentHuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            int currentNonhuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int currentSorcerer = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int currentMonster = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

            // Projects each header as if the incoming change were applied, so the pull toward 50
            // works on this card's result.
            int afterHuman = currentHuman + headerState.Values[HeaderType.human];
            int afterNonhuman = currentNonhuman + headerState.Values[HeaderType.nonhuman];
            int afterSorcerer = currentSorcerer + headerState.Values[HeaderType.sorcerer];
            int afterMonster = currentMonster + headerState.Values[HeaderType.monster];
            
            // Calc shift back to 50
            int newHuman = CalculateNewHeaderValue(afterHuman);
            int newNonhuman = CalculateNewHeaderValue(afterNonhuman);
            int newSorcerer = CalculateNewHeaderValue(afterSorcerer);
            int newMonster = CalculateNewHeaderValue(afterMonster);

            // Difference to apply to normalise
            int humanDifference = newHuman - currentHuman;
            int nonhumanDifference = newNonhuman - currentNonhuman;
            int sorcererDifference = newSorcerer - currentSorcerer;
            int monsterDifference = newMonster - currentMonster;

            return new HeaderState
            {
                Values =
                {
                    [HeaderType.human] = humanDifference,
                    [HeaderType.nonhuman] = nonhumanDifference,
                    [HeaderType.sorcerer] = sorcererDifference,
                    [HeaderType.monster] = monsterDifference,
                }
            };
        }
        
        public override void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after, Dictionary<CustomType, int> postHeaderEffectChanges)
        {
            // Reset the shrunk count once it goes over 2
            int shrunkHeadCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_shrunkcouple_consecutive);
            if (shrunkHeadCount > 2)
            {
                postHeaderEffectChanges[CustomType.deedeffect_shrunkcouple_consecutive] = -shrunkHeadCount;
            }
        }

        /// <summary>
        /// Moves a value at most 15 toward 50 without passing it: 20 becomes 35, 42 becomes 50, 80
        /// becomes 65, and 50 stays 50.
        /// </summary>
        private int CalculateNewHeaderValue(int headerValue)
        {
            if (headerValue < 50)
            {
                headerValue += Math.Min(15, 50 - headerValue);
            }
            else
            {
                headerValue -= Math.Min(15, headerValue - 50);
            }

            return headerValue;
        }

        private void CountMages(CardSelectionZones inputState)
        {
            // A left swipe, or any other non-right zone, breaks the streak but keeps the mage and
            // wizard counts.
            if (inputState != CardSelectionZones.Right)
            {
                GameModel.CurrentContext.SetCustomVarValue(CustomType.deedeffect_shrunkcouple_consecutive, 0);
                return;
            }
            
            NodeManager nodeManager = Services.Get<NodeManager>(false);
            int currentNodeIndex = GameModel.CurrentNodeIndex;
            // Reads the bearer and the trait of the card at GameModel.CurrentNodeIndex from
            // parallel node data arrays.
            BearerType bearerType = nodeManager.nodeData.bearerType[currentNodeIndex];
            bool hitMage = false;
            
            if (LostPartyMembers.Contains(bearerType) || PartyMemberTraits.Contains(nodeManager.nodeData.bearerTrait[currentNodeIndex]))
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_shrunkcouple_magecount, 1);
                hitMage = true;
            }
            
            if (bearerType == BearerType.mad_wizard)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_shrunkcouple_wizardcount, 1);
                hitMage = true;
            }

            // The streak grows by one per card, even when both the mage and wizard counters grew.
            if (hitMage)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_shrunkcouple_consecutive, 1);
                OnEffectTriggered?.Invoke();
            }
        }
        
        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            int lostPartyMembersFound = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_shrunkcouple_magecount);

            if (lostPartyMembersFound > 0)
            {
                // Mages and wizards earn a fixed award per find. Betrayals use a multiplier, with
                // one key for both singular and plural.
                records.Add(GenerateRepAwardedRecord(lostPartyMembersFound, deedEffectParameters.magesRepAwarded, "deed_shrunkcouple_reward_mage_sg", "deed_shrunkcouple_reward_mage_pl"));
            }

            int madMensFound = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_shrunkcouple_wizardcount);

            if (madMensFound > 0)
            {
                records.Add(GenerateRepAwardedRecord(madMensFound, deedEffectParameters.wizardsRepAwarded, "deed_shrunkcouple_reward_madwizard_sg", "deed_shrunkcouple_reward_madwizard_pl"));
            }

            int betrayed = GameModel.CurrentContext.GetCustomVarValue(CustomType.ShrunkHeadBetrayed);
            if (betrayed > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(betrayed, deedEffectParameters.betrayedRepMultiplier, "deed_shrunkcouple_reward_homewrecker", "deed_shrunkcouple_reward_homewrecker"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            
            int madMensFound = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_shrunkcouple_wizardcount);
            // The second star shows the wizard count if any was found, and the objective text
            // otherwise. The third star uses a fixed localised string.
            string descriptionTwo = madMensFound > 0 ? TextUtil.GetTextForReward(madMensFound, "deed_shrunkcouple_score_1_sg", "deed_shrunkcouple_score_1_pl") : ObjectiveString;
            string descriptionThree = NameUtil.NameFromKeyword("deed_shrunkcouple_score_2")[LocalisationUtil.CurrentLanguageIndex];
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, descriptionTwo, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, descriptionThree, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
