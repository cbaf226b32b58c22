/*
 * Deed effect that tracks right swipes on cards carrying the RevealedWoman trait and, once two
 * land in a row, pulls the four faction headers toward 50. CountFemaleYesAnswers runs on every
 * swipe; it grows the consecutive counter on a match and zeroes it otherwise.
 * ProcessNormaliseDeedEffects reads that counter to decide whether to return header deltas, and
 * ProcessPostHeaderChangeEffects requests a reset once the counter exceeds 2. GetResults scores
 * RevealedWoman answers and the saved and doomed counts.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedSnakeWoman : DeedEffectModel
    {
        private DeedSnakeWomanParameters deedEffectParameters;
        
        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_snakewoman; }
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedSnakeWomanParameters;
        }
        
        /// <summary>
        /// Apply and Remove must be called in pairs so the swipe handler is never added twice.
        /// </summary>
        public override void Apply()
        {
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet += CountFemaleYesAnswers;
        }
        
        public override void Remove()
        {
            Services.Get<INarrativeViewModel>(false).SwipeDirectionSet -= CountFemaleYesAnswers;
        }
        
        /// <summary>
        /// Returns null, meaning no correction, while the count is below 2. From a count of 2 it
        /// returns, for each of the four headers, the delta from the current value to the projected
        /// value moved up to 15 toward 50.
        /// </summary>
        public override HeaderState ProcessNormaliseDeedEffects(HeaderState headerState)
        {
            // Once applied at least twice, shift the game faction headers back towards 50
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_snakewoman_consecutive) < 2)
            {
                return null;
            }

            int currentHuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            int currentNonhuman = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int currentSorcerer = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int currentMonster = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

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
            // After applying headers, reset the counter once it goes over 2
            int consecutiveCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_snakewoman_consecutive);
            if (consecutiveCount > 2)
            {
                postHeaderEffectChanges[CustomType.deedeffect_snakewoman_consecutive] = -consecutiveCount;
            }
        }
          
        /// <summary>
        /// Steps at most 15 toward 50 and stops there: 10 gives 25, 58 gives 50, and 95 gives 80.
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

        public void CountFemaleYesAnswers(CardSelectionZones inputState)
        {
            // !! ASSUMES REVELATIONS NODE IS LAST NODE + YES ONLY !!
            if (NodeHasTrait(TraitType.RevealedWoman, GameModel.CurrentReign.NodePath.Count - 1) && inputState == CardSelectionZones.Right)
            {
                GameModel.CurrentContext.IncrementCustomVarValue(CustomType.deedeffect_snakewoman_consecutive, 1);
                OnEffectTriggered?.Invoke();
            }
            else
            {
                GameModel.CurrentContext.SetCustomVarValue(CustomType.deedeffect_snakewoman_consecutive, 0);
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            var records = new List<RunRecordEntry>();
            
            int revealedWomanAnswers = CountAnswers(TraitType.RevealedWoman);
            // Added even when the count is 0. The answer count comes from CountAnswers by trait.
            records.Add(GenerateRepAwardedRecord(revealedWomanAnswers, deedEffectParameters.femaleYesRepAwarded, "deed_snakewoman_reward_female_sg", "deed_snakewoman_reward_female_pl"));

            int snakeWomanSaveCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.SnakeWomanSaved);
            // The multiplier passed in is already scaled by the count, and the count is passed as
            // well, so 2 saves with a multiplier of 3 pass 2 and 6. This record and the doomed one
            // are both added even at 0.
            records.Add(GenerateMultiplierAwardedRecord(snakeWomanSaveCount, deedEffectParameters.snakeWomanSavedRepMultiplier * snakeWomanSaveCount, "deed_snakewoman_reward_snakewomansaved", "deed_snakewoman_reward_snakewomansaved"));
            
            int snakeWomanDoomCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.SnakeWomanDoomed);
            records.Add(GenerateMultiplierAwardedRecord(snakeWomanDoomCount, deedEffectParameters.snakeWomanDoomedRepMultiplier * snakeWomanDoomCount, "deed_snakewoman_reward_snakewomandoomed", "deed_snakewoman_reward_snakewomandoomed"));
            
            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            // The second and third stars use fixed localised strings picked by the current
            // language, and the first uses the objective text.
            string descriptionTwo = NameUtil.NameFromKeyword("deed_snakewoman_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string descriptionThree = NameUtil.NameFromKeyword("deed_snakewoman_score_2")[LocalisationUtil.CurrentLanguageIndex];
            
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, descriptionTwo, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, descriptionThree, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
