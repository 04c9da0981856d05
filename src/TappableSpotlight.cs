/*
 * Toggles a spotlight bulb when the player taps it while viewCamera is active. Each switch-on
 * moves to the next colour in bulbColours, and each switch-off paints the bulb white. A tap must
 * end within Screen.dpi pixels of its start, and the hit test is given the TouchPlane layer.
 */
using UnityEngine;

public class TappableSpotlight : MonoBehaviour {

	public Camera viewCamera;

	public Color[] bulbColours;

	Vector2 touchStartPos;

	bool isOn;

	Renderer bulbRenderer;

	int currentColourIndex = -1;

	void Awake () {
		bulbRenderer = GetComponent<Renderer>();
	}

	void Update () {

		ProcessInput();
	}

	void ProcessInput () {

		if (!viewCamera.gameObject.activeInHierarchy) {
			return;
		}

		Vector2 touchEnd = MPInput.GetTouchEnded();
		if (MPInput.GetTouchBegan()) {
			touchStartPos = MPInput.GetTouchLocation();
		} else if (touchEnd != Vector2.zero) {
			if (Vector2.Distance(touchEnd, touchStartPos) < Screen.dpi) {
				if (MPInput.TouchingGameObject(touchEnd, viewCamera, gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane"))) {
					ToggleLightState();
				}
			}
		}
	}

	void ToggleLightState () {

		isOn = !isOn;

		AudioController.Play(isOn ? "party_disco_light_on" : "party_disco_light_off");

		if (isOn) {
			SwitchToNextColour();
		} else {
			TurnOffBulb();
		}
	}

	void SwitchToNextColour () {

		// Starts at -1 so the first switch-on uses colour 0; with 3 colours the sequence is 0, 1,
		// 2, 0.
		currentColourIndex++;

		if (currentColourIndex >= bulbColours.Length) {
			currentColourIndex = 0;
		}

		// Only the renderer's second material is recoloured, so the renderer needs at least two
		// materials.
		bulbRenderer.materials[1].color = bulbColours[currentColourIndex];
	}

	void TurnOffBulb () {
		bulbRenderer.materials[1].color = Color.white;
	}
}
