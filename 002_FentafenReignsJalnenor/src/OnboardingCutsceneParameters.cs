using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class OnboardingCutsceneParameters {
        public float ImageFadeDuration = 0.1f;
        /// <summary>
        /// Seconds per revealed character.
        /// </summary>
        public float TextRevealInterval = 0.04f;
    }
}
