/*
 * A prop that, when attached to a Happo, sends one randomly picked RC vehicle along a path around
 * that Happo's position and plays a positional remote-on sound. When the vehicle finishes, the
 * Happo is told to stop this prop's looping animation if the prop is still attached.
 */
using UnityEngine;

public class RemoteControlProp : HappoProp
{
	public RCVehicle[] vehicles;
	
	private float timer;

	public float loopDuration = 5.0f;
	
    #region - Methods -

    public override void AttachToHappo(Happo happo)
	{
        // base.AttachToHappo must run first, because it sets interactingHappo, which is read when
        // the vehicle is launched.
        base.AttachToHappo(happo);

		timer = loopDuration;
		PlayRandomVehicleAnimation();

        AudioObject remoteOnSFX = AudioController.Play("rocket_radio_control_on", transform.position, transform);
        if (remoteOnSFX != null)
        {
            AudioSource audioSource = remoteOnSFX.GetComponent<AudioSource>();
            audioSource.minDistance = 5.0f;
            audioSource.maxDistance = 10.0f;
            audioSource.spatialBlend = 1.0f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }
    }
	
    private void PlayRandomVehicleAnimation()
    {
		RCVehicle vehicle = vehicles[Random.Range(0, vehicles.Length)];
		
        vehicle.PlayMoveAlongPath(
            interactingHappo.transform.position,
            StopAnimation);		
    }

	private void StopAnimation()
	{
		// Detaching clears interactingHappo, so a vehicle that finishes after detach stops
		// nothing.
		if (interactingHappo != null)
		{
			interactingHappo.StopPropLoopAnimation(happoAnimTriggerName);
		}
	}

    #endregion
}
