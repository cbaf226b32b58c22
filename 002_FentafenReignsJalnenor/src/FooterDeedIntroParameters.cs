/*
 * Holds a delay, a duration, an interval and a DOTween ease for footer deed intros.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class FooterDeedIntroParameters {
        public float introInitialDelay = 1f;
        public float introDuration = 0.15f;
        public float introInterval = 0.0666f;
        public Ease introEase = Ease.OutBack;
    }
}
