// Stand-in for the Unity engine (Audio module): AudioSource keeps its settings and play state for the clip length; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        /// <summary>
        /// Unity exposes a clip's length as a read-only property; in this stub it is a public field
        /// that can be written.
        /// </summary>
        public float length;

        public AudioClip()
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float delay;
        List<float> oneShots = new List<float>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float time;
        /// <summary>
        /// playCount exists only in this stub: it counts each start that gets past the disabled and
        /// null-clip checks, and Unity's AudioSource has no such member.
        /// </summary>
        public int playCount;

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delaySeconds)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null) return;
            playing = true;
            paused = false;
            delay = delaySeconds;
            time = 0f;
            playCount++;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0f;
            oneShots = new List<float>();
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (oneShots.Count > 0)
            {
                var left = new List<float>();
                foreach (float t in oneShots)
                {
                    if (t - dt > 0f) left.Add(t - dt);
                }
                oneShots = left;
            }
            if (!playing || paused || AudioListener.pause) return;
            if (delay > 0f)
            {
                delay -= dt;
                return;
            }
            time += dt * Mathf.Abs(pitch);
            float length = clip != null ? clip.length : 0f;
            if (time >= length)
            {
                if (loop && length > 0f)
                {
                    time %= length;
                }
                else
                {
                    playing = false;
                    time = 0f;
                }
            }
        }
    }
}
