/*
 * Runs the party screen around two tasks, music at tasks[0] and bunting at tasks[1], plus the
 * payoff. Finished tasks raise the confetti rate, and finishing bunting adds the extra
 * decorations. Tapping a task, ending one, or moving the camera to the payoff makes each disco
 * floor tile check for Happo foot colliders, which AddHappoFootColliders puts on the ankles. Once
 * all tasks are done, the camera pans to the crate and back during PrePayoff. The music moves
 * between the cutscene dance track, the main scene track and the exit fade.
 */
using UnityEngine;

public class PartyScreen : GameScreen {

	public ParticleSystem confettiPS;
	/// <summary>
	/// Indexed by the number of completed tasks, clamped to the last entry. Start uses index 0 and
	/// the payoff uses index 3.
	/// </summary>
	public float[] confettiEmissionRates = new float[]{5, 10, 20, 50};

	public GameObject[] additionalPartyDecorations;

	public DiscoFloorTile[] discoFloorTiles;

	float moveCameraToMiddleTimer;
	float crateFallMusicStingTimer;

	MusicTask musicTask;
	PlaceBuntingTask buntingTask;
	PartyPayoff partyPayoff;


	protected override void Awake () {
		base.Awake();

		musicTask = tasks[0].GetComponent<MusicTask>();
		buntingTask = tasks[1].GetComponent<PlaceBuntingTask>();
		partyPayoff = payoff.GetComponent<PartyPayoff>();
	}

	protected override void Start () {
		base.Start();

		SetConfettiEmissionRate(0);
		EnableAdditionalPartyDecorations(false);

		// seenCutscene is static and shared by every PartyScreen, and this class never clears it.
		// So after the first cutscene, later screens go straight to main scene music.
		if (cutsceneController != null && !seenCutscene && !GameConfig.skipCutscene) {
			StartCutscene();
		} else {
			DisableCutscene();
			PlayMainSceneMusic();
		}
	}

	protected override void StartCutscene () {
		base.StartCutscene();

		seenCutscene = true;
        AudioObject ao = AudioController.Play("music_party_all_dancing");
		ao.transform.parent = this.transform;
	}

	protected override void CutsceneFinished () {
		if (AudioController.IsPlaying("music_party_all_dancing"))
		{
			AudioController.Stop("music_party_all_dancing", 3f);
		}
		// Main music waits 4 s so the dance track's 3 s fade finishes first.
		Invoke("PlayMainSceneMusic", 4f);

		base.CutsceneFinished();
	}

	protected override void SetupHapposForScene () {
		base.SetupHapposForScene ();

		// Add sphere colliders to feet on Happos to detect contact with disco floor
		Invoke ("AddHappoFootColliders", .1f);
	}

	/// <summary>
	/// Adds a trigger sphere of radius 0.1 to each Happo's Ankle_L and Ankle_R, searched for
	/// anywhere in its hierarchy. This runs 0.1 s after base Happo setup, through Invoke.
	/// </summary>
	void AddHappoFootColliders () {
		for (int i = 0; i < happos.Length; i++) {
			Happo happo = happos[i];
			Transform leftAnkle = happo.transform.FindDeepChild("Ankle_L");
			SphereCollider leftSC = leftAnkle.gameObject.AddComponent<SphereCollider>();
			leftSC.radius = .1f;
			leftSC.isTrigger = true;

			Transform rightAnkle = happo.transform.FindDeepChild("Ankle_R");
			SphereCollider rightSC = rightAnkle.gameObject.AddComponent<SphereCollider>();
			rightSC.radius = .1f;
			rightSC.isTrigger = true;
		}
	}

	public override void UserTappedOnTask (Task task) {
		
		for (int i = 0; i < discoFloorTiles.Length; i++) 
		{
			DiscoFloorTile floorTile = discoFloorTiles[i];
			floorTile.CheckContainsHappoColliders(true);
		}

		base.UserTappedOnTask(task);
	}

	protected override void StartCameraTransition (Camera newCamera) {
		base.StartCameraTransition(newCamera);

		if (activeTask == payoff) 
		{
			for (int i = 0; i < discoFloorTiles.Length; i++) 
			{
				DiscoFloorTile floorTile = discoFloorTiles[i];
				floorTile.CheckContainsHappoColliders(false);
			}
		}
	}

	public override void BeginTask (Task task, bool useRandomHappo = false) {
		base.BeginTask(task, useRandomHappo);

		if (task == musicTask) {
			StopMainSceneMusic();
		}
	}

	public override void EndTask (Task task) {
		
		base.EndTask(task);

		int numTasksComplete = 0;

		for (int i = 0; i < tasks.Length; i++)
		{
			if (tasks[i].completed)
			{
				numTasksComplete++;
			}
		}

		if (task == buntingTask) {
			EnableAdditionalPartyDecorations(true);
		}

		// Example: with the four default rates and two tasks complete, index 2 gives 20; any count
		// above 3 stays at 50.
		numTasksComplete = Mathf.Clamp(numTasksComplete, 0, confettiEmissionRates.Length - 1);
		SetConfettiEmissionRate(numTasksComplete);

		for (int i = 0; i < discoFloorTiles.Length; i++) 
		{
			DiscoFloorTile floorTile = discoFloorTiles[i];
			floorTile.CheckContainsHappoColliders(false);
		}
	}

	protected override void AllTasksComplete () {
		base.AllTasksComplete ();

		AudioController.Play("music_descending_sting");

		if (partyPayoff != null) {
			cameraCanvasScroller.PlayMoveToHorizonalPos(partyPayoff.crateDrop.transform.position.x);
			cameraCanvasScroller.SetUserInputEnabled(false);

			// Update counts this down only in PrePayoff. When it runs out, the camera scrolls back
			// to 0 and MoveCameraToCentreComplete re-enables input.
			moveCameraToMiddleTimer = 2f;
		}
	}

	protected override void Update () {
		base.Update();

		switch (gameState) {
			case GameState.PrePayoff:
				if (moveCameraToMiddleTimer > 0f) {
					moveCameraToMiddleTimer -= Time.deltaTime;
					if (moveCameraToMiddleTimer <= 0f)
					{
						cameraCanvasScroller.PlayMoveToHorizonalPos(0f, 1f, 0f, null, null, MoveCameraToCentreComplete);
					}
				}
				break;
		}
	}

	void MoveCameraToCentreComplete () {
		cameraCanvasScroller.SetUserInputEnabled(true);
	}

	public void SetConfettiEmissionRate (int index) {
		confettiPS.emissionRate = confettiEmissionRates[index];
	}

	void EnableAdditionalPartyDecorations (bool enable) {
		for (int i = 0; i < additionalPartyDecorations.Length; i++) {
			GameObject decoration = additionalPartyDecorations[i];
			decoration.SetActive(enable);
		}
	}

	public override void PlayExitCutscene () {
		// Pulls the payoff camera back over 3 s, and the exit waits 4 s.
		Pixelplacement.Tween.LocalPosition(payoff.taskCamera.transform, new Vector3 (0, 2f, -6.5f), 3f, 0f, Pixelplacement.Tween.EaseOut);
		exitTimer = 4f;

		if (AudioController.IsPlaying("music_party_all_dancing"))
		{
			AudioController.Stop("music_party_all_dancing", 7f);
		}
		// The dance track starts a 7 s fade, but at 3.9 s FadeOutExitCutsceneMusic cuts it with a
		// 0.2 s fade, so it ends around the 4 s exit.
		Invoke("FadeOutExitCutsceneMusic", 3.9f);

		base.PlayExitCutscene();
	}

	void FadeOutExitCutsceneMusic () {
		if (AudioController.IsPlaying("music_party_all_dancing"))
		{
			AudioController.Stop("music_party_all_dancing", 0.2f);
		}
	}

	public override void ReturnToMainMenu () {

		base.ReturnToMainMenu ();
	}

	public override void PlayMainSceneMusic () {
       AudioObject ao =  AudioController.Play("music_menu_03");
		ao.transform.parent = this.transform;
	}

	public override void StopMainSceneMusic () {
		if (AudioController.IsPlaying("music_menu_03"))
		{
			AudioController.Stop("music_menu_03", 0.5f);
		}
	}

	public override void BackButtonPressed () {
		if (AudioController.IsPlaying("music_party_all_dancing"))
		{
			AudioController.Stop("music_party_all_dancing", 0.5f);
		}
		
		base.BackButtonPressed();
	}

	static bool seenCutscene = false;
}
