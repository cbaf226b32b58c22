using System.Collections.Generic;
using UnityEngine;
using ReignsCore.Runtime;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Objective that swaps the Animal and Business deltas and records meter rises tied to the
    /// vigilante or mutant choice.
    /// </summary>
    public class DeedBartek : DeedEffectModel
    {
        public override ObjectiveType type { get { return ObjectiveType.JalnenorDeedBartek; } }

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

            int vigilanteValue = headerState.Values[HeaderType.Animal];
            int draconianValue = headerState.Values[HeaderType.Business];
            
            // With both deltas zero, a copy of the input is returned unchanged, since the swap
            // would do nothing.
            if (vigilanteValue == 0 && draconianValue == 0)
                return new HeaderState
                {
                    Values =
                    {
                        [HeaderType.Animal] = headerState.Values[HeaderType.Animal],
                        [HeaderType.Business] = headerState.Values[HeaderType.Business],
                        [HeaderType.Supernatural] = headerState.Values[HeaderType.Supernatural],
                        [HeaderType.Monster] = headerState.Values[HeaderType.Monster]
                    }
                };
            
            // Swap: the Animal delta goes to Business and the Business delta goes to Animal.
            // Example: Animal +10 and Business −5 become Animal −5 and Business +10.
            int newDraconianValue = vigilanteValue;
            int newVigilanteValue = draconianValue;

            return new HeaderState
            {
                Values =
                {
                    [HeaderType.Animal] = newVigilanteValue,
                    [HeaderType.Business] = newDraconianValue,
                    [HeaderType.Supernatural] = headerState.Values[HeaderType.Supernatural],
                    [HeaderType.Monster] = headerState.Values[HeaderType.Monster]
                }
            };
        }
        
        public override void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after, Dictionary<CustomType, int> postHeaderEffectChanges)
        {
            int jalnenorVigilante = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.JALNENOR_VIGILANTE);
            int jalnenorMutant = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.JALNENOR_MUTANT);

            // Sets each flag to 1 rather than adding to it, so this pass reports at most one event
            // per flag. Only a strict rise counts.
            if (jalnenorMutant > 0 && after.Values[HeaderType.Business] > before.Values[HeaderType.Business])
            {
                postHeaderEffectChanges[(CustomType)ExplicitCustomType.SUPERNATURAL_INCREASED_BY_MUTANT] = 1;
            }
            if (jalnenorVigilante > 0 && after.Values[HeaderType.Animal] > before.Values[HeaderType.Animal])
            {
                postHeaderEffectChanges[(CustomType)ExplicitCustomType.MONSTER_INCREASED_BY_VIGILANTE] = 1;
            }
        }


        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // Only the two choice vars trigger feedback; their values are ignored.
            if (uid == (CustomType)ExplicitCustomType.BARTEK_CHOSE_VIGILANTE || uid == (CustomType)ExplicitCustomType.BARTEK_CHOSE_MUTANT)
            {
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> list = new List<RunRecordEntry>();

            // Each reward needs both its choice flag and a positive count. The two branches can
            // both add records.
            bool isVigilante = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.JALNENOR_VIGILANTE) > 0;
            if (isVigilante)
            {
                int vigilanteCount = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.MONSTER_INCREASED_BY_VIGILANTE);

                if (vigilanteCount > 0)
                    list.Add(GenerateRepAwardedRecord(vigilanteCount, deedEffectParameters.vigilanteRepAwarded, "deed_bartek_reward_vigilante", "deed_bartek_reward_vigilante"));
            }

            bool isMutant = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.JALNENOR_MUTANT) > 0;

            if (isMutant)
            {
                int mutantCount = GameModel.CurrentContext.GetCustomVarValue((CustomType)ExplicitCustomType.SUPERNATURAL_INCREASED_BY_MUTANT);

                if (mutantCount > 0)
                    list.Add(GenerateRepAwardedRecord(mutantCount, deedEffectParameters.draconianRepAwarded, "deed_bartek_reward_draconian", "deed_bartek_reward_draconian"));
            }

            return list;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> returnList = new List<RunRecordEntry>();


            string levelTwoObjective = NameUtil.NameFromKeyword("deed_bartek_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string levelThreeObjective = NameUtil.NameFromKeyword("deed_bartek_score_2")[LocalisationUtil.CurrentLanguageIndex];


            returnList.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.TwoStar, levelTwoObjective, 0, 0, 0, false, null, (int)type));
            returnList.Add(new RunRecordEntry(RunRecordType.ThreeStar, levelThreeObjective, 0, 0, 0, false, null, (int)type));
            return returnList;
        }
    }
}
