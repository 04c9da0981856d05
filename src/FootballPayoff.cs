using UnityEngine;
using Pixelplacement;

/// <summary>
/// Penalty payoff: each swipe or arrow aim becomes a shot on the pooled ball, and the goalkeeper
/// dives after a delay. A shot counts as saved unless GoalScored arrives before CheckShotIsSaved
/// runs, 1.5 s after ShotComplete.
/// </summary>
public class FootballPayoff : Payoff {
	public FootballBasketAnimation basketAnimation;

	public Football[] footballPool;

	public Football footballPrefab;
	public Spline footballMovementSpline;

	public FootballAimer footballAimer;

	public HappoPrefabController penaltyHappoPrefabController;
	public HappoPrefabController footballBasketHappoPrefabController;

	public SceneColliderController sceneColliderControl;

	public FootballScoreBoard scoreBoard;
	
	enum TaskState {
		Ready,
		ArrowAimerActive,
		TakingShot
	}
	private TaskState currentState;
	
	private Vector3 ballSpawnPos = new Vector3(-1.4f, 0.22f, 3.6f);
	private Vector3 penaltySpotPos = new Vector3(0, 0.22f, 2.6f);

	private Vector3 touchStartPos = Vector3.zero;
	private Vector3 touchEndPos = Vector3.zero;
	private float touchStartTime;
	private float touchDuration;

	private Football activeFootball;
	private Football previouslyShotFootball;

	private Animator goalkeeperHappoAnimator;
	private Animator penaltyHappoAnimator;

	private float timer;
	private const float GoalkeeperDiveDelay = 0.8f;

	/// <summary>
	/// Starts true so a shot counts as saved unless GoalScored clears it before CheckShotIsSaved
	/// runs.
	/// </summary>
	private bool goalKeeperSavedShot = true;

	private int shotsTakenCount;
	private const int ShotsRequiredForComplete = 3;

	protected override void Awake() {
		base.Awake();
	}

	public override void SetupAndShowHappo(HappoType happoType) {
		if (taskHappoPrefabController == null)
			return;

		penaltyHappoPrefabController.SetOutfit(happoType);
		penaltyHappoPrefabController.gameObject.SetActive(true);

		HappoType missingHappoType = parentGame.GetMissingHappoType();

		taskHappoPrefabController.SetOutfit(missingHappoType);
		scoreBoard.SetupHappoSprites(happoType, missingHappoType);
	}

	public override void Enable() {
		base.Enable();

		parentGame.EnableHappos(false);
		parentGame.StopMainSceneMusic();

		FootballScreen footballScreen = (FootballScreen)parentGame;
		footballScreen.SetGrassRotation(270);
		footballScreen.SetSkyboxRotation(90);

		sceneColliderControl.gameObject.SetActive(false);

		penaltyHappoAnimator = penaltyHappoPrefabController.GetAnimator();
		goalkeeperHappoAnimator = taskHappoPrefabController.GetAnimator();

		// The capsule is added only when this component is present, so without it shots cannot hit
		// the goalkeeper.
		GoalkeeperColliderSetter colliderSetter = taskHappoPrefabController.gameObject.GetComponent<GoalkeeperColliderSetter>();
		if (colliderSetter != null) {
			colliderSetter.ApplyColliderToHappo();
		}

		taskHappoPrefabController.gameObject.SetActive(true);

		shotsTakenCount = 0;

		SetupFootball();

		basketAnimation.Disable();
	}

	public override void Disable() {
		base.Disable();

		attractAnimator.gameObject.SetActive(false);

		AudioController.Stop("music_football_long");
	}

	public override void Begin(bool useRandomHappo = false) {
		base.Begin(useRandomHappo);

		AudioObject audioObject = AudioController.Play("music_football_long");
		if (audioObject != null) {
			AudioSource audioSrc = audioObject.GetComponent<AudioSource>();
			audioSrc.spatialBlend = 0f;    // 2D
		}
	}

	public override void Setup() {
		base.Setup();

		shotsTakenCount = 0;

		HappoType missingHappoType = parentGame.GetMissingHappoType();

		footballBasketHappoPrefabController.SetOutfit(missingHappoType);
		footballBasketHappoPrefabController.gameObject.SetActive(true);

		attractAnimator.gameObject.SetActive(true);

		basketAnimation.PlayMoveInBasket();
	}

	/// <summary>
	/// Ends in the Ready state once the ball reaches the spot, so input is ignored while it is
	/// moving.
	/// </summary>
	private void SetupFootball() {
		// The spot is static, so move the ball to it
		activeFootball = SpawnNewFootball();
		if (activeFootball != null) {
			activeFootball.PlayMoveToPenaltySpotAnimation(penaltySpotPos, FootballMoveToSpotComplete);
		} else {
			Debug.LogWarning("FootballPayoff - Could NOT spawn football");
		}
	}

	private Football SpawnNewFootball() {
		Football football = GetFootballFromPool();
		if (football != null) {
			football.Init(this, footballMovementSpline, ballSpawnPos);
			football.gameObject.SetActive(true);
		}
		return football;
	}

	public void FootballMoveToSpotComplete() {
		currentState = TaskState.Ready;
		if (enabled) {
			AudioObject audioObj = AudioController.Play("football_whistle_short");
			if (audioObj != null) {
				AudioSource audioSrc = audioObj.GetComponent<AudioSource>();
				audioSrc.spatialBlend = 0f;    // 2D
			}
		}
	}

	/// <summary>
	/// Returns the first inactive ball, or null when all are in use. Shot balls stay in use until
	/// they are deactivated.
	/// </summary>
	private Football GetFootballFromPool() {
		for (int i=0; i<footballPool.Length; i++) {
			Football football = footballPool[i];
			if (!football.gameObject.activeInHierarchy) {
				return football;
			}
		}
		return null;
	}

	protected override void Update() {
		base.Update();

		switch (currentState) {
		case TaskState.Ready:
			if (MPInput.GetTouchBegan ()) {
				touchStartPos = MPInput.GetTouchLocation();
				touchStartTime = Time.time;
			} else if (MPInput.GetTouchEnded () != Vector2.zero) {
				touchEndPos = MPInput.GetTouchEnded();
				touchDuration = Time.time - touchStartTime;

				// The swipe thresholds scale with DPI so the same physical gesture counts on every
				// screen. At 160 dpi the minimum is 40 px.
				float minSwipeDistPixels = Screen.dpi * 0.25f;    // 0.25 inch gesture
				float maxSwipeTimeSeconds = 0.75f;

				float swipeDistance = Vector2.Distance(touchStartPos, touchEndPos);        // In pixels
				// touchDuration can be zero when the start and end fall in the same frame, which
				// makes the speed infinite. Power is clamped later.
				float swipeSpeed = swipeDistance/ touchDuration;

				// Speed is mapped linearly from [min, 100×min] px/s to 0..1. At 160 dpi the
				// minimum is 53.3 px/s, so 2720 px/s gives 0.5.
				float minValueFromDPI = (minSwipeDistPixels / maxSwipeTimeSeconds);
				float maxValueFromDPI = minValueFromDPI * 100;
				float rangeDifferenceFromDPI = maxValueFromDPI - minValueFromDPI;

				float newMinRange = 0f;
				float newMaxRange = 1f;
				float newRange = newMaxRange - newMinRange;

				// Check for end of swipe and recieve swipe
				if (swipeDistance > minSwipeDistPixels
				    && touchDuration < maxSwipeTimeSeconds
				    && touchEndPos.y > touchStartPos.y) {
					// Ignore swipes that are too downwards

					// Angle should still be calculate from touch positions
					float swipeAngle = CalculateSwipeAngle(touchStartPos, touchEndPos);        // In degress, from -90f to 90f

					// The swipeSpeed will dictate the power of the kick (use screen-relative pixel measurnments to calulate speed over seconds)
					float powerValueZeroToOne = (((swipeSpeed - minValueFromDPI) * newRange) / rangeDifferenceFromDPI) + newMinRange;

					UserInputReceived(swipeAngle, powerValueZeroToOne);
				} else if (MPInput.TouchingGameObject(MPInput.GetTouchEnded(), taskCamera, activeFootball.gameObject, true)) {
					// Touched the football
					footballAimer.FadeIn();
					currentState = TaskState.ArrowAimerActive;

				}
			}
			break;
		case TaskState.ArrowAimerActive:
			// Wait until the user touches up (or presses keyboard) to send kick
			if (MPInput.GetTouchEnded () != Vector2.zero  && !MPUtilities.IsPointerOverUIObject()) {
				float angle = footballAimer.GetArrowAngle();

				footballAimer.HideArrow();

				// The arrow gives only an angle, so arrow shots get a random power.
				float randomPowerValueZeroToOne = Random.Range(0f,1f);

				UserInputReceived(angle, randomPowerValueZeroToOne);
			}
			break;
		case TaskState.TakingShot:
			// Wait a delay before the goalkeeper dives
			if (timer > 0f) {
				timer -= Time.deltaTime;
				if (timer <= 0f) {
					PlayGoalkeeperDive();
				}
			}
			break;
		}


		// Space spawns a ball when none is active, otherwise it fires a random shot in any state.
		if (Input.GetKeyDown(KeyCode.Space)) {
			// Fudge some user input
			if (activeFootball == null) {
				activeFootball = SpawnNewFootball();
			} else {
				FudgeInput();				
			}

		}
	}

	private float CalculateSwipeAngle(Vector2 startPos, Vector2 endPos) {
		// Calculate the angle between the start and end position of a swipe
		
		float differenceX = endPos.x - startPos.x;
		float differenceY = endPos.y - startPos.y;

		return CalculateAngle(differenceX, differenceY);
	}

	/// <summary>
	/// Angle from vertical, signed by the X direction. For example, dx = -1 and dy = 1 gives -45°.
	/// When dy is 0 the result is ±90°.
	/// </summary>
	private float CalculateAngle(float differenceX, float differenceY) {
		int angleSign = 1;    // Positive unless differenceX is negative

		if (differenceX < 0){
			angleSign = -1;
		}

		float angle = Mathf.Rad2Deg * Mathf.Atan(Mathf.Abs(differenceX)/Mathf.Abs(differenceY));

		return angle*angleSign;
	}

	// Used to debug in editor
	[ContextMenu("FudgeInput")]
	public void FudgeInput() {
		float dummyAngle = Random.Range(-90f, 90f);
		float dummyPower = Random.Range(0f,1f);

		Debug.Log("Fudging Input() dummyAngle = " + dummyAngle + ", dummyPower: " + dummyPower);

		UserInputReceived(dummyAngle, dummyPower);
	}

	/// <summary>
	/// Inputs are clamped to the aimer's rotation range and to 0..1 power, then mapped to a target
	/// point on the wall at z = -2.5. X spans ±2.5 and Y spans 0.22–1.45. With power 0.5, Y is
	/// 0.835, the flight takes 0.75 s and the X spin is 300.
	/// </summary>
	public void UserInputReceived(float angle, float power) {
		// The two game relevant inputs the user can make are the angle in which the ball is hit (-90f to 90f), and the speed/power of the kick (0-1f)

		// Sanitise angle inputs
		float arrowMinRangeDegrees = footballAimer.minRotationZ;
		float arrowMaxRangeDegrees = footballAimer.maxRotationZ;
		float arrowRange = arrowMaxRangeDegrees - arrowMinRangeDegrees;

		if (angle < arrowMinRangeDegrees || angle > arrowMaxRangeDegrees) {
			angle = Mathf.Clamp(angle, arrowMinRangeDegrees, arrowMaxRangeDegrees);
		}

		// Sanitise/clamp power inputs
		float minRange = 0f;
		float maxRange = 1f;
		float range = maxRange - minRange;

		if (power < minRange || power > maxRange) {
			power = Mathf.Clamp(power, minRange, maxRange);
		}

		// Arrow angle
		float newXMinRange = -2.5f;
		float newXMaxRange = 2.5f;
		float newXRange = newXMaxRange - newXMinRange;
		float touchPositionX = (((angle - arrowMinRangeDegrees) * newXRange)/arrowRange) + newXMinRange; 

		float newYMinRange = 0.22f;
		float newYMaxRange = 1.45f;
		float newYRange = newYMaxRange - newYMinRange;
		float touchPositionY = (((power - minRange) * newYRange)/range) + newYMinRange; 

		float touchPositionZ = -2.5f;	// The default collider for the basket is a wall


		float newFlightDurationMinRange = 0.9f;
		// Min is larger than max, so harder shots get a shorter flight: 0.9 s at power 0 and
		// 0.6 s at power 1.
		float newFlightDurationMaxRange = 0.6f;
		float newFlightDurationRange = newFlightDurationMaxRange - newFlightDurationMinRange;
		float flightDuration = (((power - minRange) * newFlightDurationRange)/range) + newFlightDurationMinRange; 

		float newSpinXMinRange = 100f;
		float newSpinXMaxRange = 500f;
		float newSpinXRange = newSpinXMaxRange - newSpinXMinRange;
		float spinX = (((power - minRange) * newSpinXRange)/range) + newSpinXMinRange; 

		float spinZ = 0f;
		// Compared against the centre, as the kicking foot is below, so only a shot straight at the
		// centre has no spin.
		if (touchPositionX > 0f) {
			spinZ = 150f;
		} else if (touchPositionX < 0f) {
			spinZ = -150f;
		}

		float shotDelay = 0.66f;

		activeFootball.TakeShot(new Vector3(touchPositionX, touchPositionY, touchPositionZ), flightDuration, shotDelay, spinX, spinZ);
		previouslyShotFootball = activeFootball;
		// The ball is cleared so later input cannot shoot it again. previouslyShotFootball keeps
		// it for the missed-reset check.
		activeFootball = null;

		// Play a short delay before dive to sync up with the ball start (delay also gives time for home happo to kick the ball)
		timer = GoalkeeperDiveDelay;

		// We always play the save until the scoreboard is updated
		goalkeeperHappoAnimator.SetBool("saved_shot", true);
		goalKeeperSavedShot = true;

		// Chooses the kicking foot by which side of centre the target lies.
		bool right = touchPositionX > 0f;
		PlayPenaltyHappoTakeKick(right);

		currentState = TaskState.TakingShot;
	}

	private void PlayPenaltyHappoTakeKick(bool useRightFoot) {
		// To call the trigger, determine if using right or left foot
		string moveName = "kick_ball_0" + (useRightFoot ? 2 : 1);
		penaltyHappoAnimator.SetTrigger(moveName);

		HideHandHelper(false);
	}

	public void PlayGoalkeeperDive() {
		if (goalkeeperHappoAnimator == null)
			return;

		// Picks one of three dives with equal odds. The middle dive starts a further 0.5 s later.
		int randomIndex = Random.Range(0, 3);
		switch (randomIndex) {
		case 0:
			goalkeeperHappoAnimator.SetTrigger("save_left");
			break;
		case 1:
			goalkeeperHappoAnimator.SetTrigger("save_right");
			break;
		case 2:
		default:
			Invoke("PlayGoalkeeperDiveMiddle", 0.5f);
			break;
		}
	}

	private void PlayGoalkeeperDiveMiddle() {
		goalkeeperHappoAnimator.SetTrigger("save_middle");
	}

	/// <summary>
	/// The save check runs at 1.5 s, before the new ball is set up at 2 s, so the outcome is
	/// settled first. The shot count increments on every call.
	/// </summary>
	public void ShotComplete () {
		Invoke("CheckShotIsSaved", 1.5f);
		Invoke("SetupFootball", 2f);

		// Show the complete button when the user has taken 3 shots
		shotsTakenCount++;
		if (shotsTakenCount >= ShotsRequiredForComplete) {
			showCompleteButton = true;
		}
	}

	public void GoalScored() {
		scoreBoard.GoalScored();

		// Goalkeeper will not need to do anything now as the score has been updated already
		goalkeeperHappoAnimator.SetBool("saved_shot", false);
		goalKeeperSavedShot = false;
	}

	/// <summary>
	/// Only the miss path resets previouslyShotFootball. After a goal it keeps the old ball until
	/// the next shot.
	/// </summary>
	private void CheckShotIsSaved() {
		// Score board has not been updated by the ball entering trigger, so we must have made the save
		if (goalKeeperSavedShot) {
			scoreBoard.GoalSaved();

			if (previouslyShotFootball != null) {
				previouslyShotFootball.SetResetDurationToMissed();
				previouslyShotFootball = null;
			}
		}
	}

	public void BackButtonPressed() {
		LoadingScreen.LoadLevel("Main");
	}
}
