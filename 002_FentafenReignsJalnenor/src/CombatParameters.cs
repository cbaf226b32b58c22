/*
 * Holds combat tuning numbers, grouped under Inspector headers: tick counts, durations, damage
 * amounts, health amounts and probabilities. The attributes only shape how the Unity Inspector
 * edits these values.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class CombatParameters {
        /// <summary>
        /// Min stops the Inspector from taking values below 0, and Range shows a 0 to 1 slider;
        /// neither attribute stops code from writing other values.
        /// </summary>
        [Header("General")] [Tooltip("The number of ticks between monster attack patterns.")] [Min(0)] public int PostAttackPause = 2;
        [Header("Signs")] [Range(0f,1f)] public float AxiiSpeed = 0.75f;
        /// <summary>
        /// StunnedDuration, FireBreathDamage, CrowDamage and PoisonDebuffDuration have no Min, so
        /// the Inspector accepts negative values for them.
        /// </summary>
        [Header("Misc")] public int StunnedDuration = 2;
        public int FireBreathDamage = 2;
        [Header("Potions")] [Range(0f, 1f)] public float PotionProbability = 0.1f;
        [Min(0)] public int Potion0Health = 1;
        [Min(0)] public int Potion2Health = 2;
        [Header("Criticals")] [Range(0f,1f)] public float Critical1Probability = 0.1f;
        [Min(0)] public int Critical1Damage = 2;
        [Range(0f,1f)] public float Critical2Probability = 0.2f;
        [Min(0)] public int Critical2Damage = 2;
        [Header("Finishers")] [Min(0)] public int Finisher1Damage = 2;
        [Min(0)] public int Finisher2Damage = 3;
        [Header("Knight")] [Range(0f,1f)] public float KnightShieldProbability = 0.2f;
        [Min(0)] public int KnightShieldDuration = 2;
        [Header("Flying Attacks (Dragon / Harpy)")] [Range(0f,1f)] public float FlyingAttackProbability = 0.1f;
        [Header("Charge Attacks (Wereboar / Chort)")] [Range(0f, 1f)] public float ChargeProbability = 0.1f;
        [Header("Crow Attacks (Leshen)")] [Range(0f,1f)] public float CrowProbability = 0.05f;
        public int CrowDamage = 1;
        [Header("Poison Drop Attacks")] public int PoisonDebuffDuration = 2;
    }
}
