/*
 * Holds star effect settings: a display flag, int star counts, float limits for scale, distance,
 * alpha and duration, and one DOTween ease.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class StarVFXParameters {
        public float minAlpha = 0f;
        public bool displayStars = true;
        public int minStars = 5;
        public int maxStars = 10;
        public float minScale = 0.1f;
        public float maxScale = 1.0f;
        public float minDist = 50f;
        public float maxDist = 15f;
        public float maxAlpha = 0.75f;
        public float minDuration = 0.25f;
        public float maxDuration = 1;
        public Ease ease = Ease.InOutBack;
    }
}
