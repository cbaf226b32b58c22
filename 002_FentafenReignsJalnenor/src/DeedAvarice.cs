/*
 * Pulls header changes toward the midpoint of 50 whenever the current card's yes answer raises the
 * greedy custom value, and plays a one-shot overlay effect whenever that value is set. The effect
 * is driven by GameModel.OnCustomValueSet, which Apply hooks and Remove unhooks.
 * ProcessNormaliseDeedEffects computes the adjusted changes from the current header values, and
 * the results methods count greedy and selfless answers.
 */
using System.Collections.Generic;
using Scaffold;
using ReignsCore.DoD;
using System;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedAvarice : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_avarice; } }

        private DeedAvariceParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedAvariceParameters;
        }


        public override void Apply()
        {
            GameModel.OnCustomValueSet += EffectTriggered;
        }


        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Every custom value set passes through here, but only changes to greedy go on,
            // whatever their before and after values are.
            if ((int)uid != (int)CustomType.greedy) return;

            EffectOverlayViewModel overlayViewModel = Scaffold.Services.Get<EffectOverlayViewModel>();
            // The ?. skips the effect when Get returns null.
            overlayViewModel?.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedAvarice);

        }

        public override HeaderState ProcessNormaliseDeedEffects(HeaderState headerState)
        {

            // The adjustment applies only on cards whose yes answer adds greedy; any other card
            // returns null.
            bool greedyPlusAnswer = CheckGreedyPlusAnswer();
            if (!greedyPlusAnswer)
                return null;

            int currentNonhuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int currentHuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            int currentSorcerer = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int currentMonster = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

            // Each next value is where the header would land if the incoming change were applied
            // unchanged.
            int nextNonhuman = currentNonhuman + headerState.Values[HeaderType.nonhuman];
            int nextHuman = currentHuman + headerState.Values[HeaderType.human];
            int nextSorcerer = currentSorcerer + headerState.Values[HeaderType.sorcerer];
            int nextMonster = currentMonster + headerState.Values[HeaderType.monster];

            // For example, a current value of 30 with a +5 change gives 35, which moves to 45, so
            // the returned change is +15. A current value of 60 with +20 gives 80, which moves to
            // 70, so the returned change is +10.
            int newNonhuman = CalculateNewHeaderValue(nextNonhuman);
            int newHuman = CalculateNewHeaderValue(nextHuman);
            int newSorcerer = CalculateNewHeaderValue(nextSorcerer);
            int newMonster = CalculateNewHeaderValue(nextMonster);

            int modifiedNonhuman = newNonhuman - currentNonhuman;
            int modifiedHuman = newHuman - currentHuman;
            int modifiedSorcerer = newSorcerer - currentSorcerer;
            int modifiedMonster = newMonster - currentMonster;

            // The returned state holds changes relative to the current values, not absolute
            // values.
            return new HeaderState
            {
                Values =
                {
                    [HeaderType.nonhuman] = modifiedNonhuman,
                    [HeaderType.human] = modifiedHuman,
                    [HeaderType.sorcerer] = modifiedSorcerer,
                    [HeaderType.monster] = modifiedMonster
                }
            };
        }

        private int CalculateNewHeaderValue(int headerValue)
        {
            // Moves the value toward 50 by at most 10 without crossing it: 44 becomes 50, 73
            // becomes 63, and 50 stays 50.
            if (headerValue < 50)
                headerValue += Math.Min(10, 50 - headerValue);
            else
                headerValue -= Math.Min(10,headerValue - 50);

            return headerValue;
        }

        private bool CheckGreedyPlusAnswer()
        {
            int currentNodeIndex = GameModel.CurrentNodeIndex;

            // A negative index means there is no current node, so no greedy check can be made.
            if (currentNodeIndex < 0)
                return false;

            NodeData currentNode = Scaffold.Services.Get<NodeManager>(false)?.nodeData;
            if (currentNode == null) return false;
            
            // Only the yes answer of the current node is inspected, and only a positive greedy
            // value counts.
            foreach (DataElement dataValue in currentNode.yes[currentNodeIndex].values)
                if (dataValue.uid == (int)CustomType.greedy && dataValue.value > 0)
                    return true;

            return false;
        }


        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();


            int countGreedyAnswers = CountAnswers(CustomType.greedy, true, true, true);
            if (countGreedyAnswers > 0)
                records.Add(GenerateMultiplierAwardedRecord(countGreedyAnswers, deedEffectParameters.greedyRepMultiplier, "deed_avarice_reward_plus_sg", "deed_avarice_reward_plus_pl"));

            // This second count passes false and true as the last two arguments, and its tally
            // feeds the selflessness reward.
            int countSelflessAnswers = CountAnswers(CustomType.greedy, true, true, false, true);
            if (countSelflessAnswers > 0)
                records.Add(GenerateRepAwardedRecord(countSelflessAnswers, deedEffectParameters.selflessnessRepAwarded, "deed_avarice_reward_minus_sg", "deed_avarice_reward_minus_pl"));

            return records;
        }



        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();


            int countGreedyAnswers = CountAnswers(CustomType.greedy, true, true, true);
            string value = countGreedyAnswers > 0 ? TextUtil.GetTextForReward(countGreedyAnswers, "deed_avarice_score_sg", "deed_avarice_score_pl") : ObjectiveString;


            // The first tier always shows ObjectiveString; the count-based text goes only to the
            // second and third tiers.
            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, value, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, value, 0, 0, 0, false, null, (int)type));

            return returnList;
        }
    }
}
