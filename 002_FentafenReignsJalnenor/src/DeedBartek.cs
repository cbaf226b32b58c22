/*
 * Swaps the nonhuman and human parts of each header change, and rewards header rises that match
 * the bartek flag the player holds. ProcessUniqueDeedEffects does the swap, and
 * ProcessPostHeaderChangeEffects records qualifying rises into a dictionary of custom var changes
 * that GetResults later reads back as counts. EffectTriggered, hooked to custom value sets in
 * Apply and unhooked in Remove, fires OnEffectTriggered when either flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedBartek : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.deed_bartek; } }

        private DeedBartekParameters deedEffectParameters;
        public override ObjectiveParameters Parameters => deedEffectParameters;
        public override string PopUp => deedEffectParameters.popUp;

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedBartekParameters;
        }

        public override void Apply()
        {
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState)
        {

            int vigilanteValue = headerState.Values[HeaderType.nonhuman];
            int draconianValue = headerState.Values[HeaderType.human];
            
            // With both values at zero there is nothing to swap, so an unchanged copy of all four
            // values is returned instead of the input itself.
            if (vigilanteValue == 0 && draconianValue == 0)
                return new HeaderState
                {
                    Values =
                    {
                        [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman],
                        [HeaderType.human] = headerState.Values[HeaderType.human],
                        [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer],
                        [HeaderType.monster] = headerState.Values[HeaderType.monster]
                    }
                };
            
            // For example, nonhuman +8 and human -3 come out as nonhuman -3 and human +8; sorcerer
            // and monster pass through unchanged.
            int newDraconianValue = vigilanteValue;
            int newVigilanteValue = draconianValue;

            // A single nonzero side still swaps: nonhuman 0 and human +5 give nonhuman +5 and
            // human 0.
            return new HeaderState
            {
                Values =
                {
                    [HeaderType.nonhuman] = newVigilanteValue,
                    [HeaderType.human] = newDraconianValue,
                    [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer],
                    [HeaderType.monster] = headerState.Values[HeaderType.monster]
                }
            };
        }
        
        public override void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after, Dictionary<CustomType, int> postHeaderEffectChanges)
        {
            int jalnenorVigilante = GameModel.CurrentContext.GetCustomVarValue(CustomType.bartek_vigilante);
            int jalnenorMutant = GameModel.CurrentContext.GetCustomVarValue(CustomType.bartek_authority);

            // A rise is judged by comparing after with before on the human header, so a fall or no
            // change records nothing.
            if (jalnenorMutant > 0 && after.Values[HeaderType.human] > before.Values[HeaderType.human])
            {
                // The entry is set to 1 rather than added to, so one call gives at most 1 for each
                // key.
                postHeaderEffectChanges[CustomType.deedeffect_bartek_authority_count] = 1;
            }
            if (jalnenorVigilante > 0 && after.Values[HeaderType.nonhuman] > before.Values[HeaderType.nonhuman])
            {
                postHeaderEffectChanges[CustomType.deedeffect_bartek_vigilante_count] = 1;
            }
        }


        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Any set of either flag fires the event, including a set to the same or a lower
            // value, since the before and after values are not checked.
            if (uid == CustomType.bartek_vigilante || uid == CustomType.bartek_authority)
            {
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Each reward is gated twice: the matching flag must be above zero, and its count must
            // be above zero.
            bool isVigilante = GameModel.CurrentContext.GetCustomVarValue(CustomType.bartek_vigilante) > 0;
            if (isVigilante)
            {
                int vigilanteCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_bartek_vigilante_count);

                // The same key is passed for both singular and plural text.
                if (vigilanteCount > 0)
                    records.Add(GenerateRepAwardedRecord(vigilanteCount, deedEffectParameters.vigilanteRepAwarded, "deed_bartek_reward_vigilante", "deed_bartek_reward_vigilante"));
            }

            bool isMutant = GameModel.CurrentContext.GetCustomVarValue(CustomType.bartek_authority) > 0;

            if (isMutant)
            {
                int mutantCount = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_bartek_authority_count);

                if (mutantCount > 0)
                    records.Add(GenerateRepAwardedRecord(mutantCount, deedEffectParameters.draconianRepAwarded, "deed_bartek_reward_draconian", "deed_bartek_reward_draconian"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();


            // The second and third tiers show fixed localised objectives, looked up by keyword in
            // the current language and independent of any counts.
            string levelTwoObjective = NameUtil.NameFromKeyword("deed_bartek_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string levelThreeObjective = NameUtil.NameFromKeyword("deed_bartek_score_2")[LocalisationUtil.CurrentLanguageIndex];


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, levelTwoObjective, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, levelThreeObjective, 0, 0, 0, false, null, (int)type));
            return returnList;
        }
    }
}
