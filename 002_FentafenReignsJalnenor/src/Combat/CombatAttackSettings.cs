/*
 * An asset, created from the editor menu, that pairs a minigame card with a damage value, a
 * half-tick reaction flag and a list of attack patterns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [CreateAssetMenu(menuName = "Reigns/Combat/Attack Settings")]
    public class CombatAttackSettings : ScriptableObject
    {
        public MinigameCard Card => m_Card;
        public int Damage => m_Damage;
        public bool ReactToHalfTick => m_ReactToHalfTick;

        [SerializeField] private MinigameCard m_Card = null!;
        [SerializeField] private int m_Damage = 1;
        [SerializeField] private CombatAttackPattern[] m_AttackPatterns = new CombatAttackPattern[0];
        [SerializeField] private bool m_ReactToHalfTick = false;


        public int NumAttackPatterns => m_AttackPatterns.Length;

        public IEnumerable<CombatAttackPattern> AttackPatterns => m_AttackPatterns;

        /// <summary>
        /// ElementAtOrDefault returns null instead of throwing when patternID is negative or past
        /// the end, so callers must check the result.
        /// </summary>
        public CombatAttackPattern GetAttackPattern(int patternID) => m_AttackPatterns.ElementAtOrDefault(patternID);
    }
}
