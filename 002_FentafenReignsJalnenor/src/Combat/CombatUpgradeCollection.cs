/*
 * An asset that lists combat upgrades in inspector order and exposes them only as a count and an
 * enumeration.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [CreateAssetMenu(menuName = "Reigns/Combat/Upgrade Collection")]
    public class CombatUpgradeCollection : ScriptableObject
    {
        [SerializeField] private List<CombatUpgrade> m_Upgrades = new();

        public int Count => m_Upgrades.Count;
        public IEnumerable<CombatUpgrade> All => m_Upgrades;
    }
}
