/*
 * Gives the object a wobble scale pulse when tapped, with an optional particle burst and sound. A
 * tap is a touch that ends within one inch of its start and hits this object from viewCamera, and
 * it is checked only while that camera's object is active. The target scale comes from the scale
 * captured in Awake, so repeated taps aim at the same scale rather than compounding.
 */
using Pixelplacement;
using UnityEngine;

public class TapToScaleObject : MonoBehaviour {

    public Camera viewCamera;
    public ParticleSystem tapPS;
    /// <summary>
    /// 1.025 targets a scale 2.5% larger than the default.
    /// </summary>
    public float scaleFactor = 1.025f;
    public string sfxID = string.Empty;

    private Vector3 defaultScale;
    private Vector2 touchStartPos;
    private bool isScaling;

    private void Awake() {
        defaultScale = transform.localScale;
    }

    protected virtual void Update() {
        ProcessInput();
    }

    private void ProcessInput() {
        if (!viewCamera.gameObject.activeInHierarchy) {
            return;
        }

        Vector2 touchEnd = MPInput.GetTouchEnded();
        if (MPInput.GetTouchBegan()) {
            touchStartPos = MPInput.GetTouchLocation();
        } else if (touchEnd != Vector2.zero) {
            float distance = Vector2.Distance(touchEnd, touchStartPos);
            if (distance < Screen.dpi) {

                // Taps are ignored while a pulse is running.
                if (!isScaling && MPInput.TouchingGameObject(touchEnd, viewCamera, gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane"))) {
                    PlayScaleAnimation();
                }
            }
        }
    }

    public virtual void PlayScaleAnimation() {
        isScaling = true;

        // The pulse lasts 0.5 s, and the callback clears the flag so the next tap can start
        // another.
        Tween.LocalScale(transform, defaultScale * scaleFactor, 0.5f, 0.0f, Tween.EaseWobble, Tween.LoopType.None, null, delegate () {
            isScaling = false;
        });

        if (tapPS != null) {
            tapPS.Play();
        }

        if (sfxID != string.Empty) {
            AudioController.Play(sfxID);
        }
    }
}
