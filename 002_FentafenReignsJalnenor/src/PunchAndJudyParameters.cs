/*
 * Serializable inspector settings with defaults: X positions, a Y travel from YStart to YEnd,
 * intro and exit durations with DOTween ease types, an active time, a jiggle angle, count and
 * ease, and a random time scale; the class holds no logic.
 */
using System;
using Scaffold.SaveSlots;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    [Serializable]
    public class PunchAndJudyParameters
    {
        public System.Collections.Generic.List<float> XPositions;
        public float YStart = -600;
        public float YEnd = -25f;
        public float IntroDuration = 0.25f;
        public DG.Tweening.Ease IntroEase = DG.Tweening.Ease.InBack;
        public float ExitDuration = 0.25f;
        public DG.Tweening.Ease ExitEase = DG.Tweening.Ease.OutBack;
        public float ActiveTime = 2f;
        public float JiggleAngle = 10f;
        public int JiggleCount = 4;
        public DG.Tweening.Ease JiggleEase = DG.Tweening.Ease.InBack;
        public float RandomTimeScale = 0.1f;
    }
}
