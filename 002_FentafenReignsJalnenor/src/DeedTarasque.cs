/*
 * Deed effect that marks the tarasque as dead when a combat against it is won, and scores related
 * custom values at run end. Apply and Remove pair the OnCombatWin subscription. GetResults rewards
 * minigame wins and rejected cultists at fixed rates and the kill with a multiplier, and the star
 * ratings use two localised strings.
 */
using System.Collections.Generic;
using Scaffold;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedTarasque : DeedEffectModel
    {
        /// <summary>
        /// Assigned by Init. GetResults reads the award and multiplier values from it.
        /// </summary>
        private DeedTarasqueParameters deedEffectParameters;

        public override ObjectiveType type
        {
            get { return ObjectiveType.deed_tarasque; }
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
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedTarasqueParameters;
        }
        
        public override void Apply()
        {
            GameModel.OnCombatWin += OnCombatWin;
        }

        public override void Remove()
        {
            GameModel.OnCombatWin -= OnCombatWin;
        }

        /// <summary>
        /// Only the bearer matters, since newVictory, isNarrative and wasAutoWon are not checked.
        /// Any win against the tarasque sets tarasque_dead to 1 and raises OnEffectTriggered, and
        /// repeat wins set the same value.
        /// </summary>
        public void OnCombatWin(BearerType bearerID, bool newVictory, bool isNarrative, bool wasAutoWon)
        {
            if (bearerID == BearerType.tarasque)
            {
                GameModel.CurrentContext.SetCustomVarValue(CustomType.tarasque_dead, 1);
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {            
            var records = new List<RunRecordEntry>();

            // Won the tarasque minigame
            int countedMinigameWin = GameModel.CurrentContext.GetCustomVarValue(CustomType.TarasqueMinigameWon);
            // Each of these counts earns a reward only when it is above zero.
            if (countedMinigameWin > 0)
            {
                records.Add(GenerateRepAwardedRecord(countedMinigameWin, deedEffectParameters.beastsSlainRepAwarded, "deed_tarasque_reward_minigame_sg", "deed_tarasque_reward_minigame_pl"));
            }
                    
            int cultistsRejected = GameModel.CurrentContext.GetCustomVarValue(CustomType.CultistsRejected);

            if (cultistsRejected > 0)
            {
                records.Add(GenerateRepAwardedRecord(cultistsRejected, deedEffectParameters.cultistsRejectedRepAwarded, "deed_tarasque_reward_cultist_sg", "deed_tarasque_reward_cultist_pl"));
            }
                    
            // Requires exactly 1, the value OnCombatWin sets, and always rewards a count of one
            // kill.
            if (GameModel.CurrentContext.GetCustomVarValue(CustomType.tarasque_dead) == 1)
            {
                records.Add(GenerateMultiplierAwardedRecord(1, deedEffectParameters.tarasqueSlainRepMultiplier, "deed_tarasque_reward_killtarasque", "deed_tarasque_reward_killtarasque"));
            }

            return records;
        }
        
        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            var starRecords = new List<RunRecordEntry>();
            string descriptionTwo = NameUtil.NameFromKeyword("deed_tarasque_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string descriptionThree = NameUtil.NameFromKeyword("deed_tarasque_score_2")[LocalisationUtil.CurrentLanguageIndex];

            // The first star shows the objective text. The second and third are looked up by
            // keyword for the current language.
            starRecords.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.TwoStar, descriptionTwo, 0, 0f, 0, false, null, (int)type));
            starRecords.Add(new RunRecordEntry(RunRecordType.ThreeStar, descriptionThree, 0, 0f, 0, false, null, (int)type));

            return starRecords;
        }
    }
}
