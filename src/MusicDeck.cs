/*
 * Turns a record deck: it spins idly at a fixed rate, or follows the finger when a touch begins
 * within radius of its centre. The touch is projected onto a horizontal plane at deck height and
 * turned into an angle about the centre. Each drag frame's angle change goes into a ten-slot
 * history. Its average sets the scrub pitch and decides when scrubbing stops. A scratch sound
 * plays when the drag crosses 2.5 degrees in a new direction, and releasing the touch resets all
 * drag state.
 */
using UnityEngine;
using Pixelplacement;

public class MusicDeck : MonoBehaviour
{
	public Camera touchCamera;
	public Transform deck;
	public float radius = 0.225f;
	public float idleSpinSpeed = 45f;
	public string scratchUpName;
	public string scratchDownName;
	public string scrubUpName;
	public string scrubDownName;

	private Plane plane;
	private float lastAngle;
	private bool isDown;

	private ScratchState scratchState = ScratchState.None;
	private enum ScratchState { None, Clockwise, AntiClockwise }
	private AudioObject activeScratchAudio;
	private AudioObject activeScrubAudio;
	private float scrubAudioTime;
	private float[] dragDiffHistory = new float[10]; // buffer for smoothing

	private void Awake()
	{
		// A downward normal with distance y gives the horizontal plane at the deck's height.
		plane = new Plane(Vector3.down, transform.position.y);
	}

	private void Update()
	{
		//top down 3D
		if (MPInput.GetTouchBegan())
		{
			Vector3 hitPoint = GetPointOnRecord();
			float diffX = hitPoint.x - transform.position.x;
			float diffZ = hitPoint.z - transform.position.z;

			float sqrDistance = diffX * diffX + diffZ * diffZ;
			// Compares squared XZ distances, so no square root is needed. A touch 0.2 from the
			// centre gives 0.04, which is under 0.225² ≈ 0.0506, so it grabs the deck.
			if (sqrDistance < radius * radius)
			{
				isDown = true;
				lastAngle = Mathf.Atan2(diffZ, diffX) * Mathf.Rad2Deg;
			}
		}
		else if (isDown)
		{
			if (MPInput.GetTouched())
			{
				Vector3 hitPoint = GetPointOnRecord();
				float diffX = hitPoint.x - transform.position.x;
				float diffZ = hitPoint.z - transform.position.z;
				float angle = Mathf.Atan2(diffZ, diffX) * Mathf.Rad2Deg;
				// This is lastAngle minus angle, wrapped to ±180. Going from 179° to −179° gives
				// −2, not 358.
				float deltaAngle = Mathf.DeltaAngle(angle, lastAngle);

				if(scratchState != ScratchState.None)
				{
					// Scrub audio starts only during a scratch, only after the scratch sound has
					// finished or is missing, and only if no scrub is already playing. Its
					// direction comes from the sign of this frame's delta.
					if(activeScratchAudio == null || activeScratchAudio.IsPlaying() == false)
					{
						if(activeScrubAudio == null)
						{
							activeScrubAudio = AudioController.Play(deltaAngle > 0 ? "music_scrub_forward" : "music_scrub_backward");
							if(activeScrubAudio != null)
							{
								AudioSource audioSource = activeScrubAudio.GetComponent<AudioSource>();
								audioSource.spatialBlend = 0f;
							}
						}
					}
				}

				// The cleared history holds zeros, so the average builds up over the first ten
				// frames of a drag.
				float dragAvg = GetDragDiffAverage();
				if(activeScrubAudio != null && activeScrubAudio.IsPlaying())
				{
					activeScrubAudio.pitch = GetPitch(dragAvg);
					if(scratchState == ScratchState.Clockwise)
					{
						// A clockwise scrub ends once the average falls to 0.15 or below. Going
						// back to None lets the next scratch fire.
						if(dragAvg <= 0.15f)
						{
							activeScrubAudio.Stop(0.05f);
							activeScrubAudio = null;
							scratchState = ScratchState.None;
						}
					}
					else if(scratchState == ScratchState.AntiClockwise)
					{
						// The anticlockwise case mirrors the clockwise one but fades out more
						// slowly, over 0.25 s.
						if(dragAvg >= -0.15f)
						{
							activeScrubAudio.Stop(0.25f);
							activeScrubAudio = null;
							scratchState = ScratchState.None;
						}
					}
				}

				float diffThreshold = 2.5f;
				// A new scratch fires only when the direction state changes, so a steady drag
				// plays its sound once.
				if(deltaAngle > diffThreshold && scratchState != ScratchState.Clockwise)
				{
					activeScratchAudio = AudioController.Play(scratchUpName);
					if(activeScratchAudio != null)
					{
						AudioSource audioSource = activeScratchAudio.GetComponent<AudioSource>();
						audioSource.spatialBlend = 0f;
					}
					scratchState = ScratchState.Clockwise;
				}
				else if (deltaAngle < -diffThreshold && scratchState != ScratchState.AntiClockwise)
				{
					activeScratchAudio = AudioController.Play(scratchDownName);
					if(activeScratchAudio != null)
					{
						AudioSource audioSource = activeScratchAudio.GetComponent<AudioSource>();
						audioSource.spatialBlend = 0f;
					}
					scratchState = ScratchState.AntiClockwise;
				}

				Vector3 angles = deck.localEulerAngles;
				// Adding the same delta to the deck's y keeps the record turning with the finger.
				angles.y += deltaAngle;
				deck.localEulerAngles = angles;

				// newest movement at index 0, older ones shifted towards the end
				for(int i = dragDiffHistory.Length - 1; i > 0; i--)
				{
					dragDiffHistory[i] = dragDiffHistory[i - 1];
				}
				dragDiffHistory[0] = deltaAngle;
				
				lastAngle = angle;
			}
			else
			{
				// Once the finger lifts, the next frame falls through to the idle spin.
				isDown = false;
			}
		}
		else
		{
			Vector3 angles = deck.localEulerAngles;
			angles.y += idleSpinSpeed * Time.deltaTime;
			deck.localEulerAngles = angles;
		}

		// clear history on pointer up
		if (MPInput.GetTouchEnded() != Vector2.zero)
		{
			// Scratch audio is left to finish, but the scrub is faded out.
			scratchState = ScratchState.None;
			ClearDragDiffHistory();
			if(activeScrubAudio != null && activeScrubAudio.IsPlaying())
			{
				activeScrubAudio.Stop(0.05f);
				activeScrubAudio = null;
			}
		}
	}

	private Vector3 GetPointOnRecord()
	{
		Vector3 screenPos = MPInput.GetTouchLocation();
		Ray ray = touchCamera.ScreenPointToRay(screenPos);
		// The hit result is ignored. For a ray parallel to the plane, t is 0 and the camera's
		// origin is returned.
		plane.Raycast(ray, out float t);
		return ray.origin + ray.direction * t;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, radius);
	}

	private float GetDragDiffAverage()
	{
		float tempAvg = 0;
		foreach (float diff in dragDiffHistory)
		{
			tempAvg += diff;
		}
		tempAvg = tempAvg / dragDiffHistory.Length;
		return tempAvg;
	}

	/// <summary>
	/// Maps |drag| clamped to 0–20 linearly onto a pitch of 0.2–2.5. A drag of 10 gives 10 × 2.3 /
	/// 20 + 0.2 = 1.35.
	/// </summary>
	private float GetPitch(float dragVel)
	{
		float oldRangeMin = 0;
		float oldRangeMax = 20;
		float oldRange = oldRangeMax - oldRangeMin;
		dragVel = Mathf.Abs(dragVel);
		dragVel = Mathf.Clamp(dragVel, oldRangeMin, oldRangeMax);

		float newRangeMin = 0.2f;
		float newRangeMax = 2.5f;
		float newRange = newRangeMax - newRangeMin;

		return ((dragVel - oldRangeMin) * newRange / oldRange) + newRangeMin;
	}

	private void ClearDragDiffHistory()
	{
		for(int i = 0; i < dragDiffHistory.Length; i++)
		{
			dragDiffHistory[i] = 0;
		}
	}
}
