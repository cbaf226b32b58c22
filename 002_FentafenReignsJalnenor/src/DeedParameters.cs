/*
 * Declares serializable per-deed parameter sets, each of which extends ObjectiveParameters with
 * its own reward amounts and multipliers. It also declares a component that holds three
 * designer-variable references and exposes them through read-only properties. The component
 * registers itself with Scaffold.Services in Awake and unregisters in OnDestroy.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// None of these deed fields has an initializer, so a new instance starts with every int at 0
    /// and every float at 0 until serialized data sets them.
    /// </summary>
    [Serializable] public class DeedElfChefParameters : ObjectiveParameters {
        public int wellFedRepAwarded;
        public float newFoodRepMultiplier;
        public float elfChefRepMultiplier;
    }
    [Serializable] public class DeedComedyParameters : ObjectiveParameters {
        public float jokeRepMultiplier;
        public int gravityRepAwarded;
    }
    [Serializable] public class DeedTragedyParameters : ObjectiveParameters {
        public float tragedyRepMultiplier;
        public int lightenedRepAwarded;
    }
    [Serializable] public class DeedWanderlustParameters : ObjectiveParameters {
        public float gallopRepMultiplier;
        public float foolRepMultiplier;
        public float portalRepMultiplier;
        public int pesterRepAwarded;
    }
    [Serializable] public class DeedWildParameters : ObjectiveParameters {
        public int proDryadRepAwarded;
        public int druidFriendRepAwarded;
        public float dryadRecruitRepMultiplier;
        public float antiDryadRepMultiplier;
    }
    [Serializable] public class DeedAvariceParameters : ObjectiveParameters {
        public float greedyRepMultiplier;
        public int selflessnessRepAwarded;
        public int plusAnswerRepIncrement;
    }

    [Serializable] public class DeedTearjerkerParameters : ObjectiveParameters {
        public int romancedRepAwarded;
        public float weddingRepMultiplier;
    }
    [Serializable] public class DeedViolenceParameters : ObjectiveParameters {
        public float violenceRepMultiplier;
        public int peacefulRepAwarded;
    }
    [Serializable] public class DeedCourageParameters : ObjectiveParameters {
        public float courageRepMultiplier;
        public int coweredRepAwarded;
    }
    
    [Serializable] public class DeedBearersParameters : ObjectiveParameters {
        public float highFiveRepMultiplier;
        public int cardRepIncrement;
    }
    [Serializable] public class DeedDishonourParameters : ObjectiveParameters {
        public float shadyRepMultiplier;
        public int honestyRepAwarded;
    }
    [Serializable] public class DeedMinigamesParameters : ObjectiveParameters {
        public float duelsRepMultiplier;
    }
    
    /// <summary>
    /// Adds no fields, so it holds exactly what ObjectiveParameters holds.
    /// </summary>
    [Serializable] public class DeedDeedsParameters : ObjectiveParameters {}
    [Serializable] public class DeedMortalParameters : ObjectiveParameters { public int daysRepAwarded; }

    public class DesignerVarsComponent : MonoBehaviour
    {
        [SerializeField] private NarrativeBalance m_NarrativeBalance;
        /// <summary>
        /// Refers to a GameFeel asset assigned in the Inspector; if none is assigned, the GameFeel
        /// property returns null.
        /// </summary>
        [SerializeField] private GameFeel m_GameFeel;
        [SerializeField] private DeedEffectParameters m_DeedEffectParameters;

        public NarrativeBalance NarrativeBalance => m_NarrativeBalance;
        public GameFeel GameFeel => m_GameFeel;
        public DeedEffectParameters DeedEffectParameters => m_DeedEffectParameters;

        /// <summary>
        /// Registration lasts from Awake to OnDestroy, which matches this component's lifetime;
        /// Unity calls both only for objects that become active, and Unregister names the
        /// DesignerVarsComponent type explicitly.
        /// </summary>
        protected void Awake() { Scaffold.Services.Register(this); }
        protected void OnDestroy() { Scaffold.Services.Unregister<DesignerVarsComponent>(this); }
    }
}
