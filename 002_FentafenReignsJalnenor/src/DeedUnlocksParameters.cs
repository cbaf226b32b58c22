/*
 * Holds two pause durations and a card scale for deed unlocks, with no logic.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class DeedUnlocksParameters {
        public float TutorialPopupPauseDuration = 3f;
        public float PostPopupPauseDuration = 0.5f;
        public float UnlockCardScale = 1.25f;
    }
}
