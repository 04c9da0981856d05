/*
 * Controls one target point that bunting anchors attach to. Awake resets it to hidden at zero
 * scale. PlayAppearAnimation shows it, and when that tween finishes it starts a pulse made of two
 * tweens that each start the other on completion. An anchor list tracks what is attached: the
 * second anchor fades the target and shows a pin, and dropping back below two restores the target
 * and the pulse. Selection greys the sprites and halts the pulse.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

public class BuntingSnapPoint : MonoBehaviour
{
    public List<GameObject> activeAnchors = new List<GameObject>();

    public SpriteRenderer foregroundTargetSprite;
    public SpriteRenderer backgroundTargetSprite;

    bool isSelected;

    public GameObject pinModel;

    /// <summary>
    /// The latest tween of the pulse loop; stopping it ends the loop, because the next half starts
    /// only from this tween's completion callback.
    /// </summary>
    Pixelplacement.TweenSystem.TweenBase pulseScaleTween;

    private void Awake()
    {
        Reset();
    }

    public void PlayAppearAnimation(float pitch)
    {
        gameObject.SetActive(true);
        Tween.LocalScale(transform, new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 0.0f, Tween.EaseInOutBack, Tween.LoopType.None, null, PlayPulseScaleAnimation);

        AudioObject startAudioObject = AudioController.Play("party_target_appear", 1.0f, 0.15f);
        // Pitch is applied to the returned audio object after playback has started.
        startAudioObject.pitch = pitch;


    }

    public void PlayPulseScaleAnimation()
    {
        pulseScaleTween = Tween.LocalScale(transform, new Vector3(0.6f, 0.6f, 0.6f), 1.0f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, PlayPulseScaleBackAnimation);
    }

    void PlayPulseScaleBackAnimation()
    {
        pulseScaleTween = Tween.LocalScale(transform, new Vector3(0.5f, 0.5f, 0.5f), 1.0f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, PlayPulseScaleAnimation);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            foregroundTargetSprite.color = Color.grey;
            backgroundTargetSprite.color = Color.grey;
            if (pulseScaleTween != null)
            {
                pulseScaleTween.Stop();
                pulseScaleTween = null;
            }
        }
        else
        {
            foregroundTargetSprite.color = Color.white;
            backgroundTargetSprite.color = Color.white;

            // start pulse if not full, or not already playing
            if (!IsFull() && (pulseScaleTween == null || pulseScaleTween.Status != Tween.TweenStatus.Running))
            {
                // The pulse restarts only when fewer than two anchors are attached and no pulse
                // tween is running, so deselecting twice does not stack loops.
                PlayPulseScaleAnimation();
            }
        }

        isSelected = selected;
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public int GetCurrentAnchorCount()
    {
        return activeAnchors.Count;
    }

    public bool IsFull()
    {
        // Full means two or more anchors; a third anchor still counts as full.
        if (GetCurrentAnchorCount() < 2)
            return false;

        return true;
    }

    public bool IsConnectedToSnapPoint(BuntingSnapPoint snapPoint)
    {
        // Two points count as connected when any anchor here shares a transform parent with any
        // anchor there, such as two anchors that are children of the same object.
        for (int i = 0; i < activeAnchors.Count; i++)
        {
            var anchor = activeAnchors[i];
            for (int j = 0; j < snapPoint.activeAnchors.Count; j++)
            {
                var toAnchor = snapPoint.activeAnchors[j];
                if (anchor.transform.parent == toAnchor.transform.parent)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void AddAnchor(GameObject anchor)
    {
        activeAnchors.Add(anchor);

        // This runs on every add once the count is two or more, so a third anchor replays the fade
        // and the pin tween.
        if (activeAnchors.Count >= 2)
        {
            FadeOutTarget();
            ShowPinModel();
        }
    }

    public void ShowPinModel()
    {
        //Pin
        pinModel.gameObject.SetActive(true);
        Tween.LocalScale(pinModel.transform, new Vector3(0.5f, 0.5f, 0.5f), 0.25f, 0.0f, Tween.EaseOutBack);
    }

    public void RemoveAnchor(GameObject anchor)
    {
        // The count taken before removal lets the restore run only on the step from full to not
        // full, such as 2 to 1. The restore is skipped while selected, because SetSelected(false)
        // sets the colour and pulse itself.
        int count = activeAnchors.Count;
        if (activeAnchors.Contains(anchor))
            activeAnchors.Remove(anchor);
        if (!IsSelected() && count >= 2 && activeAnchors.Count < 2)
        {
            Tween.Color(foregroundTargetSprite, foregroundTargetSprite.color, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f, 0.0f, Tween.EaseIn);
            // The pulse restarts from this colour tween's completion, once the target is opaque
            // again.
            Tween.Color(backgroundTargetSprite, backgroundTargetSprite.color, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f, 0.0f, Tween.EaseIn, Tween.LoopType.None, null, PlayPulseScaleAnimation);

            // remove pin too
            Tween.LocalScale(pinModel.transform, new Vector3(0.0f, 0.0f, 0.0f), 0.125f, 0.0f, Tween.EaseOut);
        }

        // The pin shrinks at the full-to-not-full step but is deactivated only when no anchors
        // remain.
        if (activeAnchors.Count == 0)
        {
            pinModel.gameObject.SetActive(false);
        }
    }

    public bool ContainsAnchor(GameObject anchor)
    {
        return activeAnchors.Contains(anchor);
    }

    public void FadeOutTarget()
    {
        if (pulseScaleTween != null)
        {
            pulseScaleTween.Stop();
            pulseScaleTween = null;
        }

        Tween.Color(backgroundTargetSprite, backgroundTargetSprite.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.0f, 0.0f, Tween.EaseIn);
        Tween.Color(foregroundTargetSprite, foregroundTargetSprite.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.0f, 0.0f, Tween.EaseIn);
    }

    public void Reset()
    {
        if (pulseScaleTween != null)
        {
            pulseScaleTween.Stop();
            pulseScaleTween = null;
        }

        // Awake calls this, so the point starts inactive until PlayAppearAnimation. Clearing the
        // list leaves the anchor objects themselves untouched.
        transform.localScale = Vector3.zero;

        foregroundTargetSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        backgroundTargetSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        activeAnchors.Clear();
        pinModel.transform.localScale = Vector3.zero;
        pinModel.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }
}
