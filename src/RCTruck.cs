/*
 * Plays the drive animation while tweening the truck along a randomly chosen spline for 5 seconds,
 * then clears the flag when the tween completes.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class RCTruck : MonoBehaviour
{
    public Animator animator;
    public Spline[] splinePaths;

    private TweenBase movementSpline; 

    [ContextMenu("PlayMoveAlongPath")]
    public void PlayMoveAlongPath()
    {
        animator.SetBool("drive", true);
        movementSpline = Tween.Spline(GetRandomSplinePath(), transform, 0f, 1f, true, 5f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, MoveAlongPathComplete);
    }

    void MoveAlongPathComplete()
    {
        animator.SetBool("drive", false);
    }

    Spline GetRandomSplinePath()
    {
        // Integer Random.Range excludes the upper bound, so any index from 0 to Length-1 can be
        // chosen.
        int i = Random.Range(0, splinePaths.Length);
        return splinePaths[i];
    }
}
