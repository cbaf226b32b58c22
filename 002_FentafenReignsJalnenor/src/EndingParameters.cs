/*
 * Holds fade, slide, pause, shine and star timing values, plus DOTween eases, for an ending
 * sequence; all of them are stored inline in the owning asset.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class EndingParameters {
        public float SpacingPause = 1f;
        public float ImageFadeInTime = 2f;
        public float TextFadeInTime = 2f;
        public float ImageFadeOutTime = 0.5f;
        public float TextFadeOutTime = 0.5f;
        public float ShareCareSpacingPause = 0.5f;
        public float ShareCardSlideInTime = 1f;
        public float ShareCardSlideOutTime = 1f;
        /// <summary>
        /// Both eases default to InOutBack but are separate fields, so changing one leaves the
        /// other unchanged.
        /// </summary>
        public Ease ShareCardEaseIn = Ease.InOutBack;
        public Ease ShareCardEaseOut = Ease.InOutBack;
        public float ShareCardShineSpeed = 1f;
        public float ShareCardShineInterval = 5f;
        public float ObjectiveStarsInterval = 0.35f;
    }
}
