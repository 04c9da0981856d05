using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;

public class BaseScreen : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    protected Action backButtonMethod;

    protected float transitionDuration = 0.25f;

    /// <summary>
    /// Any subclass with a public parameterless BackButtonPressed gets it bound to the Escape key.
    /// A signature with parameters would make CreateDelegate throw.
    /// </summary>
    virtual protected void Awake()
    {
        // === Search for the BackButtonPressed method at runtime ===
        MethodInfo method = GetType().GetMethod("BackButtonPressed");

        if (method != null)
        {
            backButtonMethod = Delegate.CreateDelegate(typeof(Action), this, method) as Action;
        }
    }

    virtual protected void Update()
    {
        if (backButtonMethod != null &&
            Input.GetKeyDown(KeyCode.Escape))
        {
            backButtonMethod();
        }
    }

    public void Enable()
    {
        Enable(null);
    }

    public void Disable()
    {
        Disable(null);
    }

    /// <summary>
    /// With no callback, the object is still deactivated at the end.
    /// </summary>
    public virtual void Disable(System.Action callback, bool instant = false)
    {
        // Treat as instant if there's no CanvasGroup to set alpha for
        if (!instant && canvasGroup != null)
        {
            TransitionOutScreen(callback);
        }
        else
        {
            TransitionOutComplete(callback);
        }
    }

    /// <summary>
    /// The object is activated first so the fade-in tween can run on it.
    /// </summary>
    public virtual void Enable(Action callback, bool instant = false)
    {
        gameObject.SetActive(true);

        // Treat as instant if there's no CanvasGroup to set alpha for
        if (!instant && canvasGroup != null)
        {
            TransitionInScreen(callback);
        }
        else
        {
            TransitionInComplete(callback);
        }
    }

    #region Screen Transition Methods

    // Handles the actual tweening for the screen fade
    public virtual void TransitionInScreen(System.Object callback = null)
    {
        // Make sure alpha starts at 0
        canvasGroup.alpha = 0;

        // Disable all button interactions while screen is tweening
        MPUtilities.SetButtonsActive(gameObject, false);

        // Kill existing tweens
        Tween.Cancel(GetInstanceID());

        Tween.CanvasGroupAlpha(canvasGroup, 1, transitionDuration, 0, Tween.EaseInOut, Tween.LoopType.None, null, () =>
        {
            TransitionInComplete(callback);
        });
    }

    // Handles the actual tweening for the screen fade
    public virtual void TransitionOutScreen(System.Object callback = null)
    {
        // Make sure alpha starts at 1
        canvasGroup.alpha = 1;

        // Disable all button interactions while screen is tweening
        MPUtilities.SetButtonsActive(gameObject, false);

        // Kill existing tweens
        Tween.Cancel(GetInstanceID());

        Tween.CanvasGroupAlpha(canvasGroup, 0, transitionDuration, 0, Tween.EaseInOut, Tween.LoopType.None, null, () =>
        {
            TransitionOutComplete(callback);
        });
    }

    // Called when the transition has been fully completed, to enable buttons etc.
    public virtual void TransitionInComplete(System.Object callback = null)
    {
        // Always re-enable the buttons for this screen
        MPUtilities.SetButtonsActive(gameObject, true);

        // If we specified a callback object, invoke it
        if (callback != null)
        {
            (callback as Action)();
        }
    }

    // Called when the transition has been fully completed
    public virtual void TransitionOutComplete(System.Object callback = null)
    {
        // Always disable the screen gameobject after it's transitioned out
        gameObject.SetActive(false);

        // If we specified a callback object, invoke it
        if (callback != null)
        {
            (callback as Action)();
        }
    }

    #endregion
}
