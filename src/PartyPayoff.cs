/*
 * Plays the party payoff. Setup drops the crate. SetupAndShowHappo has the task Happo open it, and
 * 0.75 s later OpenCrate starts a tween chain: the hook lowers onto the disco ball, both lift,
 * then both drop into place. The previous tween's completion callback starts each step, and only
 * the last step lets Update spin the ball. Enable seats the dancing Happos on their anchors and
 * switches music and confetti to party mode. Update turns taps on Happos and on the ball into
 * dances and spins, and shows the complete button after five seconds.
 */
using UnityEngine;

public class PartyPayoff : Payoff {

	const float RaycastDistance = 1000f;

	/// <summary>
	/// Speeds are in degrees per second. A tap on the ball sets the max, then the speed falls by
	/// the deceleration each second down to the min. For example, 300 reaches 25 after (300 - 25) /
	/// 50 = 5.5 s.
	/// </summary>
	const float DiscoBallRotateSpeedMin = 25f;
	const float DiscoBallRotateSpeedMax = 300f;
	const float DiscoBallDeceleration = 50f;

	public PartyScreen partyScreen;
	public Happo[] happos;
	public Transform[] anchorPositions;

	public CrateDrop crateDrop;
	public GameObject discoBall;
	public GameObject discoBallHook;

	public MusicTask musicTask;

	public RuntimeAnimatorController happoDanceAnimController;

	float completeDuration = 5f;
	float completeTimer;

	float discoBallRotateSpeed = DiscoBallRotateSpeedMin;
	/// <summary>
	/// Set only at the end of the tween chain, so the ball neither spins nor reacts to taps while
	/// it is moving.
	/// </summary>
	bool rotateDiscoBall;

	public PartyPayoff() {}

	public override void Setup() {
		base.Setup();

		crateDrop.PlayDropAnimation();
	}

	void RaiseMusicVolume () {
		musicTask.SetMusicVolumeToQuiet();
	}

	public override void SetupAndShowHappo (HappoType happoType) {
		base.SetupAndShowHappo (happoType);

		if (taskHappoPrefabController != null)
		{
			Animator anim = taskHappoPrefabController.GetAnimator ();
			anim.SetTrigger("OpenCrate");
		}

		float delayTime = 0.75f;
		// Invoke finds OpenCrate by name, so renaming that method stops the crate from opening.
		Invoke("OpenCrate", delayTime);
	}

	void OpenCrate () {

		discoBall.gameObject.SetActive(true);
		crateDrop.PlayOpenAnimation();

		PlayMoveDownHook();

		parentGame.StopMainSceneMusic();
	}

	void PlayMoveDownHook () {
		discoBallHook.gameObject.SetActive(true);
		// Moves the hook to the ball's local position over .75 s after a .25 s delay; its
		// completion callback starts the lift.
		Pixelplacement.Tween.LocalPosition(discoBallHook.transform, discoBall.transform.localPosition, .75f, .25f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, PlayMoveUpDiscoBallAndHook, true);
	}

	void PlayMoveUpDiscoBallAndHook () {
		// Hook and ball head for the same point 3.5 units above the ball, so they rise together.
		// Only the hook tween carries the callback that starts the drop.
		Pixelplacement.Tween.LocalPosition(discoBall.transform, discoBall.transform.localPosition + new Vector3(0, 3.5f, 0), .5f, .2f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, null, true);
		Pixelplacement.Tween.LocalPosition(discoBallHook.transform, discoBall.transform.localPosition + new Vector3(0, 3.5f, 0), .5f, .2f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, PlayMoveDownDiscoBallAndHook, true);

		parentGame.cameraCanvasScroller.PlayMoveToHorizonalPos(0f);
		AudioController.Play("party_mirror_ball_lift");
	}

	void PlayMoveDownDiscoBallAndHook () {

		// Both are snapped to the drop start first, so the drop always begins at y 3.5 whatever
		// position the lift left behind.
		discoBall.transform.localPosition = new Vector3(0, 3.5f, -1.5f);
		discoBallHook.transform.localPosition = new Vector3(0, 3.5f, -1.5f);

		Pixelplacement.Tween.LocalPosition(discoBall.transform, new Vector3(0, 2.2f, -1.5f), .33f, .2f, Pixelplacement.Tween.EaseOutBack, Pixelplacement.Tween.LoopType.None, null, null, true);
		Pixelplacement.Tween.LocalPosition(discoBallHook.transform, new Vector3(0, 2.2f, -1.5f), .33f, .2f, Pixelplacement.Tween.EaseOutBack, Pixelplacement.Tween.LoopType.None, null, null, true);

		rotateDiscoBall = true;

		AudioController.Play("party_mirror_ball_drop");
	}

	protected override void Update() {
		base.Update();

		// Every Happo whose collider the touch ray hits starts a random dance; Happos without a
		// collider are skipped.
		if (MPInput.GetTouchBegan())
		{
			Vector3 touchPos = MPInput.GetTouchLocation();
			Ray ray = taskCamera.ScreenPointToRay(touchPos);
			RaycastHit hit;
			for (int i = 0; i < happos.Length; i++)
			{
				Happo happo = happos[i];
				Collider collider = happo.GetComponent<Collider>();
				if (collider && collider.Raycast(ray, out hit, RaycastDistance))
				{
					happo.PlayRandomDance();
					HideHandHelper(false);
				}
			}
		}

		if (rotateDiscoBall)
		{
			if (MPInput.TouchingGameObject(MPInput.GetTouchEnded(), taskCamera, discoBall))
			{
				discoBallRotateSpeed = DiscoBallRotateSpeedMax;

				if (!AudioController.IsPlaying("party_mirror_ball_spin"))
				{
					AudioController.Play("party_mirror_ball_spin");
				}
			}

			Vector3 rotation = discoBall.transform.localEulerAngles;
            rotation.y += discoBallRotateSpeed * Time.deltaTime;
            discoBall.transform.localEulerAngles = rotation;
            discoBallHook.transform.localEulerAngles = rotation;

            discoBallRotateSpeed -= DiscoBallDeceleration * Time.deltaTime;
            // The clamp keeps the ball turning at the resting speed, so it never stops once it has
            // started.
            discoBallRotateSpeed = Mathf.Clamp(discoBallRotateSpeed, DiscoBallRotateSpeedMin, DiscoBallRotateSpeedMax);
		}

		if (!showCompleteButton) {
			completeTimer += Time.deltaTime;

			if (completeTimer >= completeDuration) {
				showCompleteButton = true;
			}
		}
	}

	public override void Enable() {
		base.Enable();

		// Set up Happo models
		taskHappoPrefabController.gameObject.SetActive(false);

		HappoType missingHappoType = parentGame.GetMissingHappoType();
		musicTask.taskHappoPrefabController.SetOutfit(missingHappoType);
		musicTask.taskHappoPrefabController.gameObject.SetActive(true);

		for (int i = 0; i < happos.Length; i++) 
		{
			Happo happo = happos[i];
			happo.gameObject.SetActive(true);

			Transform happoTransform = happo.transform;
			// anchorPositions is indexed with the same i, so it needs at least as many entries as
			// happos. Zeroing local position and angles seats each Happo exactly on its anchor.
			happoTransform.SetParent(anchorPositions[i]);
			happoTransform.localPosition = Vector3.zero;
			happoTransform.localEulerAngles = Vector3.zero;
			Animator anim = happo.happoPrefabController.GetAnimator();
			anim.runtimeAnimatorController = happoDanceAnimController;
		}

		musicTask.SetMusicAudioVolume(0f);

		AudioController.StopCategory("Music", .0f);
        AudioController.Play("music_party_all_dancing");

		// Index 3 selects the fourth PartyScreen confetti rate, which is 50 with the default
		// rates.
		partyScreen.SetConfettiEmissionRate(3);
	}

	public override void Disable() {
		base.Disable();
	}
}
