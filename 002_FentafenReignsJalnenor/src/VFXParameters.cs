/*
 * Holds tuning values for several effects: bubbles, blood streaks, splatters and dribbles, coins,
 * an unprefixed pop-in group, the immunity shine and icon, and confetti and star streams. Most
 * values come as Min and Max fields, and nothing in this class keeps a Min at or below its Max. No
 * field has an Inspector attribute limiting it.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    [Serializable] public class VFXParameters {
        public float BubbleMinInterval = 1f;
        public float BubbleMaxInterval = 5f;
        public float BubbleMinLifespan = 10f;
        public float BubbleMaxLifespan = 30f;
        public int MaxBubbles = 10;
        public int MaxBloodStreaks = 4;
        public float BloodStreakMinInterval = 0.1f;
        public float BloodStreakMaxInterval = 0.3f;
        public int MinBloodSplatters = 15;
        public int MaxBloodSplatters = 25;
        public float BloodMinInterval = 0.05f;
        public float BloodMaxInterval = 0.15f;
        /// <summary>
        /// The path and marker deviation ranges are symmetric around 0, each running from -0.2 to
        /// 0.2.
        /// </summary>
        public float BloodPathDeviationMin = -0.2f;
        public float BloodPathDeviationMax = 0.2f;
        public float BloodMarkerDeviationMin = -0.2f;
        public float BloodMarkerDeviationMax = 0.2f;
        public float BloodScaleMin = 1f;
        public float BloodScaleMax = 3f;
        /// <summary>
        /// BloodRotMin and BloodRotMax default to 160 and 200, a span 40 wide centred on 180.
        /// </summary>
        public float BloodRotMin = 160f;
        public float BloodRotMax = 200f;
        public float BloodFadeTime = 0.1f;
        public float BloodMoveMinDist = 50f;
        public float BloodMoveMaxDist = 250f;
        public float BloodMoveMinTime = 0.1f;
        public float BloodMoveMaxTime = 0.3f;
        public Ease BloodMoveEase = Ease.OutCirc;
        public float BloodDribbleMinDelay = 0.25f;
        public float BloodDribbleMaxDelay = 1f;
        public float BloodDribbleMinDist = 100f;
        public float BloodDribbleMaxDist = 200f;
        public float BloodDribbleMinTime = 1f;
        public float BloodDribbleMaxTime = 2f;
        public float BloodDribbleScale = 1.25f;
        public Ease BloodDribbleEase = Ease.InCubic;
        /// <summary>
        /// The Coin, Confetti and Stars groups have matching X, Y, speed, spawn, spin, timeout and
        /// cut-off fields with equal defaults, for example X from 1 to 5 and Y from -5 to -0.5.
        /// Each is still a separate field, so editing one group leaves the others unchanged.
        /// </summary>
        public float CoinXMin = 1f;
        public float CoinXMax = 5f;
        public float CoinYMin = -5f;
        public float CoinYMax = -0.5f;
        public float CoinSpeedMult = 10f;
        /// <summary>
        /// CoinsMax is a single count, while Confetti and Stars split theirs into a per-stream
        /// maximum and a stream count, 15 per stream and 3 streams by default.
        /// </summary>
        public int CoinsMax = 15;
        public float CoinSpawnYPos = -100f;
        public float CoinSpawnMaxInterval = 0.3f;
        public float CoinLeftSpawnXMin = -1000f;
        public float CoinLeftSpawnXMax = -500f;
        public float CoinRightSpawnXMin = 500f;
        public float CoinRightSpawnXMax = 1000f;
        public float CoinSpinMinTime = 0.1f;
        public float CoinSpinMaxTime = 0.3f;
        public float CoinVFXTimeout = 5f;
        public float CoinYCutOff = -250f;
        /// <summary>
        /// XPos, YStart, YEnd and the Intro, Exit, Active and Wave fields have no effect prefix;
        /// YStart defaults to -600 and YEnd to -25.
        /// </summary>
        public float XPos = 250f;
        public float YStart = -600f;
        public float YEnd = -25f;
        public float IntroDuration = 0.25f;
        public Ease IntroEase = Ease.InBack;
        public float ExitDuration = 0.25f;
        public Ease ExitEase = Ease.OutBack;
        public float ActiveTime = 2f;
        public float WaveAngle = 10f;
        /// <summary>
        /// WaveCount is an int, so it stores whole counts only.
        /// </summary>
        public int WaveCount = 4;
        public Ease WaveEase = Ease.InBack;
        public float RandomTimeScale = 0.1f;
        /// <summary>
        /// ImmunityShineYStart and ImmunityShineYEnd default to 100 and -100, mirror images around
        /// 0.
        /// </summary>
        public float ImmunityShineYStart = 100f;
        public float ImmunityShineYEnd = -100f;
        public float ImmunityEffectDuration = 0.75f;
        public Ease ImmunityShineEase = Ease.InOutQuad;
        public float ImmunityIconScale = 1.15f;
        public Ease ImmunityIconEaseIn = Ease.InQuint;
        public Ease ImmunityIconEaseOut = Ease.OutQuint;
        public float ConfettiXMin = 1f;
        public float ConfettiXMax = 5f;
        public float ConfettiYMin = -5f;
        public float ConfettiYMax = -0.5f;
        public float ConfettiSpeedMult = 10f;
        public int MaxConfettiPerStream = 15;
        public int ConfettiStreams = 3;
        public float ConfettiStreamInterval = 0.2f;
        public float ConfettiSpawnYPos = -100f;
        public float ConfettiSpawnMaxInterval = 0.3f;
        public float ConfettiLeftSpawnXMin = -1000f;
        public float ConfettiLeftSpawnXMax = -500f;
        public float ConfettiRightSpawnXMin = 500f;
        public float ConfettiRightSpawnXMax = 1000f;
        public float ConfettiSpinMinTime = 0.1f;
        public float ConfettiSpinMaxTime = 0.3f;
        public float ConfettiVFXTimeout = 5f;
        public float ConfettiYCutOff = -250f;
        public float ConfettiRotMin = -5f;
        public float ConfettiRotMax = 5f;
        public float StarsXMin = 1f;
        public float StarsXMax = 5f;
        public float StarsYMin = -5f;
        public float StarsYMax = -0.5f;
        public float StarsSpeedMult = 10f;
        public int MaxStarsPerStream = 15;
        public int StarsStreams = 3;
        public float StarsStreamInterval = 0.2f;
        public float StarsSpawnYPos = -100f;
        public float StarsSpawnMaxInterval = 0.3f;
        public float StarsLeftSpawnXMin = -1000f;
        public float StarsLeftSpawnXMax = -500f;
        public float StarsRightSpawnXMin = 500f;
        public float StarsRightSpawnXMax = 1000f;
        public float StarsSpinMinTime = 0.1f;
        public float StarsSpinMaxTime = 0.3f;
        public float StarsVFXTimeout = 5f;
        public float StarsYCutOff = -250f;
        public float StarsRotMin = -5f;
        public float StarsRotMax = 5f;
        /// <summary>
        /// Among the Coin, Confetti and Stars groups, only Stars has scale limits, 0.5 to 2 by
        /// default.
        /// </summary>
        public float StarsScaleMin = 0.5f;
        public float StarsScaleMax = 2f;
    }
}
