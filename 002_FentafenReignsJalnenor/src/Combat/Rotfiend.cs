/*
 * A monster that explodes when its health reaches zero: it hides its shaker object, shows an
 * explosion object and costs the hero one health. The explosion object is hidden on Awake and
 * again whenever the component is disabled. The base damage handler runs first, so the health
 * check sees the new value.
 */
using Scaffold;
using UnityEngine;
using DG.Tweening;
using Scaffold.Audio;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    //==================================================================================================================
    public class Rotfiend: Monster
    {
        #region Serlialized 

        [SerializeField] GameObject m_Explosion;

        #endregion

        // Mono Methods 
        
        #region Methods 
        
        //-------------------------------------------------------------------------------------------------------------- 
        protected void Awake()
        {
            m_Explosion.Ref()?.SetActive(false);
        }

        //-------------------------------------------------------------------------------------------------------------- 
        protected void OnDisable()
        {
            m_Explosion.Ref()?.SetActive(false);
        }

        #endregion

        #region Methods 

        //-------------------------------------------------------------------------------------------------------------- 
        protected override void CardsEventManager_LosingHealth(int value)
        {
            // The base handler runs first, so CurrentHealth already includes this hit.
            base.CardsEventManager_LosingHealth(value);

            if (CurrentHealth <= 0)
            {
                Explode();
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void Explode()
        {
            // The hidden shaker marks an explosion that already happened; this guard stops later
            // hits at zero health from exploding again.
            if (!Shaker.activeSelf)
            {
                return;
            }

            // Hiding the shaker removes everything under it and also marks that the explosion has
            // already happened.
            Shaker.SetActive(false);
            m_Explosion.Ref()?.SetActive(true);

            // The explosion hurts the hero.
            CardsEventManager.JalnenorLosingHealth(1);
        }

        #endregion
    }
}
