/*
 * Base for effect spawners. It creates copies of templates under its own transform and keeps a
 * tick countdown for each copy. On every minigame Ticked event the countdowns drop, and expired
 * copies are destroyed. Subclasses override Start and OnDestroy and must call the base versions to
 * keep the tick subscription. Disabling the component destroys every live copy at once.
 */
namespace Fentafen.Reigns.Jalnenor.Combat.VFX
{
    using System.Collections.Generic;
    using Scaffold;
    using UnityEngine;

    public abstract class VFXSpawner : MonoBehaviour
    {
        /// <summary>
        /// Pairs a spawned copy with the ticks it has left.
        /// </summary>
        private class VFXObjects
        {
            public readonly GameObject m_GameObject = null;
            public int m_Lifespan;

            public VFXObjects(GameObject gameObject, int lifeSpan)
            {
                m_GameObject = gameObject;
                m_Lifespan = lifeSpan;
            }
        }

        private readonly List<VFXObjects> m_SpawnedVfx = new List<VFXObjects>();

        private ServiceRef<MinigameCardsEventManager> m_CardsEventManager = new ServiceRef<MinigameCardsEventManager>();
        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();
        
        protected MinigameCardsEventManager CardsEventManager => m_CardsEventManager.Ref;
        protected MinigameManager MinigameManager => m_MinigameManager.Ref;

        protected virtual void Start()
        {
            if (MinigameManager != null)
            {
                MinigameManager.Ticked += MinigameManager_Ticked;
            }
        }

        protected void OnDisable()
        {
            // Clearing here keeps later ticks from touching destroyed copies, so re-enabling
            // starts with an empty list.
            foreach (var vfx in m_SpawnedVfx)
            {
                Destroy(vfx.m_GameObject);
            }

            m_SpawnedVfx.Clear();
        }

        protected virtual void OnDestroy()
        {
            if (MinigameManager != null)
            {
                MinigameManager.Ticked -= MinigameManager_Ticked;
            }
        }

        protected void SpawnVFX(GameObject vfxTemplate, int lifespan = 1, bool setParticleLifespan = false)
        {
            // A missing template returns without spawning or tracking anything.
            if (vfxTemplate?.gameObject == null)
            {
                return;
            }

            var vfx = Instantiate(vfxTemplate.gameObject, transform, false);

            // Copying the name drops the "(Clone)" suffix that Instantiate adds.
            vfx.name = vfxTemplate.name;

            // The lifespan is doubled, so the default of 1 survives two Ticked events, and 3
            // survives six.
            m_SpawnedVfx.Add(new VFXObjects(vfx.gameObject, lifespan * 2));

            if (setParticleLifespan)
            {
                // Each child particle system is stopped before its duration is set, because Unity
                // does not allow changing the duration while a system plays. The duration becomes
                // lifespan times the seconds in one tick, and then the system is restarted.
                foreach (var particle in vfx.GetComponentsInChildren<ParticleSystem>())
                {
                    if (particle != null)
                    {
                        particle.Stop();
                        var main = particle.main;
                        main.duration = lifespan * MinigameManager.FractionOfTickToSeconds(1);
                        particle.Play();
                    }
                }
            }
        }

        private void MinigameManager_Ticked()
        {
            foreach (var vfx in m_SpawnedVfx)
            {
                // A stored value of 2 falls to 1 on the first tick and to 0 on the second, when
                // the copy is destroyed. Removal waits for RemoveAll after the loop, because
                // changing the list inside foreach would throw.
                vfx.m_Lifespan--;

                if (vfx.m_Lifespan <= 0)
                {
                    Destroy(vfx.m_GameObject);
                }
            }

            m_SpawnedVfx.RemoveAll(s => s.m_Lifespan <= 0);
        }
    }
}
