/*
 * Holds carousel scale, timing and DOTween Ease values; the initializers only seed new instances,
 * and after that Unity's serialized copy decides the values.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class CarouselParameters { 
        public float selectedDeedScale = 1.2f;
        public float selectedDeathScale = 1.5f;
        public float selectionScaleTime = 0.2f;
        public Ease selectionEase = Ease.OutBack;
        public Ease deselectionEase = Ease.OutBack;
        public float resetPrePause = 0.5f;
        public float resetPostPause = 1f;
        public float resetTime = 1f;
        /// <summary>
        /// By default initialSpawnTime (0.2) is larger than finalSpawnTime (0.05); nothing here
        /// keeps that order.
        /// </summary>
        public float initialSpawnTime = 0.2f;
        public float finalSpawnTime = 0.05f;
        public Ease resetEase = Ease.OutBack;
        public float cardFadeTime = 1f;
    }
}
