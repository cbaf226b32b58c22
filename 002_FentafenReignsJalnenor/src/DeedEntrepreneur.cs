using System.Collections.Generic;
using UnityEngine.Assertions;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedEntrepreneur : DeedEffectModel {
        private DeedEntrepreneurParameters deedEffectParameters;
        public override ObjectiveType type => ObjectiveType.deed_entrepreneur;
        public override ObjectiveParameters Parameters => deedEffectParameters;

        public override string PopUp => deedEffectParameters.popUp;

        public override void Init() {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedEntrepreneurParameters;
        }

        public override void Apply() {
            GameModel.OnCustomValueSet += EffectTriggered;
        }
        
        public override void Remove() {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }
        
        /// <summary>
        /// Runs on every custom variable change but acts only when the entrepreneur money counter
        /// is set to a positive value.
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter) {
            if (uid != CustomType.CVDeedEntrepreneurMoney) {
                return;
            }

            // A reset to zero or a negative value must not award anything, so the bonus is
            // skipped.
            if (valueAfter <= 0) {
                return;
            }

            Scaffold.Services.Get<EffectOverlayViewModel>(false)
                    ?.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedEntrepreneur);
            
            // Builds an absolute outcome from current header values: health, money and population
            // each rise by moneyActionRepAwarded while military is passed through unchanged.
            int v1 = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            int v2 = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int v3 = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int v4 = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

            v1 += deedEffectParameters.moneyActionRepAwarded;
            v2 += deedEffectParameters.moneyActionRepAwarded;
            v3 += deedEffectParameters.moneyActionRepAwarded;
            
            // The shared deedActivationEffect array is overwritten on every trigger, so its four
            // slots must stay in health, money, population, military order.
            ConstantDataElements.deedActivationEffect[0].SetValue(v1);
            ConstantDataElements.deedActivationEffect[1].SetValue(v2);
            ConstantDataElements.deedActivationEffect[2].SetValue(v3);
            ConstantDataElements.deedActivationEffect[3].SetValue(v4);
            
            GameModel.IntegrateOutcomes(ConstantDataElements.deedActivationEffect);
        }
        
        public override List<RunRecordEntry> GetResults() {
            
            var records = new List<RunRecordEntry>();
            var moneyAnswersChosen = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDeedEntrepreneurMoney);
            var str = "";
            // Reputation scales with how many money answers were chosen, e.g. 3 answers at 10 each
            // give 30.
            var firstEntry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: str, Rep: moneyAnswersChosen * deedEffectParameters.moneyAnswerRepAwarded, 0f, 0, Theme : (int)type);
            records.Add(firstEntry);

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();

            var moneyAnswersChosen = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDeedEntrepreneurMoney);
            // With no money answers the objective text is shown instead of the singular or plural
            // count text.
            var moneyChoicesText = moneyAnswersChosen > 0 ? moneyAnswersChosen.GetTextForReward("deed_entrepreneur_score_sg", "deed_entrepreneur_score_pl") : ObjectiveString;
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: moneyChoicesText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: moneyChoicesText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: moneyChoicesText, Theme: (int)type));

            return result;
        }
    }
}
