/*
 * Plays a hurt effect for the monster when the cards event manager reports it losing health. The
 * effect is shown only if the damage is positive and the minigame's monster can currently be hurt.
 */
namespace Fentafen.Reigns.Jalnenor.Combat.VFX
{
    using Scaffold;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class MonsterVFXSpawner : VFXSpawner
    {
        /// <summary>
        /// FormerlySerializedAs lets a value saved under the old field name load into this field.
        /// </summary>
        [FormerlySerializedAs("m_JalnenorSlashVfx")]
        [SerializeField] private GameObject m_HurtVfx = null;

        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();

        protected override void Start()
        {
            base.Start();

            if (CardsEventManager != null)
            {
                CardsEventManager.MonsterLosingHealthEvent += CardsEventManager_MonsterLosingHealth;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (CardsEventManager != null)
            {
                CardsEventManager.MonsterLosingHealthEvent -= CardsEventManager_MonsterLosingHealth;
            }
        }

        private void CardsEventManager_MonsterLosingHealth(int amount)
        {
            // Zero or negative damage, or a monster that cannot be hurt, produces no effect.
            if (amount > 0 && m_MinigameManager.Ref.Monster.CanBeHurt)
            {
                SpawnVFX(m_HurtVfx);
            }
        }
    }
}
