// Replacement for the ClockStone Audio Toolkit: AudioController plays items by id, with categories and a global volume.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public float Volume = 1f;

    private readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();
    private readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
    private readonly List<AudioObject> audioObjects = new List<AudioObject>();
    private bool loaded;

    protected override void Awake()
    {
        base.Awake();
        LoadItems();
    }

    /// <summary>
    /// Items come from a tab-separated text file (name, category defaulting to SFX, length, loop
    /// flag "1", volume) rather than from the categories configured on the AudioController
    /// component, as in the Audio Toolkit.
    /// </summary>
    private void LoadItems()
    {
        if (loaded)
        {
            return;
        }
        loaded = true;
        string path = Path.Combine(EngineHost.DataPath, "ProjectSettings", "AudioItems.txt");
        if (!File.Exists(path))
        {
            Debug.LogWarning("AudioController: no audio item file at " + path);
            return;
        }
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] f = line.Split('\t');
            AudioItem item = new AudioItem { Name = f[0].Trim() };
            item.category = GetOrAddCategory(f.Length > 1 ? f[1].Trim() : "SFX");
            if (f.Length > 2)
            {
                float.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out item.Length);
            }
            item.Loop = f.Length > 3 && f[3].Trim() == "1";
            if (f.Length > 4)
            {
                float.TryParse(f[4], NumberStyles.Float, CultureInfo.InvariantCulture, out item.Volume);
            }
            item.category.AudioItems.Add(item);
            items[item.Name] = item;
        }
    }

    private AudioCategory GetOrAddCategory(string name)
    {
        if (!categories.TryGetValue(name, out AudioCategory cat))
        {
            cat = new AudioCategory { Name = name };
            categories[name] = cat;
        }
        return cat;
    }

    private static AudioController Controller()
    {
        AudioController c = Instance;
        if (c == null)
        {
            Debug.LogWarning("AudioController: no AudioController in the scene");
            return null;
        }
        c.LoadItems();
        return c;
    }

    public static AudioObject Play(string audioID)
    {
        return PlayItem(audioID, false, Vector3.zero, null, 1f, 0f, 0f);
    }

    public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        return PlayItem(audioID, false, Vector3.zero, null, volume, delay, startTime);
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj = null, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        return PlayItem(audioID, true, worldPosition, parentObj, volume, delay, startTime);
    }

    private static AudioObject PlayItem(string audioID, bool positioned, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime)
    {
        AudioController c = Controller();
        if (c == null)
        {
            return null;
        }
        if (audioID == null || !c.items.TryGetValue(audioID, out AudioItem item))
        {
            Debug.LogWarning("AudioController: unknown audio id '" + audioID + "'");
            return null;
        }
        GameObject go = new GameObject("AudioObject " + audioID);
        go.transform.SetParent(parentObj != null ? parentObj : c.transform, false);
        go.transform.position = positioned ? worldPosition : c.transform.position;
        go.AddComponent<AudioSource>();
        AudioObject ao = go.AddComponent<AudioObject>();
        c.audioObjects.Add(ao);
        EngineHost.Record("audio", "play " + audioID);
        ao.Begin(c, item, item.Volume * volume, delay, startTime);
        return ao;
    }

    internal void Forget(AudioObject ao)
    {
        audioObjects.Remove(ao);
    }

    private static List<AudioObject> Live(Func<AudioObject, bool> match)
    {
        List<AudioObject> list = new List<AudioObject>();
        AudioController c = Instance;
        if (c == null)
        {
            return list;
        }
        c.audioObjects.RemoveAll(a => a == null);
        foreach (AudioObject ao in c.audioObjects)
        {
            if (ao.IsPlaying() && match(ao))
            {
                list.Add(ao);
            }
        }
        return list;
    }

    public static bool IsPlaying(string audioID)
    {
        return Live(a => a.audioID == audioID).Count > 0;
    }

    public static List<AudioObject> GetPlayingAudioObjects(bool includePausedAudio = false)
    {
        // includePausedAudio is ignored in both overloads here; only objects whose IsPlaying is
        // true are returned. In the Audio Toolkit the flag adds paused audio to the list.
        return Live(a => true);
    }

    public static List<AudioObject> GetPlayingAudioObjects(string audioID, bool includePausedAudio = false)
    {
        return Live(a => a.audioID == audioID);
    }

    public static bool Stop(string audioID)
    {
        return Stop(audioID, 0f);
    }

    public static bool Stop(string audioID, float fadeOutLength)
    {
        List<AudioObject> list = Live(a => a.audioID == audioID && !a.IsStopping);
        foreach (AudioObject ao in list)
        {
            ao.Stop(fadeOutLength);
        }
        return list.Count > 0;
    }

    public static void StopCategory(string categoryName, float fadeOutLength = 0f)
    {
        foreach (AudioObject ao in Live(a => !a.IsStopping && a.category != null && a.category.Name == categoryName))
        {
            ao.Stop(fadeOutLength);
        }
    }

    public static void SetGlobalVolume(float volume)
    {
        AudioController c = Controller();
        if (c != null)
        {
            c.Volume = volume;
            foreach (AudioObject ao in Live(a => true))
            {
                ao.ApplyToSource();
            }
        }
    }

    public static float GetGlobalVolume()
    {
        AudioController c = Controller();
        return c != null ? c.Volume : 1f;
    }
}
