/*
 * Holds pauses, open and close durations with DOTween eases, a text-reveal speed, a button pause
 * and node-selection scaling for a song map.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class SongMapParameters{
        public float SpacingPause = 0.25f;
        public float MapOpenDuration = 0.5f;
        public float MapCloseDuration = 0.5f;
        public Ease MapOpenEase = Ease.OutBack;
        public Ease MapCloseEase = Ease.OutBack;
        public float MapNodeSpacingPause = 0.2f;
        public float TextRevealSpeed = 0.08f;
        public float ButtonShowPause = 2.5f;
        public float NodeSelectScaleAmount = 0.4f;
        public float NodeSelectScaleDuration = 0.2f;
    }
}
