/*
 * Designer asset for combat cheats that a designer creates from the Assets menu and that appears
 * under Cheats. Its getters hand out fixed values, with the one exception marked below.
 */
using Scaffold.Designer;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Combat Cheats", fileName = "CombatCheats")]
    public class CombatCheats : DesignerVariables
    {
        public override string Category => "Cheats";
        public override string Title => "Combat";

        [SerializeField]
        private bool m_OverrideRhythm = default;
        [SerializeField]
        private int m_Rhythm = default;
        [SerializeField]
        private bool m_PreventDamage = default;
        [SerializeField]
        private bool m_OverrideUpgrades = default;
        [SerializeField]
        private int m_NumWins = default;
        [SerializeField]
        private BearerType m_SandboxBearer = BearerType.anyone;

        /// <summary>
        /// These three getters return constants whatever the asset holds. OverrideRhythm is an int
        /// fixed at -1, although the stored toggle m_OverrideRhythm is a bool and m_Rhythm is kept
        /// separately. NumWins is also -1, and PreventDamage is false.
        /// </summary>
        public int OverrideRhythm => -1;
        public bool PreventDamage => false;
        public int NumWins => -1;
        /// <summary>
        /// The only combat value read from the asset; it is BearerType.anyone unless changed in the
        /// Inspector.
        /// </summary>
        public BearerType SandboxBearer => m_SandboxBearer;
    }
}
