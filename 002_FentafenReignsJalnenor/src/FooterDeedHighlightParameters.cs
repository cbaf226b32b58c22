/*
 * Holds a score-display flag, plus scale and shake times and amounts, for footer deed highlights.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class FooterDeedHighlightParameters {
        public bool displayScore = true;
        public float highlightScaleTime = 0.4f;
        public float highlightScaleAmount = 1.5f;
        public float highlightShakeTime = 0.6f;
        public float highlightShakeAmount = 1.5f;
    }
}
