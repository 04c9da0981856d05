/*
 * Cycles the projector texture when the player taps this object while viewCamera is active. A
 * touch counts as a tap only if it ends within Screen.dpi pixels, about an inch, of where it
 * began.
 */
using UnityEngine;

public class PartyProjectorScreen : MonoBehaviour {

	public Texture2D[] projectorImages;
	public Renderer screenRenderer;
	public Camera viewCamera;

	int activeImageIndex;

	Vector2 touchStartPos;

	void Start () {
		
	}

	void Update () {

		if (!viewCamera.gameObject.activeInHierarchy) {
			return;
		}

		Vector2 touchEnded = MPInput.GetTouchEnded();
		if (MPInput.GetTouchBegan()) {
			touchStartPos = MPInput.GetTouchLocation();
		} else if (touchEnded != Vector2.zero) {
			if (Vector2.Distance(touchEnded, touchStartPos) < Screen.dpi) {
				if (MPInput.TouchingGameObject(touchEnded, viewCamera, gameObject, true)) {
					ChangeImage();
				}
			}
		}
	}

	void ChangeImage()
    {
        activeImageIndex += 1;
        // Wraps to the first image after the last: with 3 images, index 2 goes to 0. Because the
        // index starts at 0, the first tap shows index 1.
        if (activeImageIndex > projectorImages.Length - 1)
        {
            activeImageIndex = 0;
        }
        screenRenderer.material.SetTexture("_MainTex", projectorImages[activeImageIndex]);

		AudioController.Play("party_projector_change_slide");
    }
}
