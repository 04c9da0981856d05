// Replacement for the Pixelplacement tween library: TweenBase (one running tween) and the hidden engine that ticks them.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Pixelplacement.TweenSystem
{
    public class TweenBase
    {
        public int targetInstanceID;
        public Tween.TweenType tweenType;
        public float delay;
        public float duration;
        public AnimationCurve curve;
        public Tween.LoopType loopType;
        public Action startCallback;
        public Action completeCallback;
        public bool obeyTimescale;

        public Tween.TweenStatus Status { get; private set; }

        internal UnityEngine.Object target;
        internal int targetGameObjectID;
        private readonly Action capture;
        private readonly Action<float> apply;
        private float waited;
        private float elapsed;
        private bool started;

        internal TweenBase(Tween.TweenType type, UnityEngine.Object target, int id, float duration, float delay, AnimationCurve curve,
            Tween.LoopType loop, Action startCallback, Action completeCallback, bool obeyTimescale, Action capture, Action<float> apply)
        {
            tweenType = type;
            this.target = target;
            targetInstanceID = id;
            Component component = target as Component;
            targetGameObjectID = id != 0 && component != null ? component.gameObject.GetInstanceID() : id;
            this.duration = duration;
            this.delay = delay;
            this.curve = curve;
            loopType = loop;
            this.startCallback = startCallback;
            this.completeCallback = completeCallback;
            this.obeyTimescale = obeyTimescale;
            this.capture = capture;
            this.apply = apply;
            Status = Tween.TweenStatus.Delayed;
        }

        internal bool TargetAlive => ReferenceEquals(target, null) ? tweenType == Tween.TweenType.Value : target != null;

        internal bool Active => Status == Tween.TweenStatus.Delayed || Status == Tween.TweenStatus.Running;

        private float Ease(float t) => curve == null ? t : curve.Evaluate(t);

        internal void Begin()
        {
            started = true;
            Status = Tween.TweenStatus.Running;
            capture?.Invoke();
            startCallback?.Invoke();
        }

        internal void Tick()
        {
            if (!Active)
            {
                return;
            }
            if (!TargetAlive)
            {
                Status = Tween.TweenStatus.Stopped;
                return;
            }
            float dt = obeyTimescale ? Time.deltaTime : Time.unscaledDeltaTime;
            if (!started)
            {
                waited += dt;
                if (waited < delay - 1e-5f)
                {
                    return;
                }
                dt = Mathf.Max(0f, waited - delay);
                Begin();
                if (!Active || !TargetAlive)
                {
                    return;
                }
            }
            elapsed += dt;
            if (loopType == Tween.LoopType.None || duration <= 0f)
            {
                if (elapsed >= duration - 1e-5f)
                {
                    Complete();
                }
                else
                {
                    apply(Ease(elapsed / duration));
                }
            }
            else if (loopType == Tween.LoopType.Loop)
            {
                apply(Ease((elapsed % duration) / duration));
            }
            else
            {
                float cycle = elapsed % (2f * duration);
                apply(Ease(cycle <= duration ? cycle / duration : 2f - cycle / duration));
            }
        }

        private void Complete()
        {
            Status = Tween.TweenStatus.Finished;
            apply(Ease(1f));
            completeCallback?.Invoke();
        }

        public void Stop()
        {
            if (Active)
            {
                Status = Tween.TweenStatus.Stopped;
            }
        }

        public void Cancel()
        {
            if (!Active)
            {
                return;
            }
            Status = Tween.TweenStatus.Canceled;
            if (started && TargetAlive)
            {
                apply(0f);
            }
        }
    }

    public class TweenEngine : MonoBehaviour
    {
        private static TweenEngine instance;
        internal static readonly List<TweenBase> tweens = new List<TweenBase>();

        internal static void Add(TweenBase tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("(Tween Engine)");
                instance = go.AddComponent<TweenEngine>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(tween);
        }

        private void Update()
        {
            if (instance != this)
            {
                return;
            }
            ExceptionDispatchInfo error = null;
            TweenBase[] snapshot = tweens.ToArray();
            foreach (TweenBase tween in snapshot)
            {
                try
                {
                    tween.Tick();
                }
                catch (Exception e)
                {
                    error ??= ExceptionDispatchInfo.Capture(e);
                }
            }
            tweens.RemoveAll(t => !t.Active);
            error?.Throw();
        }
    }
}
