/*
 * While applied, this deed watches the entrepreneur money counter. Each time the counter is set to
 * a positive value, it plays a one-shot overlay effect and pushes reputation gains into three of
 * the four headers through the shared deed activation outcome array. Init has to run first so the
 * parameter block is loaded. Apply and Remove attach and detach the same handler on the
 * custom-value event. At run end the counter is read back to score reputation and to build the
 * star-rating text.
 */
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
            // Every other member reads this field, so Init has to run before Apply, the handler or
            // the result methods.
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedEntrepreneurParameters;
        }

        public override void Apply() {
            // Remove detaches this same handler, so an Apply without a matching Remove leaves it
            // reacting to every later custom value change.
            GameModel.OnCustomValueSet += EffectTriggered;
        }
        
        public override void Remove() {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }
        
        /// <summary>
        /// This runs for every custom variable that is set, so it filters to the money counter
        /// first. A set that leaves the counter at zero or below does nothing, even if the value
        /// changed.
        /// </summary>
        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter) {
            if (uid != CustomType.CVDeedEntrepreneurMoney) {
                return;
            }

            if (valueAfter <= 0) {
                return;
            }

            Scaffold.Services.Get<EffectOverlayViewModel>(false)
                    ?.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.DeedEntrepreneur);
            
            // The current header values are read and raised by the award, and monster is passed on
            // as it was. Example: human at 40 with moneyActionRepAwarded 5 puts 45 into slot 0.
            int humanValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            int nonhumanValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            int sorcererValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            int monsterValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

            humanValue += deedEffectParameters.moneyActionRepAwarded;
            nonhumanValue += deedEffectParameters.moneyActionRepAwarded;
            sorcererValue += deedEffectParameters.moneyActionRepAwarded;
            
            // The first four slots of the shared outcome array are overwritten in header order
            // human, nonhuman, sorcerer, monster before integration, so anything left from an
            // earlier trigger is replaced.
            ConstantDataElements.deedActivationEffect[0].SetValue(humanValue);
            ConstantDataElements.deedActivationEffect[1].SetValue(nonhumanValue);
            ConstantDataElements.deedActivationEffect[2].SetValue(sorcererValue);
            ConstantDataElements.deedActivationEffect[3].SetValue(monsterValue);
            
            GameModel.IntegrateOutcomes(ConstantDataElements.deedActivationEffect);
        }
        
        public override List<RunRecordEntry> GetResults() {
            
            var records = new List<RunRecordEntry>();
            var moneyAnswersChosen = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDeedEntrepreneurMoney);
            var recordText = "";
            // Reputation is the counter times moneyAnswerRepAwarded, for example 3 × 10 = 30. The
            // two positional values after Rep are fixed at zero.
            var firstEntry = new RunRecordEntry(RunRecordType.Deed, ObjectiveString: recordText, Rep: moneyAnswersChosen * deedEffectParameters.moneyAnswerRepAwarded, 0f, 0, Theme : (int)type);
            records.Add(firstEntry);

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();

            var moneyAnswersChosen = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVDeedEntrepreneurMoney);
            // A positive count picks singular or plural text through GetTextForReward, while zero
            // or a negative count falls back to the objective string. All three star records share
            // this text.
            var moneyChoicesText = moneyAnswersChosen > 0 ? moneyAnswersChosen.GetTextForReward("deed_entrepreneur_score_sg", "deed_entrepreneur_score_pl") : ObjectiveString;
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: moneyChoicesText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: moneyChoicesText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: moneyChoicesText, Theme: (int)type));

            return result;
        }
    }
}
