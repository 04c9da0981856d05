/*
 * Pooled cream splat that cycles Ready, OnBoard, ScalingOut and back to Ready. ShowSplat places
 * and activates it and records its spawn time, ScaleOutSplat tweens its scale to zero, and the
 * tween's completion callback hides it, returns it under poolTransform and marks it Ready again.
 * Face splats skip the reparenting and placement and stay where they sit. The spawn time lets a
 * caller find the oldest splat on the board.
 */
using System;
using Pixelplacement;
using UnityEngine;

public class CreamSplat : MonoBehaviour
{
    public Transform poolTransform;

    public bool isFaceSplat;

    /// <summary>
    /// Restored on every ShowSplat, because a scale-out leaves the transform at zero.
    /// </summary>
    private Vector3 defaultScale = Vector3.one;
    private float scaleOutDuration = 0.5f;

    private enum State
    {
        Ready,
        OnBoard,
        ScalingOut,
    }

    private State currentState;
    /// <summary>
    /// Infinity while off the board, so this splat never looks older than one that is on it.
    /// </summary>
    private float spawnTime = float.PositiveInfinity;

    #region Public Functions

    public void ShowSplat(Transform parent, Vector3 pos)
    {
        if (!isFaceSplat)
        {
            transform.parent = parent;
            transform.position = pos;
            // The int overload of Random.Range excludes its maximum, so the x angle is a whole
            // number from 0 to 359.
            transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0, 360), 90.0f, 90.0f);
        }

        transform.localScale = defaultScale;
        gameObject.SetActive(true);
        spawnTime = Time.time;

        currentState = State.OnBoard;
    }

    public void ScaleOutSplat()
    {
        // ScaleOutComplete, run when the tween ends, is what makes the splat Ready again; until
        // then neither IsReady nor IsOnBoard is true.
        Tween.LocalScale(transform, Vector3.zero, scaleOutDuration, 0, Pixelplacement.Tween.EaseIn, Tween.LoopType.None, null, ScaleOutComplete);

        currentState = State.ScalingOut;

    }

    private void ScaleOutComplete()
    {
        gameObject.SetActive(false);

        if (!isFaceSplat)
        {
            // Only non-face splats go back under the pool, matching ShowSplat, which reparents
            // only them.
            transform.parent = poolTransform;
        }

        spawnTime = float.PositiveInfinity;
        currentState = State.Ready;
    }

    #endregion

    public bool IsReady()
    {
        return currentState == State.Ready;
    }

    public bool IsOnBoard()
    {
        return currentState == State.OnBoard;
    }

    public float GetSpawnTime()
    {
        return spawnTime;
    }
}
