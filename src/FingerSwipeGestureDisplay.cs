/*
 * Shows a looping swipe hint: PlayGestureAnimation activates the object and loops a local-position
 * tween from localStartPos to localEndPos over duration seconds, and StopGestureAnimation cancels
 * that tween and hides the object.
 */
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;

public class FingerSwipeGestureDisplay : MonoBehaviour 
{
    public float duration = 0.75f;
    
    public Vector3 localStartPos;
    public Vector3 localEndPos;

    private TweenBase movementTween;
    private bool isActive;

    public void PlayGestureAnimation()
    {
        gameObject.SetActive(true);
        isActive = true;
        movementTween = Tween.LocalPosition(transform, localStartPos, localEndPos, duration, 0f, Tween.EaseInOutStrong, Tween.LoopType.Loop);
    }

    public void StopGestureAnimation()
    {
        if (movementTween != null)
        {
            movementTween.Cancel();
        }
        gameObject.SetActive(false);
        isActive = false;
    }

    public bool IsActive()
    {
        return isActive;
    }
}
