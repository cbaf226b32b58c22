/*
 * Holds tuning values for achievement, header and big banners: durations, widths, heights, end
 * offsets, an auto-dismiss time and DOTween Ease choices. An instance is serialized inline
 * wherever it is stored.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor{
    [Serializable] public class AchievementBannerParameters {
        public float unfurlDuration = .25f;
        public float furlDuration = .25f;
        public float bannerYScale = .25f;
        /// <summary>
        /// OutBack overshoots its end value before settling, while furlEase defaults to InBack,
        /// which dips backward first.
        /// </summary>
        public Ease unfurlEase = Ease.OutBack;
        public int bannerVibrato = 1;
        public Ease furlEase = Ease.InBack;
        public float bannerElasticity = 1f;
        public float unfurledWidth = 1000f;
        public float furledWidth = 10f;
        public float achievementBannerHeight = 200f;
        public float headerBannerHeight = 300f;
        public float bigBannerHeight = 400f;
        public float unfurledEndOffset = 500f;
        public float furledEndOffset = 45f;
        public float autoDismissTime = 5f;
    }
}
