/*
 * Holds an initial delay, a duration and an interval for footer deed flips.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class FooterDeedFlipParameters {
        public float flipInitialDelay = 0f;
        public float flipDuration = 0.1f;
        public float flipInterval = 0.1f;
    }
}
