/*
 * Runs the football scene and its intro and exit sequences. Awake takes the first two tasks as the
 * grass and goal tasks and hides the podium. Start plays the intro cutscene only once per app run,
 * using a static flag, unless a config setting skips it; otherwise it starts the main music
 * straight away. The grass and skybox rotation helpers turn the view for the penalty game, and
 * ending a task or the game turns it back to 180 and 0. PlayExitCutscene ranks the happos from the
 * payoff's scoreboard and shows the podium.
 */
using UnityEngine;

public class FootballScreen : GameScreen {
	public MeshRenderer grassRenderer;
	public Transform skybox;

	/// <summary>
	/// Because this is static, it keeps its value when the scene is loaded again in the same run,
	/// so the intro cutscene plays only the first time.
	/// </summary>
	private static bool seenCutscene = false;

	private CutGrassTask cutGrassTask;
	private FixGoalTask fixGoalTask;

	public FootballPostCutscene postCutscene;

	protected override void Awake() {
		base.Awake();
		// Needs at least two tasks. GetComponent gives null if the type is missing, and the
		// cutscene methods check for null before use.
		cutGrassTask = tasks[0].GetComponent<CutGrassTask>();
		fixGoalTask = tasks[1].GetComponent<FixGoalTask>();

		postCutscene.HideCutscene();
	}

	protected override void Start() {
		base.Start();

		if (cutsceneController != null && !seenCutscene && !GameConfig.skipCutscene) {
			StartCutscene();
		}
		else {
			DisableCutscene();
			PlayMainSceneMusic();
		}
	}

	protected override void StartCutscene() {
		base.StartCutscene();

		seenCutscene = true;

		if (fixGoalTask != null)
			fixGoalTask.attractAnimator.gameObject.SetActive(false);

		AudioObject audioObj = AudioController.Play("music_football_02");
		audioObj.transform.parent = transform;
	}

	protected override void CutsceneFinished() {
		base.CutsceneFinished();

		if (fixGoalTask != null)
			fixGoalTask.attractAnimator.gameObject.SetActive(true);

		if (AudioController.IsPlaying("music_football_02")) {
			AudioController.Stop("music_football_02", 3f);
		}
		// The intro music fades out over 3 s and the main music starts after 4 s, which leaves
		// about 1 s of silence between them.
		Invoke("PlayMainSceneMusic", 4f);
	}

	public override void EndTask(Task task) {
		base.EndTask(task);

		SetGrassRotation(180);
		SetSkyboxRotation(0);
	}

	protected override void AllTasksComplete() {
		cameraCanvasScroller.PlayMoveToHorizonalPos(0f, 1f, 0f);

		base.AllTasksComplete();
	}

	public void SetGrassRotation(float angle) {
		grassRenderer.transform.localEulerAngles = new Vector3(0, angle, 0);
		// Maps degrees to the shader value: 0 gives -1, 180 gives 0, 270 gives 0.5 and 360 gives
		// 1.
		float shaderRotation = ((angle*Mathf.Deg2Rad)/Mathf.PI)-1;
		grassRenderer.material.SetFloat("_Rotation", shaderRotation);
	}

	public void SetSkyboxRotation(float angle) {
		skybox.localEulerAngles = new Vector3(0, angle, 0);
	}

	public override void PlayMainSceneMusic() {
		AudioObject audioObj = AudioController.Play("music_game_mystery");
		audioObj.transform.parent = transform;
	}

	public override void StopMainSceneMusic() {
		AudioController.Stop("music_game_mystery", 0.5f);
	}

	public override void PlayExitCutscene() {
		SetGrassRotation(180);
		SetSkyboxRotation(0);

		FootballPayoff footballPayoff = (FootballPayoff)payoff;
		int homeScore = footballPayoff.scoreBoard.GetGoalsScored();
		int awayScore = footballPayoff.scoreBoard.GetGoalsSaved();

		// Find which happos are winning
		HappoType homeHappoType = footballPayoff.taskHappoPrefabController.GetCurrentHappoType();
		HappoType awayHappoType = footballPayoff.penaltyHappoPrefabController.GetCurrentHappoType();

		// If there are more goals than saves, the penalty taker (held in awayHappoType) is first
		// and the goalkeeper is second. If the counts are tied or there are more saves, the
		// goalkeeper is first. For example, 3 goals to 1 save puts the penalty taker first.
		HappoType winningHappoType = homeScore > awayScore ? awayHappoType : homeHappoType;
		HappoType secondPlaceHappoType = homeScore <= awayScore ? awayHappoType : homeHappoType;
		// Striker is used if every happo in the scene matches one of the top two.
		HappoType thirdPlaceHappoType = HappoType.Striker;
		// Fix up who is in third
		for (int i=0; i<happos.Length; i++) {
			HappoType happoType = happos[i].happoPrefabController.GetCurrentHappoType();
			if (happoType != winningHappoType && happoType != secondPlaceHappoType) {
				thirdPlaceHappoType = happoType;
				break;
			}
		}

		// ShowCutscene runs first, so the podium happos are already active when SetupCutscene
		// dresses them and schedules the trophy move.
		postCutscene.ShowCutscene();
		postCutscene.SetupCutscene(winningHappoType, secondPlaceHappoType, thirdPlaceHappoType);

		// 7.5 s matches the podium's 3 s hold plus its 4.5 s camera move.
		exitTimer = 7.5f;
		footballPayoff.Disable();
		footballPayoff.gameObject.SetActive(false);
		EnableHappos(false);

		base.PlayExitCutscene();
	}

	public override void BackButtonPressed() {
		if (AudioController.IsPlaying("music_football_02")) {
			AudioController.Stop("music_football_02", 0.5f);
		}
		base.BackButtonPressed();
	}
}
