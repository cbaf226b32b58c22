/*
 * Holds slide-in and slide-out durations, each with its own DOTween ease, and an input delay for a
 * tutorial banner.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class TutorialBannerParameters {
        public float slideInDuration = 0.8f;
        public float slideOutDuration = 0.6f;
        public Ease easeIn = Ease.OutSine;
        public Ease easeOut = Ease.InExpo;
        public float inputDelayDuration = 1.5f;
    }
}
