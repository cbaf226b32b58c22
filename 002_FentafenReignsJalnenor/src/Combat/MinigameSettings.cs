/*
 * An asset holding one combat minigame's setup: the two fighters, each side's maximum health,
 * rhythm values, difficulty, the cards each side can use, and signs with their spawn chance. All
 * fields are public and edited in the inspector.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    [CreateAssetMenu(menuName = "Reigns/Combat/Minigame Settings")]
    public class MinigameSettings : ScriptableObject
    {
        public string Description = null!;
        public BearerType Id = default;
        public MinigameBoardBackground BoardBackground = default;
        public MinigameBackground Background = default;
        public Jalnenor Jalnenor = null!;
        /// <summary>
        /// Health and rhythm values default to 0 and are not checked here.
        /// </summary>
        public int MaxJalnenorHealth = default;
        public Monster Monster = null!;
        public int MaxMonsterHealth = default;
        public int StartingRhythm = default;
        public int FasterRhythm = default;
        public bool PlayerIsDandelion = default;
        public MinigameDifficulty Difficulty = MinigameDifficulty.Medium;
        public List<CombatAttackSettings> MonsterAttacks = new();
        public List<MonsterCard> MonsterSpecialCards = new();
        /// <summary>
        /// Keeps data saved under the old JalnenorAttacks name.
        /// </summary>
        [FormerlySerializedAs("JalnenorAttacks")]
        public List<JalnenorCard> JalnenorCards = new();
        /// <summary>
        /// A probability that defaults to 0.1; nothing here restricts its range.
        /// </summary>
        public float SignsSpawnProbability = 0.1f;
        public List<MinigameSign> Signs = new();
    }
}
