// Stand-in for the Unity engine (Director module): PlayableDirector keeps bindings and play state for the asset's duration, then stops; recorded only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }

    public struct PlayableBinding
    {
        public Object sourceObject { get; set; }
        public string streamName { get; set; }
    }

    public class PlayableAsset : ScriptableObject
    {
        public double durationSeconds;

        public virtual double duration { get { return durationSeconds; } }

        public virtual IEnumerable<PlayableBinding> outputs { get { yield break; } }
    }

    public class PlayableDirector : Behaviour
    {
        [Serializable]
        class Binding
        {
            public Object key;
            public Object value;
        }

        // A list of plain pairs, so Instantiate remaps bound objects that live inside the cloned hierarchy.
        List<Binding> bindings = new List<Binding>();

        public PlayableAsset playableAsset;
        public PlayState state = PlayState.Paused;
        public double time;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.None;
        public int graphBuilds;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }

        string AssetName { get { return playableAsset != null ? playableAsset.name : "null"; } }

        public Object GetGenericBinding(Object key)
        {
            Binding b = bindings.Find(x => ReferenceEquals(x.key, key));
            return b != null ? b.value : null;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            ClearGenericBinding(key);
            bindings.Add(new Binding { key = key, value = value });
        }

        public void ClearGenericBinding(Object key)
        {
            bindings.RemoveAll(x => ReferenceEquals(x.key, key));
        }

        /// <summary>
        /// Only counts calls and builds no playable graph from the asset, unlike Unity, whose
        /// RebuildGraph recreates the graph.
        /// </summary>
        public void RebuildGraph()
        {
            graphBuilds++;
        }

        public void Play()
        {
            if (playableAsset == null) return;
            state = PlayState.Playing;
            EngineHost.Record("director", "play " + AssetName);
            played?.Invoke(this);
        }

        public void Stop()
        {
            bool wasRunning = state == PlayState.Playing || time > 0.0;
            state = PlayState.Paused;
            time = 0.0;
            if (!wasRunning) return;
            EngineHost.Record("director", "stop " + AssetName);
            stopped?.Invoke(this);
        }

        private void OnDisable()
        {
            if (state == PlayState.Playing || time > 0.0) Stop();
        }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop && duration > 0.0)
            {
                time %= duration;
            }
            else if (extrapolationMode == DirectorWrapMode.Hold)
            {
                time = duration;
            }
            else
            {
                Stop();
            }
        }
    }
}
