/*
 * Drives a toy vehicle along a randomly chosen spline from its list. The vehicle is shown, its
 * drive animation flag is set, and it runs from start to end of the spline over eight seconds at
 * constant speed. When the tween ends, it hides itself and invokes the caller's callback. With
 * useLocalSplinePath, the chosen spline is first moved to the given position, so the path plays
 * around that point.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;
using System;

public class RCVehicle : MonoBehaviour
{
    public Animator animator;
    public Spline[] splinePaths;
    public bool useLocalSplinePath;

    private TweenBase movementSpline;

    private Action completeCallback;

    #region - Methods -

    public void PlayMoveAlongPath(Vector3 happoPos, Action callback = null)
    {
        // Kept in a single field, so starting a new run before the last one finishes replaces the
        // earlier callback.
        completeCallback = callback;

        Spline spline = GetRandomSplinePath();
        if (useLocalSplinePath)
        {
            spline.transform.position = happoPos;
        }

        movementSpline = Tween.Spline(
            spline, 
            transform, 
            0.0f, 
            1.0f, 
            true,
            8.0f,
            0.0f, 
            Tween.EaseLinear, 
            Tween.LoopType.None, 
            null,
            MoveAlongPathComplete, 
            true);

        gameObject.SetActive(true);

        animator.SetBool("drive", true);
    }
	
    private void MoveAlongPathComplete()
    {
        animator.SetBool("drive", false);

        gameObject.SetActive(false);

        if (completeCallback != null)
        {
            completeCallback();
        }
    }

    private Spline GetRandomSplinePath()
	{
        // Integer Random.Range excludes the upper bound, so the index is always valid, provided at
        // least one spline exists.
        int index = UnityEngine.Random.Range(0, splinePaths.Length);

        return splinePaths[index];
	}

    #endregion
}
