/*
 * A service hub registered in Services for its lifetime, from Awake to OnDestroy. It declares one
 * event per combat happening and one public method that raises each event. Producers call the
 * methods and consumers subscribe: Column listens to FireBreath and SonicWave, and CardManager
 * listens to Aard. Each raiser uses a null-conditional Invoke, so a call with no subscribers does
 * nothing. Handlers run synchronously in subscription order, and an exception in one stops the
 * ones after it.
 */
using System;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat {
    public class MinigameCardsEventManager : MonoBehaviour {
        public void Awake() {
            Services.Register(this);
        }

        private void OnDestroy() {
            Services.Unregister(this);
        }

        public delegate void JalnenorLandingDelegate(Column column);
        public event JalnenorLandingDelegate JalnenorLandingEvent;

        public delegate void CardLandingOnJalnenorDelegate(MinigameCard card, Column column);
        public event CardLandingOnJalnenorDelegate CardLandingOnJalnenorEvent;

        public delegate void JalnenorLosingHealthDelegate(int amount);
        public event JalnenorLosingHealthDelegate JalnenorLosingHealthEvent;

        public delegate void MonsterLosingHealthDelegate(int amount);
        public event MonsterLosingHealthDelegate MonsterLosingHealthEvent;

        /// <summary>
        /// Durations are passed through unchanged. Column treats them as ticks counted down by its
        /// Tick.
        /// </summary>
        public delegate void PoisonDropDelegate(Column column, int duration);
        public event PoisonDropDelegate PoisonDropEvent;

        public delegate void FireBreathDelegate(Column column, int duration);
        public event FireBreathDelegate FireBreathEvent;

        public delegate void SonicWaveDelegate(Column column, int duration);
        public event SonicWaveDelegate SonicWaveEvent;

        public delegate void PoisonBreathDelegate();
        public event PoisonBreathDelegate PoisonBreathEvent;

        public delegate void SpectralFogDelegate();
        public event SpectralFogDelegate SpectralFogEvent;

        public delegate void RootsDelegate(Column column, int duration);
        public event RootsDelegate RootsEvent;

        public delegate void ColumnHitDelegate(Column column);
        public event ColumnHitDelegate ColumnHitEvent;
        
        public delegate void FinishingMoveDelegate();
        public event FinishingMoveDelegate FinishingMoveEvent;

        /// <summary>
        /// Igni and Aard identify the column by index rather than by Column object, and pass the
        /// level through unchanged.
        /// </summary>
        public delegate void IgniDelegate(int columnID, int level);
        public event IgniDelegate IgniEvent;

        public delegate void AxiiDelegate(int level);
        public event AxiiDelegate AxiiEvent;

        /// <summary>
        /// Carries no arguments, so it uses the plain Action type.
        /// </summary>
        public event Action AxiiEndedEvent;

        public delegate void YrdenDelegate(int level);
        public event YrdenDelegate YrdenEvent;

        public delegate void AardDelegate(int columnID, int level);
        public event AardDelegate AardEvent;

        
        public delegate void QuenDelegate(int level);
        public event QuenDelegate QuenEvent;

        public delegate void PotionDelegate();
        public event PotionDelegate PotionEvent;

        /// <summary>
        /// The default on setParticleLifespan has no effect when raised through SpawnVFX, which
        /// always passes all four arguments.
        /// </summary>
        public delegate void SpawnVFXDelegate(GameObject vfx, Column column, int lifespan, bool setParticleLifespan = false);
        public event SpawnVFXDelegate SpawnVFXEvent;

        

        public void JalnenorLanding(Column column) {
            JalnenorLandingEvent?.Invoke(column);
        }

        public void CardLandingOnJalnenor(MinigameCard card, Column column) {
            CardLandingOnJalnenorEvent?.Invoke(card, column);
        }

        public void JalnenorLosingHealth(int amount) {
            JalnenorLosingHealthEvent?.Invoke(amount);
        }

        public void MonsterLosingHealth(int amount) {
            MonsterLosingHealthEvent?.Invoke(amount);
        }

        public void PoisonDrop(Column column, int duration) {
            PoisonDropEvent?.Invoke(column, duration);
        }

        public void FireBreath(Column column, int duration) {
            FireBreathEvent?.Invoke(column, duration);
        }

        public void SonicWave(Column column, int duration) {
            SonicWaveEvent?.Invoke(column, duration);
        }

        public void PoisonBreath() {
            PoisonBreathEvent?.Invoke();
        }

        public void SpectralFog() {
            SpectralFogEvent?.Invoke();
        }

        public void Roots(Column column, int duration) {
            RootsEvent?.Invoke(column, duration);
        }

        public void HitColumn(Column column) {
            ColumnHitEvent?.Invoke(column);
        }

        public void Finisher() {
            FinishingMoveEvent?.Invoke();
        }

        public void Igni(int columnID, int level) {
            IgniEvent?.Invoke(columnID, level);
        }

        public void Axii(int level) {
            AxiiEvent?.Invoke(level);
        }

        public void AxiiEnded() {
            AxiiEndedEvent?.Invoke();
        }

        public void Yrden(int level) {
            YrdenEvent?.Invoke(level);
        }

        public void Aard(int columnID, int level) {
            AardEvent?.Invoke(columnID, level);
        }

        

        public void Quen(int level) {
            QuenEvent?.Invoke(level);
        }

        public void Potion() {
            PotionEvent?.Invoke();
        }

        /// <summary>
        /// Calling with only a vfx raises the event with a null column and a lifespan of 1.
        /// </summary>
        public void SpawnVFX(GameObject vfx, Column column = null, int lifespan = 1, bool setParticleLifespan = false) {
            SpawnVFXEvent?.Invoke(vfx, column, lifespan, setParticleLifespan);
        }
    }
}
