/*
 * Spawns effects for a single board column. It listens to the cards event manager's spawn request
 * and forwards the template, lifespan and particle flag to the base spawner only when the request
 * targets this column or no column.
 */
namespace Fentafen.Reigns.Jalnenor.Combat.VFX
{
    using UnityEngine;

    public class ColumnVFXSpawner : VFXSpawner
    {
        [SerializeField] private int m_ColumnID = 0;

        protected override void Start()
        {
            base.Start();

            if (CardsEventManager != null)
            {
                CardsEventManager.SpawnVFXEvent += CardsEventManager_SpawnVFX;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (CardsEventManager != null)
            {
                CardsEventManager.SpawnVFXEvent -= CardsEventManager_SpawnVFX;
            }
        }

        private void CardsEventManager_SpawnVFX(GameObject vfxTemplate, Column column = null, int lifespan = 1, bool setParticleLifespan = false)
        {
            // A null column means every column spawner plays the effect. For example, with
            // m_ColumnID 2, a request for column index 1 returns here without spawning.
            if (column != null && column.Index != m_ColumnID)
            {
                return;
            }

            SpawnVFX(vfxTemplate, lifespan, setParticleLifespan);
        }
    }
}
