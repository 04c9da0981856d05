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

/// <summary>
/// Unity saves enum fields as integers, so inserting members shifts stored values.
/// </summary>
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
