// Stand-in for the tweening library's enums and delegates (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options), written from this project's callers.
namespace DG.Tweening
{
    /// <summary>The easing curves the project sets; EaseCurves evaluates them.</summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuint,
        OutQuint,
        InExpo,
        OutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InBack,
        OutBack,
        InOutBack,
        OutBounce
    }

    /// <summary>Restart jumps back to the start value on each loop; Yoyo plays every other loop backwards.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>Fast takes the shortest way to the end angles; FastBeyond360 turns through the literal angle difference.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Marks a colour tween (the type argument callers name in TweenerCore).</summary>
    public struct ColorOptions
    {
    }

    /// <summary>Marks a float tween (the type argument callers name in TweenerCore).</summary>
    public struct FloatOptions
    {
    }

    /// <summary>Marks the vector, rotation, shake and punch tweens; callers only see them as Tweener.</summary>
    internal struct VectorOptions
    {
    }
}
