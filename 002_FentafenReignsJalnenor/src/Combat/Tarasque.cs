/*
 * A monster that may breathe poison on a tick and then rests. After the base tick, a countdown
 * blocks new attempts. When the countdown is zero, a random roll against the serialized
 * probability decides whether to ask the card event manager for the poison breath and its effect.
 */
using Scaffold;
using UnityEngine;
using DG.Tweening;
using Scaffold.Audio;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    //==================================================================================================================
    public class Tarasque : Monster
    {
        // Serlialized 
        
        #region Properties 

        //--------------------
        [SerializeField] private float m_PoisonBreathProbability;
        [SerializeField] private int m_PoisonBreathDuration = 2;
        [SerializeField] GameObject m_PoisonBreathVfx;

        #endregion


        // Private 
        
        #region Properties 

        //--------------------
        int m_Countdown = 0;

        #endregion

        #region Methods 

        //-------------------------------------------------------------------------------------------------------------- 
        public override void Init(CombatView view, HealthView healthView)
        {
            base.Init(view, healthView);

            // Starts with no cooldown, so the first tick can already roll.
            m_Countdown = 0;
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public override void Tick()
        {
            base.Tick();

            // After a breath sets 5, the next four ticks return here and the fifth can roll again.
            m_Countdown = Mathf.Max(0, m_Countdown - 1);
            if (m_Countdown > 0)
            {
                return;
            }

            // A probability of 0 never triggers, since Random.value is never below 0.
            if (Random.value < m_PoisonBreathProbability)
            {
                StartPoisonBreath();
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void StartPoisonBreath()
        {
            CardsEventManager.PoisonBreath();
            CardsEventManager.SpawnVFX(m_PoisonBreathVfx, null, m_PoisonBreathDuration, false);
            // The base Tick still runs during this rest, so burning continues regardless.
            m_Countdown = 5;
        }

        #endregion
    }
}
