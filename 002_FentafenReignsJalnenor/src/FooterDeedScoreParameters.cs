/*
 * Holds delay, fade, hold and travel values for footer deed scores; scoreYTravelDistance is the
 * only one with a negative default.
 */
using System;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [Serializable] public class FooterDeedScoreParameters 
    { 
        public float scoreDelayTime = 0.4f;
        public float scoreFadeInTime = 0.3f;
        public float scoreYTravelDistance = -25f;
        public float scoreHoldTime = 0.7f;
        public float scoreFadeOutTime = 0.2f;
    }
}
