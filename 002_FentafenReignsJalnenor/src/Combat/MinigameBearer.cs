/*
 * Holds the health, the hurt reaction and the service links shared by the monster types derived
 * from it. A subclass calls Init with the combat view and an optional health view, then sets
 * health; the first SetHealth call also fixes the maximum. Damage arrives through
 * CardsEventManager_LosingHealth, which clamps health, starts the hurt coroutine for positive
 * amounts, refreshes the bar and ends combat at zero. Update pushes current health to the health
 * view every frame. HalfTick and Tick are empty hooks that subclasses override.
 */
using Scaffold;
using UnityEngine;
using DG.Tweening;
using Scaffold.Audio;
using System.Collections;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    //==================================================================================================================
    public abstract class MinigameBearer : MonoBehaviour
    {
        #region Serlialized 

        //-------------------- 
        [SerializeField] private GameObject m_Dolly;
        /// <summary>
        /// Hurt_Coroutine shakes this object's transform, and subclasses reach it through the
        /// Shaker property.
        /// </summary>
        [SerializeField] private GameObject m_Shaker;
        /// <summary>
        /// m_Eyes and m_EyesHurt are switched as a pair: the normal eyes are on while idle and the
        /// hurt eyes are on during the hurt reaction.
        /// </summary>
        [SerializeField] private GameObject m_Eyes;
        [SerializeField] private GameObject m_EyesHurt;
        /// <summary>
        /// Init replaces this when it is given a non-null health view.
        /// </summary>
        [SerializeField] private HealthView m_HealthView;

        #endregion

        #region Non-serlialized 

        //-------------------- Dependencies 
        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();
        private ServiceRef<MinigameCardsEventManager> m_CardsEventManager = new ServiceRef<MinigameCardsEventManager>();
        private ServiceRef<CardManager> m_CardManager = new ServiceRef<CardManager>();
        private ServiceRef<MinigameUpgradeManager> m_UpgradeManager = new ServiceRef<MinigameUpgradeManager>();
        private ServiceRef<SpeechManager> m_SpeechManager = new ServiceRef<SpeechManager>();

        //-------------------- Data 
        private CombatView m_View = null;
        /// <summary>
        /// Stays 0 until the first SetHealth call, which then fixes it as the ceiling for every
        /// later clamp.
        /// </summary>
        private int m_MaxHealth = 0;
        private int m_CurrentHealth = 0;
        /// <summary>
        /// Captured in Init from the local position at that moment and exposed to subclasses as
        /// StartingPosition.
        /// </summary>
        private Vector3 m_StartingPosition = Vector3.zero;
        /// <summary>
        /// True while Hurt_Coroutine runs, so overlapping hits do not stack time freezes or shakes.
        /// </summary>
        private bool m_ProcessingHurtCoroutine = false;

        #endregion


        // Mono Methods 

        #region Methods 

        //-------------------------------------------------------------------------------------------------------------- 
        protected virtual void Start()
        {

        }

        //-------------------------------------------------------------------------------------------------------------- 
        protected virtual void OnDestroy()
        {
        }

        //-------------------------------------------------------------------------------------------------------------- 
        protected virtual void Update()
        {
            // Pushes health every frame, so the bar follows m_CurrentHealth even when it changes
            // without a call to UpdateHealthBar.
            m_HealthView.Ref()?.SetHealth(m_CurrentHealth);
        }

        #endregion


        // Public  

        #region Properties 

        public int MaxHealth { get { return m_MaxHealth; } }
        public int CurrentHealth { get { return m_CurrentHealth; } }

        #endregion

        #region Public methods 

        //-------------------------------------------------------------------------------------------------------------- 
        public void SetHealth(int value)
        {
            // On the first call no maximum exists yet, so the value becomes the maximum. For
            // example, SetHealth(10) sets max and current to 10; a later SetHealth(12) is clamped
            // to 10, and SetHealth(-3) gives 0.
            if (m_MaxHealth <= 0)
            {
                m_MaxHealth = value;
                m_HealthView.Init(m_MaxHealth);
            }
            m_CurrentHealth = Mathf.Clamp(value, 0, m_MaxHealth);
            UpdateHealthBar();
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public virtual void Init(CombatView view, HealthView healthView)
        {
            m_View = view;
            // A null argument keeps the health view assigned in the inspector.
            if (healthView != null)
            {
                m_HealthView = healthView;
            }
            PlayHealthBarInitAnimation();

            m_Eyes.Ref()?.SetActive(true);
            m_EyesHurt.Ref()?.SetActive(false);
            m_StartingPosition = transform.localPosition;
            //---
            m_SpeechManager.Ref?.Speak("FIGHT ME, JALNENOR! FIGHT ME AND DIE!", MinigameManager.Settings.Id);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public virtual void HalfTick()
        {
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public virtual void Tick()
        {
        }

        #endregion


        // Protected 

        #region Properties 

        //--------------------
        protected MinigameManager MinigameManager { get { return m_MinigameManager.Ref; } }
        protected MinigameCardsEventManager CardsEventManager { get { return m_CardsEventManager.Ref; } }
        protected CardManager CardManager { get { return m_CardManager.Ref; } }
        protected MinigameUpgradeManager UpgradeManager { get { return m_UpgradeManager.Ref; } }
        protected CombatView View { get { return m_View; } }
        protected GameObject Dolly { get { return m_Dolly; } }
        protected GameObject Shaker { get { return m_Shaker; } }
        protected Vector3 StartingPosition { get { return m_StartingPosition; } }

        #endregion

        #region Methods

        //-------------------------------------------------------------------------------------------------------------- 
        protected virtual void CardsEventManager_LosingHealth(int value)
        {
            // A negative value raises health, still capped at the maximum. With max 10 and current
            // 3, a value of 5 gives 0 and a value of -4 gives 7.
            m_CurrentHealth = Mathf.Clamp(m_CurrentHealth - value, 0, m_MaxHealth);

            // Only real damage plays the hurt reaction; zero or negative amounts just refresh the
            // bar.
            if (value > 0)
            {
                StartCoroutine(Hurt_Coroutine());
            }

            UpdateHealthBar();

            if (m_CurrentHealth <= 0)
            {
                MinigameManager.EndCombat();
            }
        }

        #endregion


        // Private 

        #region Methods 

        //-------------------------------------------------------------------------------------------------------------- 
        private void PlayHealthBarInitAnimation()
        {
            m_HealthView.SetHealth(m_MaxHealth);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void UpdateHealthBar()
        {
            m_HealthView.Ref().SetHealth(m_CurrentHealth);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        protected IEnumerator Hurt_Coroutine(bool hitStun = true)
        {
            // A hit during a running reaction still changes health in the caller but adds no
            // second freeze or shake.
            if (m_ProcessingHurtCoroutine)
            {
                yield break;
            }

            m_ProcessingHurtCoroutine = true;

            if (hitStun)
            {
                float oldTimeScale = Time.timeScale;
                // With timeScale at 0 the pause has to use a realtime wait; a scaled wait would
                // never finish while time is stopped.
                Time.timeScale = 0;
                yield return new WaitForSecondsRealtime(0.15f);
                // Falls back to 1 if time was already frozen, because the scaled WaitForSeconds
                // below would otherwise never end.
                Time.timeScale = oldTimeScale > 0 ? oldTimeScale : 1;
            }

            m_Eyes.Ref()?.SetActive(false);
            m_EyesHurt.Ref()?.SetActive(true);

            // The shake lasts one and a half ticks while the hurt eyes stay for one tick, so the
            // eyes return before the shake settles.
            float shakeTime = MinigameManager.FractionOfTickToSeconds(1.5f);
            Vector3 strength = new Vector3(15.0f, 15.0f, 0);
            int vibrato = 10;
            float randomness = 90.0f;
            // Shakes in X and Y only, by 15 units each, without snapping and fading out toward the
            // end.
            m_Shaker.transform.DOShakePosition(shakeTime, strength, vibrato, randomness, false, true);
            yield return new WaitForSeconds(MinigameManager.FractionOfTickToSeconds(1.0f));

            m_Eyes.Ref()?.SetActive(true);
            m_EyesHurt.Ref()?.SetActive(false);

            m_ProcessingHurtCoroutine = false;
        }

        #endregion
    }
}
