/// <summary>
/// Three enumerations: an audio channel, a way to pick among sub-items, and a sub-item's kind, clip
/// or item.
/// </summary>
public enum AudioChannelType
{
    Default,
    Music,
    Ambience,
}

public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
    StartLoopSequenceWithFirst,
    RandomNotSameTwiceOddsEvens,
}

public enum AudioSubItemType
{
    Clip,
    Item,
}
