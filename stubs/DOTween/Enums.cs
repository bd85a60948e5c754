// Stand-in for DOTween's enums and delegates (Ease, LoopType, UpdateType, RotateMode, TweenCallback, DOGetter/DOSetter).
namespace DG.Tweening
{
    /// <summary>The easing curves the game names; Unset behaves like the default (OutQuad).</summary>
    public enum Ease
    {
        Unset,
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
        InOutQuart,
        InExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum UpdateType
    {
        Normal,
        Fixed
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}
