/*
 * Stores where and how a goal part should snap, and fades its outline sprite in or out. It tracks
 * a four-state visibility value, which the picker reads through IsVisible.
 */
using UnityEngine;
using Pixelplacement;

public class GoalPartStencil : MonoBehaviour
{
    public enum StencilType
    {
        Left, // 0
        TopLeft, // 1
        TopRight, // 2
        Right, // 3
    }

    public SpriteRenderer spriteRenderer;
    public Vector3 partSnapPos;
    public Vector3 partSnapRot;
    /// <summary>
    /// Passed on to the goal part when the part snaps to this stencil.
    /// </summary>
    public StencilType stencilType;

    private enum StencilState
    {
        Hidden,
        FadingIn,
        Visible,
        FadingOut
    }

    private StencilState currentState;
    private bool isCompleted;

    public void FadeIn(bool instant)
    {
        var fromColor = new Color(1f, 1f, 1f, 0f);
        var toColor = new Color(1f, 1f, 1f, 1f);

        if (instant)
        {
            spriteRenderer.color = toColor;
            currentState = StencilState.Visible;
        }
        else
        {
            // The tween always starts from full transparency, whatever the current alpha is;
            // FadeInComplete then marks the stencil Visible.
            Tween.Color(spriteRenderer, fromColor, toColor, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, FadeInComplete);
            currentState = StencilState.FadingIn;
        }
    }

    private void FadeInComplete()
    {
        currentState = StencilState.Visible;
    }

    public void FadeOut(bool instant)
    {
        var fromColor = new Color(1f, 1f, 1f, 1f);
        var toColor = new Color(1f, 1f, 1f, 0f);

        if (instant)
        {
            spriteRenderer.color = toColor;
            currentState = StencilState.Hidden;
        }
        else
        {
            Tween.Color(spriteRenderer, fromColor, toColor, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, FadeOutComplete);
            currentState = StencilState.FadingOut;
        }
    }

    private void FadeOutComplete()
    {
        currentState = StencilState.Hidden;
    }

    /// <summary>
    /// FadingIn counts as visible, so a part can be placed while the stencil is still appearing;
    /// FadingOut counts as hidden.
    /// </summary>
    public bool IsVisible()
    {
        if (currentState == StencilState.Visible || currentState == StencilState.FadingIn)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The completed flag is kept separate from visibility and is not changed by fading.
    /// </summary>
    public void SetCompleted(bool completed)
    {
        isCompleted = completed;
    }

    public bool IsCompleted()
    {
        return isCompleted;
    }
}
