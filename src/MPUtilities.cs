/*
 * Gathers small static helpers for shuffling, hierarchy search, UI fades, easing curves, and
 * pointer and network checks. Only the fade runs in steps: FadeTransitionUI starts the outgoing
 * tween, and its completion runs FadeOutComplete. That starts the incoming tween, whose completion
 * runs FadeInComplete. A FadeData object carries the arguments through both callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Pixelplacement;

public static class MPUtilities
{
    private static System.Random rng = new System.Random();

	public static void Shuffle<T>(this IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;
			// Fisher–Yates: k is drawn from 0..n inclusive, so an element may stay in place; lists
			// of zero or one item are untouched.
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

    public static void Shuffle<T>(this T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            // n-- passes the old n to Next, so k ends up in 0..n after the decrement, the same
            // range as the list version. For length 3, the first pass swaps index 2 with 0, 1 or
            // 2.
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

    public static Transform FindDeepChild(this Transform parent, string name)
    {
        // Direct children are checked first, then each child's subtree depth first; the first
        // match wins, and null means none was found.
        Transform result = parent.Find(name);
        if (result != null)
            return result;
        foreach (Transform child in parent)
        {
            result = child.FindDeepChild(name);
            if (result != null)
                return result;
        }
        return null;
    }

    public static void SetButtonsActive(GameObject root, bool state)
    {
        // The true argument includes inactive children. Only the Button components are toggled, so
        // the objects stay visible.
        Button[] buttons = root.GetComponentsInChildren<Button>(true);

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].enabled = state;
        }

    }

    public static void FadeTransitionUI(CanvasGroup from, CanvasGroup to, float duration, Action callbackIn = null, Action callbackOut = null)
    {
        var fadeData = new FadeData() { from = from, to = to, duration = duration, callbackIn = callbackIn, callbackOut = callbackOut };

        from.alpha = 1;
        SetButtonsActive(from.gameObject, false);
        // Cancels any tween still running on this object, so an earlier fade cannot fight this
        // one.
        Tween.Cancel(from.gameObject.GetInstanceID());
        Tween.CanvasGroupAlpha(from, 0, duration, 0, Tween.EaseInOut, Tween.LoopType.None, null, () => FadeOutComplete(fadeData), true);
    }

    private static void FadeOutComplete(object fadeDataObj)
    {
        var fadeData = fadeDataObj as FadeData;

        fadeData.from.gameObject.SetActive(false);
        fadeData.to.gameObject.SetActive(true);
        if (fadeData.callbackOut != null)
        {
            fadeData.callbackOut();
        }
        // callbackOut has already run with the target active, before its alpha is reset to 0 here.
        fadeData.to.alpha = 0;
        SetButtonsActive(fadeData.to.gameObject, false);
        Tween.Cancel(fadeData.to.gameObject.GetInstanceID());
        Tween.CanvasGroupAlpha(fadeData.to, 1, fadeData.duration, 0, Tween.EaseInOut, Tween.LoopType.None, null, () => FadeInComplete(fadeData), true);
    }

    private static void FadeInComplete(object fadeDataObj)
    {
        var fadeData = fadeDataObj as FadeData;

        // The target's buttons stay disabled through the fade in and come back on only here,
        // before callbackIn runs.
        SetButtonsActive(fadeData.to.gameObject, true);
        if (fadeData.callbackIn != null)
        {
            fadeData.callbackIn();
        }
    }

    public static float easeInBack(float start, float end, float val, float overshoot = 1)
    {
        // val is progress from 0 to 1 and end becomes the distance to travel: val 0 returns start,
        // val 1 returns the original end, and the curve dips below start in between.
        end -= start;
        val = val / 1f;
        float s = 1.70158f * overshoot;
        return end * (val) * val * ((s + 1) * val - s) + start;
    }

    public static float easeOutBack(float start, float end, float val, float overshoot = 1)
    {
        float s = 1.70158f * overshoot;
        end -= start;
        val = (val / 1) - 1;
        return end * ((val) * val * ((s + 1) * val + s) + 1) + start;
    }

    public static float easeInOutBack(float start, float end, float val, float overshoot = 1)
    {
        float s = 1.70158f * overshoot;
        end -= start;
        // Doubling val splits the curve into an ease-in first half and an ease-out second half. At
        // val 0.5, the second branch gives end / 2 * 1 + start, the midpoint.
        val = val / (1f / 2);
        if (val < 1)
        {
            s *= (1.525f * overshoot);
            return end / 2 * (val * val * (((s) + 1) * val - s)) + start;
        }
        val -= 2;
        s *= (1.525f * overshoot);
        return end / 2 * ((val) * val * (((s) + 1) * val + s) + 2) + start;
    }

    // UI MUST HAVE RAYCAST TARGET ENABLED ON GRAPHIC
    public static bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        // Needs an EventSystem in the scene; a hit on any raycaster counts.
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    // UI MUST HAVE RAYCAST TARGET ENABLED ON GRAPHIC
    public static bool IsPointerOverUIGameObject(GameObject uiGameObject)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject == uiGameObject)
                return true;
        }
        return false;
    }

    public static bool HasParameter(string paramName, Animator animator)
    {
        if (!animator.isInitialized)
            return false;
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }

    public static IEnumerator CheckInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        // Any error is read as no connection; the callback runs once after the request finishes.
        if (www.error != null)
        {
            action(false);
        }
        else {
            action(true);
        }
        www.Dispose();
    }

}

/// <summary>
/// Carries the fade arguments from FadeTransitionUI through both tween completion callbacks.
/// </summary>
public class FadeData
{
    public CanvasGroup from;
    public CanvasGroup to;
    public float duration;
    public Action callbackIn;
    public Action callbackOut;
}
