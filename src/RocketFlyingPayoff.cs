/*
 * Runs the free-flight space payoff. Enabling it turns on the rocket component, hides the camera
 * canvas scroller and the listed scene objects, shows the background camera, and starts space
 * music and ambience as 2D audio. Each frame it wraps the rocket to the opposite edge of the world
 * bounds and centres the task camera on the rocket in X and Y. Until the player first touches, it
 * pushes the rocket upward for one second. The first touch turns on the complete button with a
 * five-second timeout.
 */
using UnityEngine;

public class RocketFlyingPayoff : Payoff
{
    public HappoPrefabController rocketMinigameHappo;

	public GameObject[] objectsToDisableForPayoff;
	public Rocket rocket;
	public BoxCollider worldBounds;
	public Camera backgroundCamera;

    private Vector3 touchStartPos = Vector3.zero;
    private Vector3 touchEndPos = Vector3.zero;

	/// <summary>
	/// Counts down only while the rocket hasn't moved.
	/// </summary>
	private float initialBoostTimer = InitialBoostDuration;

    private float touchStartTime;
    private float touchDuration;

	private bool completeButtonTimerStarted = false;

	private const float InitialBoostDuration = 1.0f;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Setup()
    {
        base.Setup();

        this.attractAnimator.gameObject.SetActive(true);
        this.attractAnimator.enabled = true;
    }

    public override void SetupAndShowHappo(HappoType happoType)
    {
        base.SetupAndShowHappo(happoType);

        this.rocketMinigameHappo.SetOutfit(happoType);
        this.rocketMinigameHappo.gameObject.SetActive(true);
    }

    public override void Enable()
    {
        base.Enable();

		EnableSpaceFlight();

        for (int i = 0; i < this.objectsToDisableForPayoff.Length; ++i)
        {
            this.objectsToDisableForPayoff[i].SetActive(false);
        }

		this.backgroundCamera.gameObject.SetActive(true);

		AudioObject musicObj = AudioController.Play("music_space");
		if (musicObj != null)
		{
			AudioSource audioSource = musicObj.GetComponent<AudioSource>();
			audioSource.spatialBlend = 0.0f;
		}

		AudioObject ambientObj = AudioController.Play("rocket_space_ambience");
		if (ambientObj != null)
		{
			AudioSource audioSource = ambientObj.GetComponent<AudioSource>();
			audioSource.spatialBlend = 0.0f;
		}
	}

    public override void Disable()
    {
        base.Disable();

		this.backgroundCamera.gameObject.SetActive(false);
		this.attractAnimator.enabled = false;
		// A disabled Rocket component gets no FixedUpdate, so its input and velocity updates stop.
		this.rocket.enabled = false;
    }
	
	private void EnableSpaceFlight()
	{
		this.rocket.enabled = true;
		this.parentGame.cameraCanvasScroller.gameObject.SetActive(false);
	}

    protected override void Update()
    {
		CheckWrapRocketPosition();
		UpdateCameraPosition();

		if (this.rocket.hasMoved == false && this.initialBoostTimer > 0.0f)
		{
			this.initialBoostTimer -= Time.deltaTime;

			// Only direction counts in UpdateVelocity, so this targets full speed straight up,
			// eased by frame time here.
			this.rocket.UpdateVelocity(new Vector2(0.0f, 1000.0f));
		}

		// The flag makes this run once, on the first frame after the rocket reports a touch.
		if (completeButtonTimerStarted == false && this.rocket.hasMoved)
		{
            this.completeButtonTimerStarted = true;

			this.showCompleteButton = true;
			this.showCompleteTimeout = 5.0f;
		}

        // base.Update runs last, after the complete-button fields above are set in the same frame.
        base.Update();
    }
	
	private void UpdateCameraPosition()
    {
        // Only X and Y follow the rocket, and the camera keeps its own local Z.
        Vector3 position = this.taskCamera.transform.localPosition;
		position.x = this.rocket.transform.localPosition.x;
		position.y = this.rocket.transform.localPosition.y;
		this.taskCamera.transform.localPosition = position;
    }
	
    private void CheckWrapRocketPosition()
    {
        Vector3 rocketPos = this.rocket.transform.localPosition;
        Vector3 boundsPos = this.worldBounds.transform.localPosition;

        // Edges are the bounds transform's local position plus or minus half the box size; x 0
        // with size 40 gives edges -20 and 20.
        float rightHandSide = boundsPos.x + this.worldBounds.size.x * 0.5f;
        float leftHandSide = boundsPos.x - this.worldBounds.size.x * 0.5f;
        float topSide = boundsPos.y + this.worldBounds.size.y * 0.5f;
        float bottomSide = boundsPos.y - this.worldBounds.size.y * 0.5f;

        // Because of the else-if chain, only one axis wraps per frame; a rocket past both an X and
        // a Y edge wraps Y on the next frame.
        if (rocketPos.x > rightHandSide)
        {
            rocketPos.x = leftHandSide;
        }
        else if (rocketPos.x < leftHandSide)
        {
			rocketPos.x = rightHandSide;
        }
        else if (rocketPos.y > topSide)
        {
			rocketPos.y = bottomSide;
        }
        else if (rocketPos.y < bottomSide)
        {
			rocketPos.y = topSide;
        }

		this.rocket.transform.localPosition = rocketPos;
	}
    
    public void BackButtonPressed()
    {
		// Loads the scene named Main through the loading screen.
		LoadingScreen.LoadLevel("Main");
	}
}
