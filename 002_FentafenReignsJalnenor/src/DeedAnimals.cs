/*
 * Tracks two things while the deed is active: swipes on cards whose bearer can breed animals, and
 * card-driven drops of the monster header. Each tally is stored as a custom var on the current
 * context. Apply shows the nonhuman header values and hooks both handlers to game events, and
 * Remove undoes each of those steps, so the two must be called in pairs. At the end of a run,
 * GetResults turns the tallies into reward records and GenerateStarRatingRecords builds the text
 * shown for each star tier.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedAnimals : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_animals; } }

        DeedAnimalsParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedAnimalsParameters;
        }
        public override void Apply()
        {
            DeedEffectManager.ShowHeaderValues(HeaderType.nonhuman);
            // Each Apply without a matching Remove adds another subscription, so each handler
            // would count twice per event.
            GameModel.OnPostHeaderUpdates += CountNegativeMonsterHeaderChanges;
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet += AnimalBearerCount;
        }

        public override void Remove()
        {
            DeedEffectManager.HideHeaderValues();
            GameModel.OnPostHeaderUpdates -= CountNegativeMonsterHeaderChanges;
            Scaffold.Services.Get<INarrativeViewModel>().SwipeDirectionSet -= AnimalBearerCount;
        }

        protected override bool ShowTiltFeedback()
        {
            // Only the first change tagged Final is checked; with no such change there is nothing
            // to tilt toward, so the method returns false.
            var change = DeedEffectManager.HeaderStateChanges.FirstOrDefault(c => c.ChangeType == HeaderChangeType.Final);
            if (change == null) return false;
            // Tilt feedback shows when that final change moves the nonhuman header in either
            // direction, such as -4 or +2, but not when it is 0.
            return change.Header.Values[HeaderType.nonhuman] != 0;
        }

        public void AnimalBearerCount(CardSelectionZones inputState)
        {

            NodeManager nodeManager = Scaffold.Services.Get<NodeManager>();
            int currentIndex = GameModel.CurrentNodeIndex;

            // The swipe direction is ignored; only the trait of the bearer on the current node
            // decides whether the card counts.
            if (nodeManager.nodeData.bearerTrait[currentIndex] != TraitType.CAN_BREED_ANIMALS) return;
            GameModel.CurrentContext.IncrementCustomVarValue(CustomType.DEED_ANIMALS_ANIMALS_MET, 1);
            OnEffectTriggered?.Invoke();
        }

        void CountNegativeMonsterHeaderChanges(bool isLeft)
        {
            // Only the card's own change for the chosen side is read, and only a strictly negative
            // monster value counts, so -3 adds one and 0 or +2 add nothing.
            int changeToMonsterHeader = DeedEffectManager.GetCardBasedHeaderChanges(isLeft).Values[HeaderType.monster];
            if (changeToMonsterHeader >= 0) return;
            GameModel.CurrentContext.IncrementCustomVarValue(CustomType.DEED_ANIMALS_MONSTER_HEADER_MINUS, 1);
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();


            // The animal tally here comes from CountAnswers on the trait, not from the custom var
            // that AnimalBearerCount increments.
            int animalsMet = CountAnswers(TraitType.CAN_BREED_ANIMALS, true, true);
            if (animalsMet > 0)
                records.Add(GenerateMultiplierAwardedRecord(animalsMet, deedEffectParameters.animalsMetRepMultiplier, "deed_animals_reward_animals_sg", "deed_animals_reward_animals_pl"));

            int combatHandled = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_ANIMALS_COMBAT_AVOIDED);
            if (combatHandled > 0)
                records.Add(GenerateRepAwardedRecord(combatHandled, deedEffectParameters.combatAvoidedRepAwarded, "deed_animals_reward_combat_sg", "deed_animals_reward_combat_pl"));

            int monsterHeaderMinus = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_ANIMALS_MONSTER_HEADER_MINUS);
            if (monsterHeaderMinus > 0)
                records.Add(GenerateRepAwardedRecord(monsterHeaderMinus, deedEffectParameters.monsterHeaderMinusAwarded, "deed_animals_score_sg", "deed_animals_score_pl"));

            return records;
        }



        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();

            int animalsMetAnswers = CountAnswers(TraitType.CAN_BREED_ANIMALS, true, true);
            int combatHandledValue = GameModel.CurrentContext.GetCustomVarValue(CustomType.DEED_ANIMALS_COMBAT_AVOIDED);
            // The star text uses the sum of animals met and combat avoided; 2 and 1 give 3, while
            // a total of 0 falls back to ObjectiveString.
            int totalAnswersToCount = animalsMetAnswers + combatHandledValue;

            string recordValue = totalAnswersToCount > 0
                ? TextUtil.GetTextForReward(totalAnswersToCount, "deed_animals_score_sg", "deed_animals_score_pl")
                : ObjectiveString;


            // All three tiers share the same text.
            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, recordValue, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, recordValue, 0, 0, 0, false, null, (int)type));
            return returnList;
        }
    }
}
