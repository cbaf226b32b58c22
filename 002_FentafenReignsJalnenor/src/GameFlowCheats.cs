/*
 * Designer asset for game-flow cheats such as skipping the splash screen, forcing onboarding or
 * the endgame, and triggering a chosen ending. Each getter returns a fixed off value rather than
 * the Inspector field.
 */
using System.Collections.Generic;
using System.Linq;
using Scaffold.Designer;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Game Flow Cheats", fileName = "GameFlowCheats")]
    public class GameFlowCheats : DesignerVariables
    {
        public override string Category => "Cheats";
        public override string Title => "Game Flow";

        [SerializeField]
        private bool skipSplashScreen = default;
        [SerializeField]
        private bool forceOnboarding = default;
        [SerializeField]
        private bool forceEndgame = default;
        [SerializeField]
        private bool triggerEnding = default;
        [SerializeField]
        private EndingType ending = default;
        [SerializeField]
        private List<int> debugNodeList = default;

        public bool SkipSplashScreen => false;
        public bool ForceOnboarding => false;
        public bool ForceEndgame => false;
        public bool TriggerEnding => false;

        public EndingType Ending => EndingType.None;
        /// <summary>
        /// Ending gives EndingType.None, and DebugNodeList gives an empty, non-null sequence that
        /// callers can iterate without a null check.
        /// </summary>
        public IEnumerable<int> DebugNodeList => Enumerable.Empty<int>();
    }
}
