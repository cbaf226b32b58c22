/*
 * Holds song puzzle tuning: UI element intro, exit and fade timing, background fade and alpha,
 * text and result pauses, punch scaling, tutorial pauses, reward reveal timing and string intro
 * motion.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Field names mix capitalized and lowercase forms; serialized data is keyed by these exact
    /// names, so changing their case drops saved values.
    /// </summary>
    [Serializable] public class SongPuzzleParameters{
        public float UIElementSpacingPause = 0.2f;
        public float UIElementIntroDuration = 0.2f;
        public float UIElementExitDuration = 0.2f;
        public float UIElementFadeDuration = 1f;
        public float backgroundFadeDuration = 1f;
        /// <summary>
        /// No Range attribute limits backgroundAlpha, so the Inspector accepts values outside 0 to
        /// 1.
        /// </summary>
        public float backgroundAlpha = 0.75f;
        public float textFadePauseTime = 0.25f;
        public float textFadeDuration = 1f;
        public float punchScaleAmount = 1.2f;
        public float punchScaleDuration = 0.2f;
        public Ease UIElementEaseIn = Ease.InOutBack;
        public Ease UIElementEaseOut = Ease.InOutBack;
        public float postTutorialPause = 1.5f;
        public float tutorialBannerPause = 1f;
        public float answerChosenPauseDuration = 0.5f;
        public float headerIconSpacingPause = 0.25f;
        public float postQuestionTextPause = 1f;
        public float postResultsScreenPause = 2f;
        public float moreTextNubbinUpdate = 0.5f;
        public float rewardRevealPause = 1f;
        public float rewardCardIntroDuration = 2f;
        public float introInitialPause = 1f;
        public float introDuration = 5f;
        public float stringFadeTime = 2f;
        public float soundHoleFadeTime = 2f;
        public float stringIntroSpacer = 0.25f;
        /// <summary>
        /// The default string positions are -960 and -200, which differ by 760.
        /// </summary>
        public float stringStartYPos = -960f;
        public float stringTargetYPos = -200f;
        public float stringMoveTime = 1f;
        public Ease stringMoveEase = Ease.InOutQuad;
        public float rewardSFXPause = 0.2f;
    }
}
