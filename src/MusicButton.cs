/*
 * Plays an audio item when a touch ends over the button's collider. A zero touch vector counts as
 * no touch, so a release exactly at screen point (0,0) is ignored.
 */
using UnityEngine;
using Pixelplacement;

public class MusicButton : MonoBehaviour
{
	public string audioItemID = string.Empty;
	public Camera touchCamera;
	public Collider buttonCollider;
	public Transform buttonModel;

	void Update()
	{
		Vector2 touchLocation = MPInput.GetTouchEnded();
		if (touchLocation != Vector2.zero)
		{
			Ray ray = touchCamera.ScreenPointToRay(touchLocation);
			RaycastHit hit;
			if (buttonCollider.Raycast(ray, out hit, Mathf.Infinity))
			{
				PressButton();
			}
		}
	}

	private void PressButton()
	{
		// Pushes the model down 0.03 over 0.125 s. The completion callback then tweens it back to
		// its rest position.
		Tween.LocalPosition(buttonModel, Vector3.down * 0.03f, 0.125f, 0f, Tween.EaseInOut, Tween.LoopType.None, null,
		() =>
		{
			Tween.LocalPosition(buttonModel, Vector3.zero, 0.125f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}, true);

		AudioObject audioObject = AudioController.Play(audioItemID);
		if (audioObject != null)
		{
			AudioSource audioSource = audioObject.GetComponent<AudioSource>();
			// Spatial blend 0 makes the sound play in 2D, unaffected by position.
			audioSource.spatialBlend = 0f;
		}
	}
}
