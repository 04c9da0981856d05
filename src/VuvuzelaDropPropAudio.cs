/*
 * Plays the drop sound when a vuvuzela lands on the floor or on a HappoProp-layer object, with
 * volume taken from its velocity, and plays a horn sound 0.1 seconds later at the same volume.
 * Both sounds are set up as fully 3D sources with the inherited distance and rolloff settings.
 */
using UnityEngine;

public class VuvuzelaDropPropAudio : DropPropAudio
{
	private float hornVolume = 1f;
	// OnCollisionEnter is called when this collider/rigidbody has begun touching another rigidbody/collider.
	public override void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "Floor" || other.gameObject.layer == LayerMask.NameToLayer("HappoProp"))
		{
			float velocityAverage = GetVelocityAverage();

			// Sound plays only when the average velocity is zero or negative; its magnitude sets
			// the volume.
			if (velocityAverage <= 0f)
			{
				float volume         = GetAudioVolumeFromVelocity(Mathf.Abs(velocityAverage));
				AudioObject playAudio = AudioController.Play(sfxID, transform.position, transform, volume);

				if (playAudio != null)
				{
					AudioSource audioSource = playAudio.GetComponent<AudioSource>();

					audioSource.minDistance   = minDistance;
					audioSource.maxDistance   = maxDistance;
					audioSource.rolloffMode   = rollOffMode;
					// A spatial blend of 1 makes the source fully 3D.
					audioSource.spatialBlend  = 1f;
				}

				// Invoke cannot pass arguments, so the volume is stored for the delayed horn.
				hornVolume = volume;

				Invoke("PlayHornLandSFX", 0.1f);
			}
		}
	}

	void PlayHornLandSFX()
	{
		AudioObject playAudio = AudioController.Play("football_trumpet_land_horn", transform.position, transform, hornVolume);

		if (playAudio != null)
		{
			AudioSource audioSource = playAudio.GetComponent<AudioSource>();

			audioSource.minDistance   = minDistance;
			audioSource.maxDistance   = maxDistance;
			audioSource.rolloffMode   = rollOffMode;
			audioSource.spatialBlend  = 1f;
		}
	}
}
