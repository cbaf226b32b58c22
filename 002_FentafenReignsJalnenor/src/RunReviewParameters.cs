/*
 * Holds every tuning value for a run review: pauses, fades, card intro and exit motion, stack and
 * highlight motion, interaction prompts, score and star unpacking, crowd shake, feathers, XP bar
 * fills and fast-forward timing. The class has no logic, and no field carries a Min or Range
 * attribute, so the Inspector accepts any value, negatives included.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class RunReviewParameters{
        public float InitialPause = 2f;
        public float SpacingPause = 0.5f;
        public float ImageFadeInTime = 2f;
        public float TextFadeInTime = 2f;
        public float ImageFadeOutTime = 0.5f;
        public float TextFadeOutTime = 0.5f;
        public float TextFadeSpacing = 0.25f;
        public float CardIntroScale = 1.75f;
        public float CardFanScale = 0.75f;
        public float CardIntroTime = 0.5f;
        public float CardIntroFadeTime = 0.333f;
        public Ease CardIntroEase = Ease.OutBack;
        public float CardIntroSpacing = 0.2f;
        /// <summary>
        /// Nothing keeps CardIntroMinRot at or below CardIntroMaxRot; their defaults are 5 and 20.
        /// </summary>
        public float CardIntroMinRot = 5f;
        public float CardIntroMaxRot = 20f;
        public float CardExitTime = 0.25f;
        public Ease CardExitEase = Ease.OutBack;
        public Ease CardExitScaleEase = Ease.OutBack;
        public float CardExitSFXDelay = 0.2f;
        public float StackXSpacing = 50f;
        public float StackScaleIncrement = 0.0666f;
        public float StackIntroSpacingTime = 0.2f;
        public Ease StackIntroEase = Ease.InOutBack;
        public float StackRearrangeSpacingTime = 0.05f;
        public Ease StackRearrangeEase = Ease.InOutBack;
        public float StackTopCardScale = 1.5f;
        public float HighlightCardScale = 1.75f;
        public float HighlightCardScaleTime = 0.2f;
        public Ease HighlightCardScaleEase = Ease.InOutBack;
        public float SelectedCardScale = 2f;
        public float SelectedCardScaleTime = 0.2f;
        public Ease SelectedCardScaleEase = Ease.OutCirc;
        public float InteractionPromptInitialPause = 4f;
        public float InteractionPromptInterval = 8f;
        public float InteractionPromptRotation = 5f;
        public float InteractionPromptDuration = 0.5f;
        public float ScoreUnpackInterval = 0.5f;
        public float PreUnpackPause = 0.5f;
        public float PostUnpackPause = 1f;
        public float ScoreIncrementInterval = 0.05f;
        /// <summary>
        /// ScoreIncrementStep and ScoreIncrementSFXInterval are ints, unlike the float intervals
        /// around them, so they store whole numbers only; their defaults are 1 and 10.
        /// </summary>
        public int ScoreIncrementStep = 1;
        public int ScoreIncrementSFXInterval = 10;
        public float StarUnpackInitialPause = 0.25f;
        public float StarUnpackInterval = 1f;
        public float StarUnpackScale = 1.5f;
        public float StarUnpackDuration = 0.5f;
        public float StarUnpackSFXOffset = 0.2f;

        public float ScoreParticleSpeed = 0.1f;

        public float CrowdStrength = 2f;
        public int CrowdVibrato = 2;
        public float CrowdRandomness = 2f;

        public float SpeedMultiplier = 0.25f;

        public float TransitionFadeTime = 1f;

        public float FeathersMoveTime = 1f;
        public Ease FeathersMoveEase = Ease.InOutCirc;

        public float XPFillIncrementInterval = 0.01f;
        public float RedBarFillTime = 0.5f;
        public float YellowBarFillTime = 0.5f;
        public float BarEmptyTime = 0.25f;
        public float PreLevelUpPauseTime = 0.5f;
        public float PostLevelUpPauseTime = 0.25f;
        /// <summary>
        /// Both level-up speed values default below 1, at 0.9 and 0.65.
        /// </summary>
        public float LevelUpBaseSpeedIncrease = 0.9f;
        public float LevelUpFastSpeedIncrease = 0.65f;

        /// <summary>
        /// The fast-forward counters are ints and FastForwardTapTime is a float;
        /// FastForwardInitialDelay is the only negative default in this class, at -30.
        /// </summary>
        public int FastForwardTimerIncrement = 10;
        public int FastForwardTimerDecrement = 10;
        public int FastForwardInitialDelay = -30;
        public int FastForwardTapIncrement = 35;
        public float FastForwardTapTime = 0.15f;
    }
}
