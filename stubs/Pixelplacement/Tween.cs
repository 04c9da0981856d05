// Replacement for the Pixelplacement tween library: the static Tween API (transform, colour, alpha, value and spline tweens) and its ease curves.
using System;
using Pixelplacement.TweenSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Pixelplacement
{
    public static class Tween
    {
        public enum LoopType { None, Loop, PingPong }

        public enum TweenStatus { Delayed, Running, Canceled, Stopped, Finished }

        public enum TweenType { Position, LocalPosition, Rotation, LocalRotation, Rotate, LocalScale, Color, ShaderColor, CanvasGroupAlpha, Value, Spline }

        private static AnimationCurve Curve(params float[] k)
        {
            Keyframe[] keys = new Keyframe[k.Length / 4];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(k[i * 4], k[i * 4 + 1], k[i * 4 + 2], k[i * 4 + 3]);
            }
            return new AnimationCurve(keys);
        }

        public static AnimationCurve EaseLinear { get; } = Curve(0, 0, 1, 1, 1, 1, 1, 1);
        public static AnimationCurve EaseIn { get; } = Curve(0, 0, 0, 0, 1, 1, 2, 2);
        public static AnimationCurve EaseOut { get; } = Curve(0, 0, 2, 2, 1, 1, 0, 0);
        public static AnimationCurve EaseInOut { get; } = Curve(0, 0, 0, 0, 1, 1, 0, 0);
        public static AnimationCurve EaseInStrong { get; } = Curve(0, 0, 0, 0, 1, 1, 3, 3);
        public static AnimationCurve EaseInOutStrong { get; } = Curve(0, 0, 0, 0, 0.5f, 0.5f, 3, 3, 1, 1, 0, 0);
        public static AnimationCurve EaseOutBack { get; } = Curve(0, 0, 3, 3, 0.7f, 1.1f, 0, 0, 1, 1, 0, 0);
        public static AnimationCurve EaseInOutBack { get; } = Curve(0, 0, 0, 0, 0.2f, -0.1f, 0, 0, 0.8f, 1.1f, 0, 0, 1, 1, 0, 0);
        // Swings past the target and back, settling at the start value.
        public static AnimationCurve EaseWobble { get; } = Curve(0, 0, 0, 0, 0.15f, 1, 0, 0, 0.35f, -0.6f, 0, 0, 0.55f, 0.35f, 0, 0, 0.75f, -0.15f, 0, 0, 1, 0, 0, 0);

        private static TweenBase Run(TweenType type, UnityEngine.Object target, int id, float duration, float delay, AnimationCurve curve, LoopType loop,
            Action startCallback, Action completeCallback, bool obeyTimescale, Action capture, Action<float> apply)
        {
            TweenBase tween = new TweenBase(type, target, id, duration, delay, curve, loop, startCallback, completeCallback, obeyTimescale, capture, apply);
            if (delay <= 0f && type != TweenType.Value)
            {
                foreach (TweenBase other in TweenEngine.tweens.ToArray())
                {
                    if (other.tweenType == type && other.targetInstanceID == id && other.Status == TweenStatus.Running)
                    {
                        other.Stop();
                    }
                }
            }
            TweenEngine.Add(tween);
            if (delay <= 0f)
            {
                tween.Begin();
            }
            return tween;
        }

        private static TweenBase Run(TweenType type, UnityEngine.Object target, float duration, float delay, AnimationCurve curve, LoopType loop,
            Action startCallback, Action completeCallback, bool obeyTimescale, Action capture, Action<float> apply)
        {
            int id = target != null ? target.GetInstanceID() : 0;
            return Run(type, target, id, duration, delay, curve, loop, startCallback, completeCallback, obeyTimescale, capture, apply);
        }

        private static UnityEngine.Color LerpColor(UnityEngine.Color a, UnityEngine.Color b, float t)
        {
            return new UnityEngine.Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static TweenBase Position(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Vector3 from = Vector3.zero;
            return Run(TweenType.Position, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.position, t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static TweenBase LocalPosition(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Vector3 from = Vector3.zero;
            return Run(TweenType.LocalPosition, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.localPosition, t => target.localPosition = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static TweenBase LocalPosition(Transform target, Vector3 startValue, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(TweenType.LocalPosition, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => target.localPosition = startValue, t => target.localPosition = Vector3.LerpUnclamped(startValue, endValue, t));
        }

        public static TweenBase LocalScale(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Vector3 from = Vector3.zero;
            return Run(TweenType.LocalScale, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.localScale, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static TweenBase Rotation(Transform target, Quaternion endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Quaternion from = Quaternion.identity;
            return Run(TweenType.Rotation, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.rotation, t => target.rotation = Quaternion.SlerpUnclamped(from, endValue, t));
        }

        public static TweenBase Rotation(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Rotation(target, Quaternion.Euler(endValue), duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale);
        }

        public static TweenBase LocalRotation(Transform target, Quaternion endValue, float duration, float delay = 0f, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Quaternion from = Quaternion.identity;
            return Run(TweenType.LocalRotation, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.localRotation, t => target.localRotation = Quaternion.SlerpUnclamped(from, endValue, t));
        }

        public static TweenBase LocalRotation(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return LocalRotation(target, Quaternion.Euler(endValue), duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale);
        }

        public static TweenBase Rotate(Transform target, Vector3 amount, Space space, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Quaternion from = Quaternion.identity;
            return Run(TweenType.Rotate, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = space == Space.Self ? target.localRotation : target.rotation,
                t =>
                {
                    if (space == Space.Self)
                    {
                        target.localRotation = from * Quaternion.Euler(amount * t);
                    }
                    else
                    {
                        target.rotation = Quaternion.Euler(amount * t) * from;
                    }
                });
        }

        public static TweenBase Color(Image target, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            UnityEngine.Color from = endValue;
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.color, t => target.color = LerpColor(from, endValue, t));
        }

        public static TweenBase Color(Image target, UnityEngine.Color startValue, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => target.color = startValue, t => target.color = LerpColor(startValue, endValue, t));
        }

        public static TweenBase Color(SpriteRenderer target, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            UnityEngine.Color from = endValue;
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.color, t => target.color = LerpColor(from, endValue, t));
        }

        public static TweenBase Color(SpriteRenderer target, UnityEngine.Color startValue, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => target.color = startValue, t => target.color = LerpColor(startValue, endValue, t));
        }

        public static TweenBase Color(Material target, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            UnityEngine.Color from = endValue;
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.color, t => target.color = LerpColor(from, endValue, t));
        }

        public static TweenBase Color(Renderer target, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Material material = null;
            UnityEngine.Color from = endValue;
            return Run(TweenType.Color, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () =>
                {
                    material = target.material;
                    from = material.color;
                },
                t => material.color = LerpColor(from, endValue, t));
        }

        public static TweenBase ShaderColor(Material target, string propertyName, UnityEngine.Color startValue, UnityEngine.Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(TweenType.ShaderColor, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => target.SetColor(propertyName, startValue), t => target.SetColor(propertyName, LerpColor(startValue, endValue, t)));
        }

        public static TweenBase CanvasGroupAlpha(CanvasGroup target, float endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            float from = endValue;
            return Run(TweenType.CanvasGroupAlpha, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                () => from = target.alpha, t => target.alpha = from + (endValue - from) * t);
        }

        public static TweenBase Value(float startValue, float endValue, Action<float> valueUpdatedCallback, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            // A value tween has no target; a destroyed owner of the callback ends it silently.
            UnityEngine.Object owner = valueUpdatedCallback?.Target as UnityEngine.Object;
            return Run(TweenType.Value, owner, 0, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale,
                null, t => valueUpdatedCallback?.Invoke(startValue + (endValue - startValue) * t));
        }

        public static TweenBase Spline(Spline spline, Transform target, float startPercentage, float endPercentage, bool faceDirection, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            return Run(TweenType.Spline, target, duration, delay, easeCurve, loop, startCallback, completeCallback, obeyTimescale, null,
                t =>
                {
                    if (spline == null)
                    {
                        return;
                    }
                    float p = startPercentage + (endPercentage - startPercentage) * t;
                    target.position = spline.GetPosition(p);
                    if (faceDirection)
                    {
                        Vector3 dir = spline.Forward(p) * (endPercentage < startPercentage ? -1f : 1f);
                        if (dir.sqrMagnitude > 1e-12f)
                        {
                            target.rotation = Quaternion.LookRotation(dir);
                        }
                    }
                });
        }

        public static void Cancel(int targetInstanceID)
        {
            foreach (TweenBase tween in Matching(targetInstanceID))
            {
                tween.Cancel();
            }
        }

        private static TweenBase[] Matching(int id)
        {
            return TweenEngine.tweens.FindAll(t => t.Active && id != 0 && (t.targetInstanceID == id || t.targetGameObjectID == id)).ToArray();
        }
    }
}
