/// <summary>
/// Easing curves over a ratio t. EaseIn holds one formula per curve; EaseOut mirrors it as 1 -
/// EaseIn(1 - t), and EaseInOut runs it on each half at double speed, scaled to half height.
/// PennerEaseOut is a separate ease-out set that adds Exponential, Circular, Elastic, Bounce and
/// Back.
/// </summary>
public enum EasingType
{
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}

public enum EasingForm
{
    In,
    Out,
    InOut
}

public enum PennerEasingType
{
    Linear,
    Quadratic,
    Cubic,
    Quartic,
    Quintic,
    Sine,
    Exponential,
    Circular,
    Elastic,
    Bounce,
    Back,
}

/// <summary>
/// Easing functions over a ratio where 0 maps to 0 and 1 maps to 1.
/// </summary>
public static class Easing
{
    /// <summary>
    /// Nothing is clamped here, so t outside 0 to 1 extrapolates: Quadratic at t = 2 gives 4.
    /// Linear has no case, takes the default and returns t.
    /// </summary>
    static float EaseIn(float t, EasingType type)
    {
        switch (type)
        {
            case EasingType.Step:
                return t < 0.5f ? 0f : 1f;
            case EasingType.Sine:
                return 1f - UnityEngine.Mathf.Cos(t * UnityEngine.Mathf.PI * 0.5f);
            case EasingType.Quadratic:
                return t * t;
            case EasingType.Cubic:
                return t * t * t;
            case EasingType.Quartic:
                return t * t * t * t;
            case EasingType.Quintic:
                return t * t * t * t * t;
            default:
                return t;
        }
    }

    /// <summary>
    /// Clamps the ratio, so callers that let it run past 1 get exactly 1.
    /// </summary>
    public static float EaseOut(float t, EasingType type)
    {
        // Quadratic at t = 0.25 gives 1 - 0.75^2 = 0.4375.
        return 1f - EaseIn(1f - UnityEngine.Mathf.Clamp01(t), type);
    }

    public static float EaseInOut(float t, EasingType type)
    {
        // Quadratic at t = 0.25 gives EaseIn(0.5) * 0.5 = 0.125, and at 0.75 gives 0.875; both
        // halves give 0.5 at t = 0.5.
        return t < 0.5f ? EaseIn(t * 2f, type) * 0.5f : 1f - EaseIn((1f - t) * 2f, type) * 0.5f;
    }

    public static float PennerEaseOut(float t, PennerEasingType type)
    {
        float u = t - 1f;
        switch (type)
        {
            case PennerEasingType.Quadratic:
                return 1f - u * u;
            case PennerEasingType.Cubic:
                return u * u * u + 1f;
            case PennerEasingType.Quartic:
                return 1f - u * u * u * u;
            case PennerEasingType.Quintic:
                return u * u * u * u * u + 1f;
            case PennerEasingType.Sine:
                return UnityEngine.Mathf.Sin(t * UnityEngine.Mathf.PI * 0.5f);
            case PennerEasingType.Exponential:
                // Without this branch, t = 1 would give 1 - 2^-10, about 0.999.
                return t >= 1f ? 1f : 1f - UnityEngine.Mathf.Pow(2f, -10f * t);
            case PennerEasingType.Circular:
                return UnityEngine.Mathf.Sqrt(1f - u * u);
            case PennerEasingType.Elastic:
                return t <= 0f || t >= 1f ? t : UnityEngine.Mathf.Pow(2f, -10f * t) * UnityEngine.Mathf.Sin((t - 0.075f) * (2f * UnityEngine.Mathf.PI) / 0.3f) + 1f;
            case PennerEasingType.Bounce:
                // Four parabolic arcs split at 1/2.75, 2/2.75 and 2.5/2.75. At t = 1 the last arc
                // gives 7.5625 * (0.125/2.75)^2 + 0.984375 = 1.
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            case PennerEasingType.Back:
                // At t = 0, u = -1 gives -1 + 1 = 0. Mid-way the curve overshoots 1, for example
                // about 1.08 at t = 0.7.
                return u * u * (2.70158f * u + 1.70158f) + 1f;
            default:
                return t;
        }
    }
}
