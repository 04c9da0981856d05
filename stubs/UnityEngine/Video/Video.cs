// Stand-in for the Unity engine (Video module): VideoPlayer prepares on a later frame, plays for the content length and fires its events; recorded only.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public static readonly Dictionary<string, double> UrlLengths = new Dictionary<string, double>();
        public static readonly HashSet<string> FailingUrls = new HashSet<string>();
        public static double DefaultUrlLength = 5.0;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        public event ErrorEventHandler errorReceived;

        string urlValue;
        VideoClip clipValue;
        bool preparing;
        int prepareFrame;
        bool prepared;
        bool playRequested;
        bool playing;
        bool paused;

        public VideoSource source;
        public double time;
        public float playbackSpeed = 1f;
        public bool playOnAwake;
        public bool isLooping;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public readonly Dictionary<ushort, AudioSource> targetAudioSources = new Dictionary<ushort, AudioSource>();

        public string url
        {
            get { return urlValue; }
            set
            {
                if (urlValue == value && source == VideoSource.Url) return;
                Reset();
                urlValue = value;
                source = VideoSource.Url;
            }
        }

        public VideoClip clip
        {
            get { return clipValue; }
            set
            {
                if (clipValue == value && source == VideoSource.VideoClip) return;
                Reset();
                clipValue = value;
                source = VideoSource.VideoClip;
            }
        }

        string ContentName { get { return source == VideoSource.Url ? urlValue : (clipValue != null ? clipValue.name : "null"); } }

        /// <summary>
        /// Unity reads the length from the content. Here a URL's length comes from the static
        /// UrlLengths table, or DefaultUrlLength for any URL not in it, and nothing is loaded.
        /// </summary>
        public double length
        {
            get
            {
                if (source == VideoSource.VideoClip) return clipValue != null ? clipValue.length : 0.0;
                if (string.IsNullOrEmpty(urlValue)) return 0.0;
                return UrlLengths.TryGetValue(urlValue, out double l) ? l : DefaultUrlLength;
            }
        }

        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>
        /// The audio source is only stored; unlike Unity, this stub produces no sound on any output
        /// mode.
        /// </summary>
        public void SetTargetAudioSource(ushort trackIndex, AudioSource audioSource) { targetAudioSources[trackIndex] = audioSource; }

        void Reset()
        {
            preparing = false;
            prepared = false;
            playRequested = false;
            playing = false;
            paused = false;
            time = 0.0;
        }

        public void Prepare()
        {
            if (prepared || preparing) return;
            preparing = true;
            prepareFrame = Time.frameCount;
            EngineHost.Record("video", "prepare " + ContentName);
        }

        public void Play()
        {
            if (prepared)
            {
                Begin();
                return;
            }
            playRequested = true;
            playing = true;
            paused = false;
            Prepare();
        }

        void Begin()
        {
            playRequested = false;
            playing = true;
            paused = false;
            EngineHost.Record("video", "play " + ContentName);
            started?.Invoke(this);
        }

        public void Pause()
        {
            if (playing) paused = true;
        }

        public void Stop()
        {
            if (playing || prepared || preparing) EngineHost.Record("video", "stop " + ContentName);
            Reset();
        }

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        private void OnDisable()
        {
            Reset();
        }

        /// <summary>
        /// Unlike Unity's asynchronous loading, preparation completes in the first Update on a
        /// frame later than Prepare. It fails only for missing content or a URL in FailingUrls, and
        /// playback time advances by unscaled frame time times playbackSpeed.
        /// </summary>
        private void Update()
        {
            if (preparing && Time.frameCount > prepareFrame)
            {
                preparing = false;
                bool noContent = source == VideoSource.Url ? string.IsNullOrEmpty(urlValue) : clipValue == null;
                if (noContent || (source == VideoSource.Url && FailingUrls.Contains(urlValue)))
                {
                    string message = noContent ? "No video content set" : "Cannot read file " + urlValue;
                    EngineHost.Record("video", "error " + ContentName + ": " + message);
                    Reset();
                    errorReceived?.Invoke(this, message);
                    return;
                }
                prepared = true;
                prepareCompleted?.Invoke(this);
                if (playRequested && playing && !paused) Begin();
                return;
            }
            if (!prepared || !playing || paused || playRequested) return;
            time += Time.unscaledDeltaTime * playbackSpeed;
            double len = length;
            if (time >= len)
            {
                EngineHost.Record("video", "end " + ContentName);
                if (isLooping && len > 0.0)
                {
                    time %= len;
                }
                else
                {
                    playing = false;
                    time = 0.0;
                }
                loopPointReached?.Invoke(this);
            }
        }
    }
}
