/*
 * Bubble-gun prop that plays its bubble particles once, a delay after each attach to a Happo,
 * counting down only while in the InteractingWithHappo state.
 */
using UnityEngine;
using Pixelplacement;

public class BubbleGunProp : HappoProp {

	public ParticleSystem bubblePS;
	private float timer = 0f;
	public float particleStartDelay = 1f;

	public override void AttachToHappo(Happo happo) {
		base.AttachToHappo(happo);

		// Arms the countdown; timer starts at 0, so nothing plays before the first attach.
		timer = particleStartDelay;
	}

	override public void Update() {
		base.Update();
		if(currentState == PropState.InteractingWithHappo && timer > 0f) {
			timer -= Time.deltaTime;
			if(timer <= 0f) {
				PlayParticleSystem();
			}
		}
	}

	public override void PlayPropSFX () {
		if (sfxID != string.Empty) {
			// Played at full volume after a half-second delay (the arguments are volume, delay, startTime).
			AudioController.Play(sfxID, 1f, 0.5f, 0f);
		}
	}

	private void PlayParticleSystem () {
		if(bubblePS != null) {
			bubblePS.Play();
		}
	}
}
