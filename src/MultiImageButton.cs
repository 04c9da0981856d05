/*
 * Extends the UI Button so that a colour-tint transition recolours every Graphic under the target
 * graphic, not just the target itself. DoStateTransition picks the colour for the new state. While
 * the object is active in the hierarchy, it then does one of three things: fades all the cached
 * graphics to that colour, does nothing, or passes other transition kinds to the base Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MultiImageButton : Button {

    private Graphic[] m_graphics;

    protected Graphic[] Graphics {
        get {
            if (m_graphics == null) {
                // Collected once on first use and then cached, so graphics added under the target
                // later are never tinted. The search also includes the target's own object.
                m_graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
            }
            return m_graphics;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant) {
        Color tintColor;
        switch (state) {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Selected:
                tintColor = colors.selectedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            default:
                tintColor = Color.black;
                break;
        }
        if (gameObject.activeInHierarchy) {
            switch (transition) {
                case Transition.ColorTint:
                    ColorTween(tintColor * this.colors.colorMultiplier, instant);
                    break;
                case Transition.None:
                    // Do nothing and dont call base (to avoid setting target graphic).
                    break;
                default:
                    base.DoStateTransition(state, instant);
                    break;
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant) {
        // Checked before Graphics is touched, because its getter reads targetGraphic.transform.
        if (targetGraphic == null) {
            return;
        }

        foreach (Graphic g in Graphics) {
            g.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }
}
