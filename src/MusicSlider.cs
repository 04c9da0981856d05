/*
 * Turns a touch on a slider into a Value from 0 to 1 that places the handle and sets the volume of
 * its track. A touch that starts on the collider grabs the slider. While held, the touch ray meets
 * a horizontal plane at the collider's height, and the local z of that point gives the Value.
 * Enable starts the track if needed and records TaskStartValue for HasMoved.
 */
using UnityEngine;
using Pixelplacement;

public class MusicSlider : MonoBehaviour
{
	public Camera touchCamera;
	public string trackName;
	public Collider sliderCollider;
	public Transform handle;
	public float handleMinZ = 0.3f;
	/// <summary>
	/// The range is reversed on purpose: Value is 0 at +0.3 and 1 at −0.3. InverseLerp clamps the
	/// result, and local z 0 gives 0.5.
	/// </summary>
	public float handleMaxZ = -0.3f;

	public float Value { get; internal set; }

	public float TaskStartValue { get; internal set; }

	private AudioObject audioObject;
	private Plane plane;
	private bool isDown;

	private void Awake()
	{
		plane = new Plane(Vector3.down, sliderCollider.transform.position.y);
		// At Awake there is no audio object yet, so only the handle moves.
		UpdateSlider();
	}

	private void Update()
	{
		//mobile inputs
		if (MPInput.GetTouchBegan())
		{
			Vector3 touchLocation = MPInput.GetTouchLocation();
			Ray ray = touchCamera.ScreenPointToRay(touchLocation);
			RaycastHit hit;
			if(sliderCollider.Raycast(ray, out hit, Mathf.Infinity))
			{
				isDown = true;
				Vector3 hitLocal = sliderCollider.transform.InverseTransformPoint(hit.point);
				Value = Mathf.InverseLerp(handleMinZ, handleMaxZ, hitLocal.z);
				UpdateSlider();
			}
		}
		else if (isDown)
		{
			if (MPInput.GetTouched())
			{
				//move handle
				Vector3 touchLocation = MPInput.GetTouchLocation();
				Ray ray = touchCamera.ScreenPointToRay(touchLocation);
				// Dragging uses the plane rather than the collider, so the handle still follows a
				// finger that slides off the slider.
				plane.Raycast(ray, out float t);
				Vector3 hitPos = ray.origin + ray.direction * t;
				Vector3 hitLocal = sliderCollider.transform.InverseTransformPoint(hitPos);
				Value = Mathf.InverseLerp(handleMinZ, handleMaxZ, hitLocal.z);
				UpdateSlider();
			}
			else
			{
				isDown = false;
			}
		}
	}

	public void Enable()
	{
		//auto-start the audio
		if(audioObject == null)
		{
			audioObject = AudioController.Play(trackName);
			if (audioObject != null)
			{
				AudioSource audioSource = audioObject.GetComponent<AudioSource>();
				audioSource.spatialBlend = 0f;
			}
		}
		

		TaskStartValue = Value;
		UpdateSlider();
	}

	/// <summary>
	/// Scales by Value. A Value of 0.5 at volume 0.4 plays at 0.2, until the next UpdateSlider sets
	/// it back to plain Value.
	/// </summary>
	public void SetAudioVolume(float volume)
	{
		if (audioObject)
			audioObject.volume = Value * volume;
	}

	private void UpdateSlider()
	{
		Vector3 handlePos = handle.localPosition;
		handlePos.z = Mathf.Lerp(handleMinZ, handleMaxZ, Value);
		handle.localPosition = handlePos;

		if (audioObject)
			audioObject.volume = Value;
	}

	public bool HasMoved()
	{
		return TaskStartValue != Value;
	}

	/// <summary>
	/// Zeroes the value and fades the track over 0.2 s. A later Enable then starts a fresh track.
	/// </summary>
	public void Reset()
	{
		Value = 0;
		UpdateSlider();

		if(audioObject != null)
		{
			audioObject.Stop(0.2f);
			audioObject = null;
		}
	}

	private void OnDestroy()
	{
		if (audioObject != null)
		{
			audioObject.Stop();
			audioObject.DestroyAudioObject();
			audioObject = null;
		}
	}
}
