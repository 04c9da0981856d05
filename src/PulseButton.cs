/*
 * Makes the object pulse while enabled by chaining two tweens whose completion callbacks start
 * each other: one scales up to a target, the next back to unit scale. A full pulse therefore takes
 * twice duration.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class PulseButton : MonoBehaviour {

    public Vector3 maxScale = new Vector3(1.1f,1.1f,1.1f);
    public Vector3 extraMaxScale = new Vector3(1.3f,1.3f,1.3f);
    public int extraMaxScaleFrequency = 3;

    public float duration = 0.75f;

        
    private Vector3 defaultScale;
    private TweenBase scaleTween;
    private int pulseCount;

    void Awake () {
        defaultScale = transform.localScale;
    }

    void OnEnable () {
        pulseCount = 0;
        PlayPulse(extraMaxScale);
    }

    void PlayPulse(Vector3 targetScale) {
        scaleTween = Tween.LocalScale(transform, targetScale, duration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, ScaleUpComplete);
    }

    void ScaleUpComplete() { 
        scaleTween = Tween.LocalScale(transform, Vector3.one, duration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, ScaleDownComplete);
    }

    /// <summary>
    /// Every extraMaxScaleFrequency-th pulse is the larger one. With the default of 3, the sequence
    /// after enabling is extra, max, max, extra, max, max.
    /// </summary>
    void ScaleDownComplete() {
        pulseCount++;
        Vector3 targetScale = maxScale;
        if(pulseCount >= extraMaxScaleFrequency)
        {
            targetScale = extraMaxScale;
            pulseCount = 0;
        }
        PlayPulse(targetScale);
    }

    void OnDisable () {
        if(scaleTween != null) { 
            scaleTween.Stop();
            scaleTween = null;
            // Restores the scale captured in Awake, since the loop itself returns to unit scale
            // rather than to that scale.
            transform.localScale = defaultScale;
        }
    }
}
