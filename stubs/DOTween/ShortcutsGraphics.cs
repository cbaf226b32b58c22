// Stand-in for the tweening library's colour, fade, fill, volume and counter shortcuts (DG.Tweening on UI graphics, text, sprites, canvas groups, audio), written from this project's callers.
using System.Globalization;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Each shortcut makes a tween whose target is the component it is called on.</summary>
    public static class ShortcutExtensionsGraphics
    {
        // UI graphics (Image, SVGImage and text are all graphics)

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => TweenMath.Make<Color, ColorOptions>(target, () => target.color, c => target.color = c, endValue, duration, TweenMath.Lerp);

        /// <summary>Tweens only the alpha of the colour, so a colour tween on the same graphic keeps its hue.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => TweenMath.Make<Color, ColorOptions>(target, () => target.color, c => { var now = target.color; now.a = c.a; target.color = now; },
                new Color(0f, 0f, 0f, endValue), duration, FadeAlpha);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => TweenMath.Make<float, FloatOptions>(target, () => target.fillAmount, v => target.fillAmount = v,
                System.Math.Clamp(endValue, 0f, 1f), duration, TweenMath.Lerp);

        /// <summary>Counts the text up (or down) from one whole number to another.</summary>
        public static Tweener DOCounter(this TMP_Text target, int fromValue, int endValue, float duration)
            => TweenMath.Make<int, FloatOptions>(target, () => fromValue,
                v => target.text = v.ToString(CultureInfo.InvariantCulture), endValue, duration,
                (a, b, t) => (int)System.MathF.Round(a + (b - a) * t));

        // Sprites, canvas groups, audio

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
            => TweenMath.Make<Color, ColorOptions>(target, () => target.color, c => target.color = c, endValue, duration, TweenMath.Lerp);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenMath.Make<Color, ColorOptions>(target, () => target.color, c => { var now = target.color; now.a = c.a; target.color = now; },
                new Color(0f, 0f, 0f, endValue), duration, FadeAlpha);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenMath.Make<float, FloatOptions>(target, () => target.alpha, v => target.alpha = v, endValue, duration, TweenMath.Lerp);

        /// <summary>Tweens the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => TweenMath.Make<float, FloatOptions>(target, () => target.volume, v => target.volume = v,
                System.Math.Clamp(endValue, 0f, 1f), duration, TweenMath.Lerp);

        /// <summary>Moves only the alpha towards the end alpha (the fade setters write nothing else).</summary>
        static Color FadeAlpha(Color start, Color end, float t)
            => new Color(start.r, start.g, start.b, TweenMath.Lerp(start.a, end.a, t));
    }
}
