/*
 * Spins the object by a set world-space amount when it is tapped, that is, when a touch ends
 * within one inch of where it began and hits this object from viewCamera. Taps are ignored until
 * the current rotation finishes, and an optional sound plays as 2D audio.
 */
using Pixelplacement;
using UnityEngine;

public class TapToRotateObject : MonoBehaviour {

	public Camera viewCamera;
	/// <summary>
	/// The default is one full turn about the world X axis.
	/// </summary>
	public Vector3 rotateAmount = new Vector3 (360, 0, 0);
	public float duration = 0.75f;
	public AnimationCurve easeType = Tween.EaseInOut;
	public string sfxID = string.Empty;

	private Vector2 touchStartPos;
	private bool isRotating;

	protected virtual void Update () {
		if (viewCamera.gameObject.activeInHierarchy) {
			ProcessInput ();
		}
	}

	private void ProcessInput () {
		Vector2 touchEnd = MPInput.GetTouchEnded ();
		if (MPInput.GetTouchBegan ()) {
			touchStartPos = MPInput.GetTouchLocation ();
		} else if (touchEnd != Vector2.zero) {
			float distance = Vector2.Distance (touchEnd, touchStartPos);
			if (distance < Screen.dpi) {

				// Taps are ignored while a rotation runs, so rotations never stack.
				if (!isRotating && MPInput.TouchingGameObject (touchEnd, viewCamera, gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane"))) {
					PlayRotateAnimation ();
				}
			}
		}
	}

	public virtual void PlayRotateAnimation () {
		isRotating = true;

		Tween.Rotate (transform, rotateAmount, Space.World, duration, 0.0f, easeType, Tween.LoopType.None, null, delegate () {
			isRotating = false;
		});

		if (sfxID != string.Empty) {
			var audioObject = AudioController.Play (sfxID);
			if (audioObject != null) {
				var audioSource = audioObject.GetComponent<AudioSource> ();
				// spatialBlend 0 plays the sound at the same volume however far the object is from
				// the listener.
				audioSource.spatialBlend = 0;
			}
		}
	}
}
