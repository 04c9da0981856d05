/*
 * Fades a sprite in and out over 0.25 s, tracking Hidden, FadingIn, Visible and FadingOut so
 * callers can ask IsActive. Each Show or Hide stops any running fade before it starts a new one or
 * snaps, so a reversed request starts from the sprite's current colour. The object is deactivated
 * in Start and after every completed hide, and Show reactivates it.
 */
using Pixelplacement;
using UnityEngine;

public class HappoIdeaBulb : MonoBehaviour {

    private enum IdeaBulbState {
        Hidden,
        FadingIn,
        Visible,
        FadingOut
    }


    private IdeaBulbState currentState;
    private SpriteRenderer spriteRenderer;

    private Pixelplacement.TweenSystem.TweenBase fadeTween;


    private void Start() {
        gameObject.SetActive(false);
        spriteRenderer = GetComponent<SpriteRenderer>();

        currentState = IdeaBulbState.Hidden;
    }

    public bool IsActive() {
        // A bulb that is fading in counts as active, while one fading out does not.
        if (currentState == IdeaBulbState.Visible || currentState == IdeaBulbState.FadingIn) {
            return true;
        }

        return false;
    }

    public void Show(bool instant) {
        gameObject.SetActive(true);

        if (instant) {
            if (fadeTween != null) {
                fadeTween.Stop();
            }

            spriteRenderer.color = Color.white;

            // The instant path calls the completion handler directly, so the state and tween
            // reference end the same as after a fade.
            FadeInComplete();
        } else {

            currentState = IdeaBulbState.FadingIn;

            if (fadeTween != null) {
                fadeTween.Stop();
            }

            // The fade starts from the current colour, so a Show that interrupts a half-finished
            // Hide fades from that partial alpha.
            fadeTween = Tween.Color(spriteRenderer, spriteRenderer.color, Color.white, 0.25f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, FadeInComplete);

        }

        // The sound plays for both instant and faded shows.
        AudioController.Play("happo_light_bulb");
    }

    public void Hide(bool instant) {
        if (instant) {
            if (fadeTween != null) {
                fadeTween.Stop();
            }

            spriteRenderer.color = new Color(1, 1, 1, 0);

            FadeOutComplete();
        } else {

            currentState = IdeaBulbState.FadingOut;

            if (fadeTween != null) {
                fadeTween.Stop();
            }

            fadeTween = Tween.Color(spriteRenderer, spriteRenderer.color, new Color(1, 1, 1, 0), 0.25f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, FadeOutComplete);

        }
    }

    private void FadeInComplete() {
        currentState = IdeaBulbState.Visible;
        // Cleared so a later Show or Hide does not stop a tween that has already finished.
        fadeTween = null;
    }

    private void FadeOutComplete() {
        currentState = IdeaBulbState.Hidden;
        fadeTween = null;
        // Runs at the end of every hide, instant or faded.
        gameObject.SetActive(false);
    }
}
