// Replacement for the ClockStone Audio Toolkit: AudioObject, one playing instance of an audio item.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    private AudioController controller;
    private float itemVolume = 1f;
    private float pitchValue = 1f;
    private float delayLeft;
    private float elapsed;
    private float fade = 1f;
    private float fadeFrom = 1f;
    private float fadeTo = 1f;
    private float fadeLength;
    private float fadeTime;
    private bool stopAfterFade;
    private bool finished;

    public string audioID { get; private set; }
    public AudioItem audioItem { get; private set; }
    public AudioCategory category { get { return audioItem != null ? audioItem.category : null; } }
    public bool IsStopping { get { return stopAfterFade || finished; } }

    public float volume
    {
        get { return itemVolume; }
        set { itemVolume = value; ApplyToSource(); }
    }

    public float volumeTotal
    {
        get
        {
            float global = controller != null ? controller.Volume : 1f;
            float cat = category != null ? category.Volume : 1f;
            return itemVolume * fade * cat * global;
        }
    }

    public float pitch
    {
        get { return pitchValue; }
        set { pitchValue = value; ApplyToSource(); }
    }

    internal void Begin(AudioController owner, AudioItem item, float vol, float delay, float startTime)
    {
        controller = owner;
        audioItem = item;
        audioID = item.Name;
        itemVolume = vol;
        delayLeft = delay;
        elapsed = startTime;
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.loop = item.Loop;
        }
        ApplyToSource();
    }

    internal void ApplyToSource()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.volume = volumeTotal;
            source.pitch = pitchValue;
        }
    }

    public bool IsPlaying()
    {
        return !finished && audioItem != null;
    }

    public void FadeIn(float fadeInTime)
    {
        StartFade(0f, 1f, fadeInTime, false);
    }

    public void FadeOut(float fadeOutLength)
    {
        StartFade(fade, 0f, fadeOutLength, false);
    }

    public void Stop()
    {
        Stop(0f);
    }

    public void Stop(float fadeOutLength)
    {
        if (IsStopping)
        {
            return;
        }
        EngineHost.Record("audio", "stop " + audioID);
        if (fadeOutLength > 0f && delayLeft <= 0f)
        {
            StartFade(fade, 0f, fadeOutLength, true);
        }
        else
        {
            Finish();
        }
    }

    public void DestroyAudioObject()
    {
        Finish();
    }

    private void StartFade(float from, float to, float length, bool stop)
    {
        stopAfterFade |= stop;
        fadeFrom = from;
        fadeTo = to;
        fadeLength = length;
        fadeTime = 0f;
        if (length <= 0f)
        {
            fade = to;
            if (stopAfterFade)
            {
                Finish();
                return;
            }
        }
        else
        {
            fade = from;
        }
        ApplyToSource();
    }

    private void Finish()
    {
        if (finished)
        {
            return;
        }
        finished = true;
        if (controller != null)
        {
            controller.Forget(this);
        }
        Destroy(gameObject);
    }

    private void Update()
    {
        if (finished)
        {
            return;
        }
        float dt = Time.unscaledDeltaTime;
        if (delayLeft > 0f)
        {
            delayLeft -= dt;
            return;
        }
        if (fadeLength > 0f && fadeTime < fadeLength)
        {
            fadeTime += dt;
            fade = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeLength);
            ApplyToSource();
            if (fadeTime >= fadeLength && stopAfterFade)
            {
                Finish();
                return;
            }
        }
        // Unlike the toolkit, whose AudioObject plays the item's clip through its AudioSource,
        // this stub never assigns or plays a clip. The end of playback is only timed: elapsed
        // grows by unscaled frame time times |pitch|, so a non-looping item of Length 3 at pitch 2
        // finishes after 1.5 s, and an item of Length 0 never finishes by itself.
        elapsed += dt * Mathf.Abs(pitchValue);
        if (audioItem.Length > 0f && !audioItem.Loop && elapsed >= audioItem.Length)
        {
            Finish();
        }
    }

    private void OnDestroy()
    {
        finished = true;
        if (controller != null)
        {
            controller.Forget(this);
        }
    }
}
