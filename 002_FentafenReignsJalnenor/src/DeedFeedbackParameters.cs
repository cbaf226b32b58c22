/*
 * Serializable inspector settings with defaults for deed feedback: tilt shake magnitude, per-axis
 * multipliers and a header adjustment duration.
 */
using System;
using Scaffold.Designer;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [Serializable]
    public class DeedFeedbackParameters
    {
        public float TiltShakeMagnitude = 1f;
        public float TiltShakeXMult = 10f;
        public float TiltShakeYMult = 10f;

        public float HeaderAdjustmentDuration = 2f;
    } 
}
