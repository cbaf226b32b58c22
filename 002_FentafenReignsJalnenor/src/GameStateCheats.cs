/*
 * Designer asset holding game-state cheats: god mode, unlocks, maximum deed ratings, combat and
 * day counts, and compendium visibility. It is grouped under Cheats, and each getter returns false
 * or 0 regardless of the stored field.
 */
using Scaffold.Designer;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Game State Cheats", fileName = "GameStateCheats")]
    public class GameStateCheats : DesignerVariables
    {
        public override string Category => "Cheats";
        public override string Title => "Game State";

        [SerializeField]
        private bool godMode = default;
        [SerializeField]
        private bool unlockAllDeaths = default;
        [SerializeField]
        private bool unlockAllBearers = default;
        [SerializeField]
        private bool unlockAllDeeds = default;
        [SerializeField]
        private bool maxRatingAllDeeds = default;
        [SerializeField]
        private int setCombatsWon = default;
        [SerializeField]
        private int setDaysSurvived = default;
        [SerializeField]
        private bool showAllCompendiumItems = default;


        public bool GodMode => false;

        public bool UnlockAllDeaths => false;
        public bool UnlockAllBearers => false;

        public bool UnlockAllDeeds => false;
        public bool MaxRatingAllDeeds => false;

        /// <summary>
        /// Both counters return 0, the same as the int fields' default, so an untouched asset and
        /// an edited one read identically here.
        /// </summary>
        public int SetCombatsWon => 0;
        public int SetDaysSurvived => 0;

        public bool ShowAllCompendiumItems => false;
    }
}
