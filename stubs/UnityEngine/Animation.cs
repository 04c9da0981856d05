// Stand-in for the Unity engine (Animation module): Animator keeps the parameters its controller declares and the triggers it was given; legacy Animation keeps play state for the clip length (a Loop clip plays on); recorded only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    // Scene builders declare the parameters; a name declared without a type takes the type of its first use.
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public RuntimeAnimatorController()
        {
        }

        public RuntimeAnimatorController(string name, params string[] parameterNames)
        {
            this.name = name;
            foreach (string p in parameterNames) Declare(p, 0);
        }

        public RuntimeAnimatorController Declare(string parameterName, AnimatorControllerParameterType type)
        {
            parameters.Add(new AnimatorControllerParameter { name = parameterName, type = type });
            return this;
        }

        // The clips of its states: a trigger or Play of a clip's name enters that clip's state.
        [NonSerialized] List<AnimationClip> clips = new List<AnimationClip>();

        public AnimationClip[] animationClips { get { return clips.ToArray(); } }

        public RuntimeAnimatorController AddClip(AnimationClip clip)
        {
            clips.Add(clip);
            return this;
        }

        internal AnimationClip Clip(string stateName)
        {
            return clips.Find(c => c.name == stateName);
        }

        internal AnimatorControllerParameter Find(string parameterName)
        {
            foreach (var p in parameters)
            {
                if (p.name == parameterName) return p;
            }
            return null;
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public float floatParameter;
    }

    public enum WrapMode { Default = 0, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        public bool legacy;
        public AnimationEvent[] events = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt)
        {
            var list = new List<AnimationEvent>(events) { evt };
            events = list.ToArray();
        }

        // Sends each event the playing clip passed, from time `from` up to `to` (all the rest once `to` reaches the
        // end), by name to the object's behaviours with its float argument.
        internal void Fire(GameObject go, float from, float to, float end)
        {
            foreach (AnimationEvent e in events)
            {
                if (e.time >= from && (e.time < to || to >= end))
                {
                    EngineHost.SendMessage(go, e.functionName, e.floatParameter);
                }
            }
        }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        [NonSerialized] Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] List<string> triggers = new List<string>();
        [NonSerialized] AnimationClip playingClip;
        [NonSerialized] float clipTime;

        public float speed = 1f;
        public bool keepAnimatorControllerStateOnDisable;
        public string currentStateName;
        public float stateTime;
        public float steppedTime;

        public List<string> firedTriggers { get { return triggers; } }

        // Values not set since the last reset read as the controller's defaults; Instantiate leaves the runtime state behind.
        void ResetParameters()
        {
            values.Clear();
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                currentStateName = null;
                stateTime = 0f;
                ResetParameters();
            }
        }

        public bool isInitialized { get { return controller != null && gameObject.activeInHierarchy; } }

        public AnimatorControllerParameter[] parameters
        {
            get { return controller == null ? new AnimatorControllerParameter[0] : controller.parameters.ToArray(); }
        }

        bool Usable(string name, AnimatorControllerParameterType type, bool setting)
        {
            if (controller == null || !gameObject.activeInHierarchy)
            {
                if (setting) Debug.LogWarning("Animator is not playing an AnimatorController");
                return false;
            }
            var p = controller.Find(name);
            if (p != null && p.type == 0) p.type = type;
            if (p == null || p.type != type)
            {
                Debug.LogWarning("Parameter '" + name + "' does not exist.");
                return false;
            }
            return true;
        }

        float Get(string name)
        {
            if (values.TryGetValue(name, out float v)) return v;
            var p = controller != null ? controller.Find(name) : null;
            if (p == null) return 0f;
            return p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                : p.type == AnimatorControllerParameterType.Int ? p.defaultInt
                : p.defaultBool ? 1f : 0f;
        }

        public void SetBool(string name, bool value)
        {
            if (Usable(name, AnimatorControllerParameterType.Bool, true)) values[name] = value ? 1f : 0f;
        }

        public bool GetBool(string name)
        {
            return Usable(name, AnimatorControllerParameterType.Bool, false) && Get(name) != 0f;
        }

        public void SetFloat(string name, float value)
        {
            if (Usable(name, AnimatorControllerParameterType.Float, true)) values[name] = value;
        }

        public float GetFloat(string name)
        {
            return Usable(name, AnimatorControllerParameterType.Float, false) ? Get(name) : 0f;
        }

        /// <summary>
        /// The stub enters the clip state named after the trigger at once and records the call; in
        /// Unity a trigger only acts through a transition in the controller on a later update.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (!Usable(name, AnimatorControllerParameterType.Trigger, true)) return;
            values[name] = 1f;
            triggers.Add(name);
            EngineHost.Record("animator", gameObject.name + " " + name);
            Enter(name);
        }

        void Enter(string stateName)
        {
            AnimationClip clip = controller != null ? controller.Clip(stateName) : null;
            if (clip != null)
            {
                playingClip = clip;
                clipTime = 0f;
                currentStateName = stateName;
                stateTime = 0f;
            }
        }

        void Advance(float deltaTime)
        {
            AnimationClip clip = playingClip;
            if (clip == null || deltaTime <= 0f)
            {
                return;
            }
            float from = clipTime;
            clipTime += deltaTime;
            stateTime = clip.length > 0f ? clipTime / clip.length : 1f;
            if (clipTime >= clip.length)
            {
                playingClip = null;
            }
            clip.Fire(gameObject, from, clipTime, clip.length);
        }

        public void Update(float deltaTime)
        {
            steppedTime += deltaTime * speed;
            Advance(deltaTime * speed);
        }

        private void Update()
        {
            Advance(Time.deltaTime * speed);
        }

        private void OnDisable()
        {
            if (!keepAnimatorControllerStateOnDisable)
            {
                ResetParameters();
                stateTime = 0f;
                playingClip = null;
            }
        }
    }

    [Serializable]
    public class AnimationState
    {
        internal bool playing;
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float weight;
        public bool enabled;

        /// <summary>
        /// A missing or zero-length clip counts as one second in this stub, so normalizedTime never
        /// divides by zero; Unity reports the clip's own length.
        /// </summary>
        public float length { get { return clip != null && clip.length > 0f ? clip.length : 1f; } }

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip;

        List<AnimationState> States()
        {
            if (clip != null && states.Find(s => s.name == clip.name) == null)
            {
                states.Add(new AnimationState { name = clip.name, clip = clip });
            }
            return states;
        }

        public AnimationState this[string name]
        {
            get { return States().Find(s => s.name == name); }
        }

        public bool isPlaying { get { return States().Exists(s => s.playing); } }

        public bool IsPlaying(string name)
        {
            var s = this[name];
            return s != null && s.playing;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in States())
            {
                if (s != state) Rewind(s);
            }
            state.playing = true;
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        static void Rewind(AnimationState s)
        {
            s.playing = false;
            s.enabled = false;
            s.time = 0f;
        }

        public void Stop()
        {
            foreach (var s in States()) Rewind(s);
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Animation.Sample applies the current states to the
        /// object's animated properties.
        /// </summary>
        public void Sample()
        {
        }

        private void Update()
        {
            foreach (var s in States().ToArray())
            {
                if (!s.playing) continue;
                float from = s.time;
                s.time += Time.deltaTime * s.speed;
                if (s.clip != null) s.clip.Fire(gameObject, from, s.time, s.length);
                if (s.time >= s.length && s.clip != null && s.clip.wrapMode == WrapMode.Loop) s.clip.Fire(gameObject, 0f, s.time -= s.length, s.length);
                else if (s.time >= s.length || s.time < 0f) Rewind(s);
            }
        }
    }
}
