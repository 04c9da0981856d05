// Replacement for the ClockStone Audio Toolkit: audio item and category data (read from ProjectSettings/AudioItems.txt).
using System.Collections.Generic;

public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
    public List<AudioItem> AudioItems = new List<AudioItem>();
}

public class AudioItem
{
    public string Name;
    public float Volume = 1f;
    public AudioCategory category;
    public float Length;
    public bool Loop;
}
