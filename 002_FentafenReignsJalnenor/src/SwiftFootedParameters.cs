/*
 * Holds footer and card move timing, positions, a swipe offset, pauses and DOTween eases; the
 * three eases all default to InOutCubic, but each is set separately.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class SwiftFootedParameters {
        public float FooterMoveStartTime = 0.1f;
        public float FooterMoveDuration = 0.1f;
        public float FooterArrivePauseTime = 0.1f;
        public float CardMoveTime = 0.3f;
        public float CardArrivePauseTime = 0.1f;
        public float PostLockoutPause = 1f;
        public float CardSwipeTime = 3f;
        public float CardSwipePause = 2.5f;
        public float CardSwipeXOffset = 400f;
        public Ease CardSwipeEase = Ease.InOutCubic;
        public float FooterYPos = 600f;
        public Ease FooterMoveEase = Ease.InOutCubic;
        public float CardYPos = 1100f;
        public Ease CardMoveEase = Ease.InOutCubic;
    }
}
