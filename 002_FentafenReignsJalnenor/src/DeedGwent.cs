/*
 * This deed scales header changes while any header sits outside the designer-defined middle band,
 * and it counts choices that carry a header across that band's edges. Apply zeroes the edge
 * counter. ProcessNormaliseDeedEffects returns a scaled copy of the change state, or null when no
 * scaling applies. ProcessPostHeaderChangeEffects compares each header before and after a change
 * and writes into the dictionary it is handed. At run end both the edge counter and the gambling
 * counter feed reputation and star text. The thresholds are read from the designer variables
 * service on each check.
 */
using System.Collections.Generic;
using System.Linq;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedGwent : DeedEffectModel {
        

        private DeedGwentParameters m_DeedEffectParameters;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        public override ObjectiveType type => ObjectiveType.deed_gwent;
        public override ObjectiveParameters Parameters => m_DeedEffectParameters;
        public override string PopUp => m_DeedEffectParameters.popUp;
        public override void Init() {
            m_DeedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedGwentParameters;
        }

        public override void Apply() {
            // Resetting here means edge crossings are counted only from the moment the deed is
            // applied.
            GameModel.CurrentContext.SetCustomVarValue(CustomType.deedeffect_lifeontheedge, 0);
        }

        /// <summary>
        /// The test is strictly below the low threshold, so a value equal to it counts as middle.
        /// </summary>
        private bool HeaderInLowRange(int headerVal) {
            var narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
            return headerVal < narrativeBalance.HeaderValueLowThreshold;
        }

        /// <summary>
        /// The test is strictly above the high threshold, so a value equal to it counts as middle.
        /// </summary>
        private bool HeaderInHighRange(int headerVal) {
            var narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
            return headerVal > narrativeBalance.HeaderValueHighThreshold;
        }
        
        public override void Remove() { }

        /// <summary>
        /// This returns true when a header moves into an extreme band it was not in: from middle to
        /// low or high, or straight from one extreme to the other. Staying low, staying high or
        /// returning to the middle gives false. With thresholds 20 and 80, 50 to 85 and 10 to 90
        /// are true, while 85 to 95 and 15 to 50 are false.
        /// </summary>
        private bool CheckLifeOnTheEdge(int before, int after) {
            var beforeInLowRange = HeaderInLowRange(before);
            var beforeInHighRange = HeaderInHighRange(before);

            if (!beforeInLowRange && !beforeInHighRange) {
                if (HeaderInLowRange(after) || HeaderInHighRange(after)) {
                    //We went from mid to high or low.
                    return true;
                }
            }
            else if (beforeInLowRange) {
                if (HeaderInHighRange(after)) {
                    return true;
                }
            } else if (beforeInHighRange) {
                if (HeaderInLowRange(after)) {
                    return true;
                }
            }

            return false;
        }

        public override HeaderState ProcessNormaliseDeedEffects(HeaderState headerState) {

            // The decision reads the live header values from the current context, not the changes
            // passed in.
            var humanValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.human);
            var nonhumanValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.nonhuman);
            var sorcererValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.sorcerer);
            var monsterValue = GameModel.CurrentContext.GetHeaderValue(HeaderType.monster);

            var wantsToDoubleNext = HeaderInLowRange(humanValue) || HeaderInLowRange(nonhumanValue) || HeaderInLowRange(sorcererValue) || HeaderInLowRange(monsterValue);
            var wantsToDoubleAfter = HeaderInHighRange(humanValue) || HeaderInHighRange(nonhumanValue) || HeaderInHighRange(sorcererValue) || HeaderInHighRange(monsterValue);

            // The low and high checks lead to the same result, so any single header outside the
            // middle band is enough.
            var doubleEffectOnHeader = wantsToDoubleAfter || wantsToDoubleNext;

            if (doubleEffectOnHeader) {
                
                // Every header change is multiplied by baseMultiplier and rounded with
                // Mathf.RoundToInt, which sends halves to the even integer. A change of 5 at 1.5
                // gives 7.5, which becomes 8, and -3 gives -4.5, which becomes -4.
                return new HeaderState {
                    Values = {
                        [HeaderType.human] = Mathf.RoundToInt(headerState.Values[HeaderType.human] * m_DeedEffectParameters.baseMultiplier),
                        [HeaderType.nonhuman]  = Mathf.RoundToInt(headerState.Values[HeaderType.nonhuman] * m_DeedEffectParameters.baseMultiplier),
                        [HeaderType.sorcerer] = Mathf.RoundToInt(headerState.Values[HeaderType.sorcerer] * m_DeedEffectParameters.baseMultiplier),
                        [HeaderType.monster]   = Mathf.RoundToInt(headerState.Values[HeaderType.monster] * m_DeedEffectParameters.baseMultiplier)
                    }
                };
            }

            // Null, not a copy, is returned when every header is in the middle band.
            return null;
        }

        public override void ProcessPostHeaderChangeEffects(HeaderState before, HeaderState after, Dictionary<CustomType, int> postHeaderEffectChanges) {
            // All four headers are checked against the same thresholds, and only whether any of
            // them crossed matters.
            var health   = CheckLifeOnTheEdge(before.Values[HeaderType.human], after.Values[HeaderType.human]);
            var money    = CheckLifeOnTheEdge(before.Values[HeaderType.nonhuman], after.Values[HeaderType.nonhuman]);
            var pop      = CheckLifeOnTheEdge(before.Values[HeaderType.sorcerer], after.Values[HeaderType.sorcerer]);
            var military = CheckLifeOnTheEdge(before.Values[HeaderType.monster], after.Values[HeaderType.monster]);

            if (health || money || pop || military) {
                // The entry is set to 1 rather than added to, so one call records at most one
                // crossing however many headers crossed.
                postHeaderEffectChanges[CustomType.deedeffect_lifeontheedge] = 1;
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults() {
            var records = new List<RunRecordEntry>();
            
            var nRolledOnce = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGamblingRolledOnce);
            // The gambling counter becomes a multiplier entry, and the edge crossings become flat
            // reputation.
            if (nRolledOnce > 0) {
                records.Add(GenerateMultiplierAwardedRecord(nRolledOnce, m_DeedEffectParameters.gambledRepMultiplier, "deed_gwent_reward_games_sg", "deed_gwent_reward_games_pl"));
            }

            var nOnTheEdge = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_lifeontheedge);
            if (nOnTheEdge > 0) {
                records.Add(GenerateRepAwardedRecord(nOnTheEdge, m_DeedEffectParameters.edgeRepAwarded, "deed_gwent_reward_ontheedge_sg", "deed_gwent_reward_ontheedge_pl"));
            }
            
            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords() {
            var result = new List<RunRecordEntry>();
            
            var nRolledOnce = GameModel.CurrentContext.GetCustomVarValue(CustomType.CVGamblingRolledOnce);
            var nOnTheEdge = GameModel.CurrentContext.GetCustomVarValue(CustomType.deedeffect_lifeontheedge);
            // The star text counts gambles and edge crossings together, so 2 rolls and 3 crossings
            // read as 5. A total of zero falls back to the objective string.
            var sumGambling = nRolledOnce + nOnTheEdge;
            
            var starText = sumGambling > 0 ? sumGambling.GetTextForReward("deed_gwent_score_sg", "deed_gwent_score_pl") : ObjectiveString;
            
            result.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString: starText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.TwoStar, ObjectiveString: starText, Theme: (int)type));
            result.Add(new RunRecordEntry(RunRecordType.ThreeStar, ObjectiveString: starText, Theme: (int)type));
            
            return result;
        }
    }
}
