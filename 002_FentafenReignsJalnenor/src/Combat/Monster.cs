/*
 * Adds card-driven status effects to the basic combat opponent: burning from a strong Igni, the
 * Axii visuals and sounds, and the finisher rule. Init runs the base setup, subscribes to the card
 * and minigame-ending events, sets health from the minigame settings and starts the spawn
 * coroutine; OnDestroy removes the same subscriptions. Each Tick counts the burn timer down and
 * deals damage on even counts through the card event manager's MonsterLosingHealth. Update keeps
 * the fire and Axii visuals in step with that timer and the minigame's Axii flag.
 */
using Scaffold;
using UnityEngine;
using DG.Tweening;
using Scaffold.Audio;
using System.Collections;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    //==================================================================================================================
    public class Monster: MinigameBearer
    {
        #region Serlialized 
        
        //-------------------- 
        [SerializeField] GameObject m_AxiiVfx;
        [SerializeField] GameObject m_AxiiStartVfx;
        [SerializeField] SoundEffect m_AxiiStartSfx;
        [SerializeField] SoundEffect m_AxiiLoopSfx;
        [SerializeField] SoundEffect m_AxiiEndSfx;
        [SerializeField] GameObject m_OnFireVfx;

        #endregion

        #region Non-serlialized 
        
        //-------------------- Dependencies 
        private ServiceRef<ISfxManager> m_SfxManager = new ServiceRef<ISfxManager>();

        //-------------------- Data 
        private int m_IsOnFire = 0;
        /// <summary>
        /// Voice id that the sound manager returns for the Axii loop, kept so the loop can be
        /// stopped later. It is -1 when no sound manager was found.
        /// </summary>
        private int m_AxiiLoopVoice = 0;

        #endregion


        // Mono Methods 
        
        #region Methods 
        
        //-------------------------------------------------------------------------------------------------------------- 
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes under the same conditions that Init used to subscribe.
            if (CardsEventManager != null)
            {
                CardsEventManager.IgniEvent -= CardsEventManager_Igni;
                CardsEventManager.AxiiEvent -= CardsEventManager_Axii;
                CardsEventManager.AxiiEndedEvent -= CardsEventManager_AxiiEnded;
                CardsEventManager.MonsterLosingHealthEvent -= CardsEventManager_LosingHealth;
            }
            if (MinigameManager != null)
            {
                MinigameManager.Ending -= MinigameManager_Ending;
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        protected override void Update()
        {
            base.Update();

            m_OnFireVfx.SetActive(m_IsOnFire > 0);
            m_AxiiVfx.SetActive(MinigameManager.HasAxii);
        }

        #endregion


        // Public 
        
        #region Properties 

        //-------------------------------------------------------------------------------------------------------------- 
        public bool IsPowerful
        {
            get
            {
                // Relies on the enum order: NightReaver and every difficulty after it count as
                // powerful.
                return MinigameManager.Settings.Difficulty >= MinigameDifficulty.NightReaver;
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public virtual bool CanBeHurt
        {
            get { return true; }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public bool CanBeFinished
        {
            get
            {
                int finisherLevel = UpgradeManager.GetUpgradeLevel(UpgradeTypes.Finisher);
                bool isPowerful = IsPowerful;
                // A level of 0 already counts as the first finisher, and a level of 1 or more as
                // the second.
                bool haveFinisher1 = finisherLevel >= 0;
                bool haveFinisher2 = finisherLevel >= 1;

                if (!haveFinisher1)
                {
                    return false;
                }
                // A powerful monster can only be finished with the second finisher.
                if (isPowerful && !haveFinisher2)
                {
                    return false;
                }

                // For example, the second finisher with Finisher2Damage 5 returns true against 4
                // health and false against 6.
                int finisherDamage = haveFinisher2 ? 
                    MinigameManager.Parameters.Finisher2Damage 
                    : MinigameManager.Parameters.Finisher1Damage;
                return finisherDamage >= CurrentHealth;
            }
        }

        #endregion

        #region Methods 

        //-------------------------------------------------------------------------------------------------------------- 
        public override void Init(CombatView view, HealthView healthView)
        {
            base.Init(view, healthView);

            if (CardsEventManager != null)
            {
                CardsEventManager.IgniEvent += CardsEventManager_Igni;
                CardsEventManager.AxiiEvent += CardsEventManager_Axii;
                CardsEventManager.AxiiEndedEvent += CardsEventManager_AxiiEnded;
                CardsEventManager.MonsterLosingHealthEvent += CardsEventManager_LosingHealth;
            }
            if (MinigameManager != null)
            {
                MinigameManager.Ending += MinigameManager_Ending;
            }

            // Runs after base.Init, so this first SetHealth fixes the maximum from the settings.
            SetHealth(MinigameManager.Settings.MaxMonsterHealth);

            StartCoroutine(Spawn_Coroutine());
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public override void Tick()
        {
            base.Tick();

            if (m_IsOnFire > 0)
            {
                // Damage comes on even counts, checked before the decrement. Starting from 5, the
                // counts 5, 4, 3, 2, 1 deal damage at 4 and 2, so one Igni costs 2 health over
                // five ticks.
                if (m_IsOnFire % 2 == 0)
                {
                    CardsEventManager.MonsterLosingHealth(1);
                }
            }
            // The counter keeps falling below 0 while not burning; a new Igni resets it to 5, and
            // Update shows fire only above 0.
            m_IsOnFire--;
        }

        #endregion


        // Private 
        
        #region Methods 
        
        //-------------------------------------------------------------------------------------------------------------- 
        private IEnumerator Spawn_Coroutine()
        {
            yield break;
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void CardsEventManager_Igni(int columnID, int level)
        {
            if (level >= 2)
            {
                m_IsOnFire = 5;
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void CardsEventManager_Axii(int level)
        {
            m_SfxManager.Ref?.Play(m_AxiiStartSfx);
            // Falls back to -1 when the sound manager is missing.
            m_AxiiLoopVoice = m_SfxManager.Ref?.Play(m_AxiiLoopSfx) ?? -1;

            if (m_AxiiStartVfx.TryGetComponent(out CanvasGroup group))
            {
                // Snaps the canvas group to full opacity, then fades it out over 0.6 seconds.
                group.DOFade(1.0f, 0.0f);
                group.DOFade(0.0f, 0.6f);
            }
            // A small 0.3-second scale punch with three vibrations and no elasticity.
            m_AxiiStartVfx.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 3, 0.0f);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void CardsEventManager_AxiiEnded()
        {
            // Stops the loop voice stored by the Axii handler before playing the closing sound.
            m_SfxManager.Ref?.Stop(m_AxiiLoopVoice, 0.4f);
            m_SfxManager.Ref?.Play(m_AxiiEndSfx);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void MinigameManager_Ending()
        {
            // Cuts the Axii loop when the minigame ends, in case it is still playing.
            m_SfxManager.Ref?.Stop(m_AxiiLoopVoice);
        }

        #endregion
    }
}
