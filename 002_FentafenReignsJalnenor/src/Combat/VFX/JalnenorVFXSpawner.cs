/*
 * Plays effects for the jalnenor in response to four card events: losing health, potion, Igni and
 * Aard. Each handler spawns its serialized template with the base spawner's default lifespan of 1,
 * which the base stores as two ticks. An unset template spawns nothing. All four handlers are
 * attached after the base Start and detached after the base OnDestroy.
 */
namespace Fentafen.Reigns.Jalnenor.Combat.VFX
{
    using Scaffold;
    using UnityEngine;

    public class JalnenorVFXSpawner : VFXSpawner
    {
        [SerializeField] private GameObject m_HurtVFX = null;
        [SerializeField] private GameObject m_PotionVFX = null;
        [SerializeField] private GameObject m_IgniVFX = null;
        [SerializeField] private GameObject m_AardVFX = null;
        
        /// <summary>
        /// This reference is read only for the Quen check when health is lost. It calls Ref without
        /// a null check, so the minigame manager must resolve whenever that event fires.
        /// </summary>
        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();

        protected override void Start()
        {
            base.Start();

            if (CardsEventManager != null)
            {
                CardsEventManager.JalnenorLosingHealthEvent += CardsEventManager_JalnenorLosingHealth;
                CardsEventManager.PotionEvent += CardsEventManager_Potion;
                CardsEventManager.IgniEvent += CardsEventManager_Igni;
                CardsEventManager.AardEvent += CardsEventManager_Aard;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (CardsEventManager != null)
            {
                CardsEventManager.JalnenorLosingHealthEvent -= CardsEventManager_JalnenorLosingHealth;
                CardsEventManager.PotionEvent -= CardsEventManager_Potion;
                CardsEventManager.IgniEvent -= CardsEventManager_Igni;
                CardsEventManager.AardEvent -= CardsEventManager_Aard;
            }
        }

        private void CardsEventManager_JalnenorLosingHealth(int amount)
        {
            // No hurt effect for zero or negative damage, or while the jalnenor has Quen.
            if (amount > 0 && m_MinigameManager.Ref.Jalnenor.HasQuen == false)
            {
                SpawnVFX(m_HurtVFX);
            }
        }

        private void CardsEventManager_Potion()
        {
            SpawnVFX(m_PotionVFX);
        }

        private void CardsEventManager_Igni(int columnID, int level)
        {
            // The column and level arguments are ignored, so the effect always appears at this
            // spawner's position whichever column cast the sign.
            SpawnVFX(m_IgniVFX);
        }

        private void CardsEventManager_Aard(int columnID, int level)
        {
            // As with Igni, the column and level are unused here.
            SpawnVFX(m_AardVFX);
        }
    }
}
