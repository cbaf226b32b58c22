/*
 * Holds timing, offset and DOTween Ease values for a death sequence; once an instance is saved,
 * Unity's serialized values override these defaults.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class DeathSequenceParameters {
        public float IntroPause = 2f;
        public float DeathTextSpacingInterval = 0.75f;
        public float TextFadeTime = 1f;
        public float SequencePause = 1f;
        public float DeathTextIntroOffset = 1000f;
        public float DeathTextExitOffset = 500f;
        public float DeathTextMoveDuration = 2f;
        public Ease DeathTextEase = Ease.OutCirc;
    }
}
