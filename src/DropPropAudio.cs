/*
 * Keeps a ten-frame record of the Rigidbody's vertical velocity and, on hitting the Floor or a
 * HappoProp-layer object, plays a sound whose volume scales with that average. The sound is 2D,
 * or, when isSound3D is set, a positional source using the distance and rolloff fields.
 */
using UnityEngine;

/// <summary>
/// Script that plays a sfx equal to or proportionate to the velocity the dropped object impacts the ground.
/// </summary>
public class DropPropAudio : MonoBehaviour {

	public string sfxID;
	public bool isSound3D = false;
	private Rigidbody rb;
	public float minDistance = 5f;
	public float maxDistance = 9f;
	public AudioRolloffMode rollOffMode = AudioRolloffMode.Linear;

	/// <summary>
	/// Index 0 holds the newest frame; each Update shifts older values up and drops the oldest.
	/// </summary>
	private float[] velocityHistory = new float[10];

	private void Awake() {
		rb = GetComponent<Rigidbody>();
	}

	private void Update() {
		for(int i = velocityHistory.Length - 1; i > 0; i--) {
			velocityHistory[i] = velocityHistory[i - 1];
		}
		velocityHistory[0] = rb.velocity.y;
	}

	virtual public void OnCollisionEnter(Collision other) {
		if(other.gameObject.tag == "Floor" || other.gameObject.layer == LayerMask.NameToLayer("HappoProp")) {
			float velocityAverage = GetVelocityAverage();

			// Only a downward or zero average plays a sound; a rising average plays nothing.
			if(velocityAverage <= 0) {
				float vol = GetAudioVolumeFromVelocity(Mathf.Abs(velocityAverage));
				if(isSound3D) {
					AudioObject audioObj = AudioController.Play(sfxID, transform.position, transform, vol, 0f, 0f);
					if(audioObj != null) {
						AudioSource source = audioObj.GetComponent<AudioSource>();
						source.minDistance = minDistance;
						source.maxDistance = maxDistance;
						source.rolloffMode = rollOffMode;
						source.spatialBlend = 1f;
					}
				} else {
					AudioController.Play(sfxID, vol, 0f, 0f);
				}
			}
		}
	}

	protected float GetVelocityAverage() {
		float sum = 0;
		foreach(float vel in velocityHistory) {
			sum += vel;
		}
		sum = sum / velocityHistory.Length;

		return sum;
	}

	/// <summary>
	/// Linearly remaps a velocity via a defined range to audio volume.
	/// </summary>
	/// <param name="vel"></param>
	/// <returns></returns>
	protected float GetAudioVolumeFromVelocity(float vel) {
		float velMin = 0f;
		float velMax = 5f;
		float velRange = velMax - velMin;
		// Clamping keeps volume in 0..1: an average of -2.5 gives speed 2.5 and volume 0.5, while
		// 5 or more gives full volume 1.
		vel = Mathf.Clamp(vel, velMin, velMax);

		float volMin = 0f;
		float volMax = 1f;
		float volRange = volMax - volMin;

		return (((vel - velMin) * volRange) / velRange) + volMin;
	}
}
