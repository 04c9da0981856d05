/*
 * Runs the sailing payoff: an intro in which the camera scrolls to the steering wheel, the wheel
 * drops in and its hook lifts away, then a timed voyage in which the player steers the ship and
 * taps to fire cannons. The intro is a chain of tween completion callbacks starting in Setup. The
 * voyage starts in Enable with a value tween that drives a spline follower from 0 to 1 over
 * sailDuration and ends the payoff when it completes. Each Update keeps the skybox on the ship and
 * reads touch input.
 */
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;

public class SailingPayoff : Payoff
{
    public Transform mainSteeringWheelBaseTransform;
    public Transform mainSteeringWheelHookTransform;
    public SailingPayoffShip ship;
    public Spline shipMovementSpline;
    public Transform skyboxTransform;
    public Transform shipMovementNodeTransform;
    public Transform shipHolderTransform;
    public Transform steeringWheelTransform;
    public ShipCannon cannonLeft;
    public ShipCannon cannonRight;

    public float sailDuration = 30f;

    TweenBase movementSpline;

    bool touchStartOnCannon;
    Vector2 touchStartPos = Vector2.zero;

    Animator happoAnimator;

    public override void Setup()
    {
        base.Setup();
        parentGame.cameraCanvasScroller.PlayMoveToHorizonalPos(mainSteeringWheelBaseTransform.position.x, 1f, 0f, null, null, PlayAnimateDownWheel);
        parentGame.cameraCanvasScroller.SetUserInputEnabled(false);        
    }

    void PlayAnimateDownWheel()
    {
        // Fixed local drop-in target; the wheel starts 2.5 units above it and eases down over 1.5
        // seconds after a 0.15 second delay.
        Vector3 onScreenPos = new Vector3(-4.62f, 3.19f, -0.04f);
        Vector3 offScreenPos = onScreenPos;
        offScreenPos.y += 2.5f;
        mainSteeringWheelBaseTransform.localPosition = offScreenPos;
        mainSteeringWheelBaseTransform.gameObject.SetActive(true);
        Tween.LocalPosition(mainSteeringWheelBaseTransform, onScreenPos, 1.5f, 0.15f, Tween.EaseOut, Tween.LoopType.None, null, MoveHookDownAndRight);
    }

    void MoveHookDownAndRight()
    {
        Vector3 targetPos = mainSteeringWheelHookTransform.localPosition;
        // A short nudge down and left (0.1 and 0.2 units in 0.15 seconds) before the hook is
        // lifted 2.5 units away.
        targetPos.y += -0.1f;
        targetPos.x += -0.2f;
        Tween.LocalPosition(mainSteeringWheelHookTransform, targetPos, 0.15f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, MoveHookOffscreen);
    }

    void MoveHookOffscreen()
    {
        Vector3 targetPos = mainSteeringWheelHookTransform.localPosition;
        targetPos.y += 2.5f;
        Tween.LocalPosition(mainSteeringWheelHookTransform, targetPos, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, MoveHookOffScreenComplete);
    }

    void MoveHookOffScreenComplete()
    {
        mainSteeringWheelHookTransform.gameObject.SetActive(false);
        BoxCollider wheelCollider = mainSteeringWheelBaseTransform.GetComponent<BoxCollider>();
        // We just toggle triggers to make OnTriggerStay get invoked
        wheelCollider.isTrigger = false;
        wheelCollider.isTrigger = true;
        parentGame.cameraCanvasScroller.PlayMoveToHorizonalPos(0f, -1f, 0f, null, null, MoveCameraBackToCentreComplete);
    }

    void MoveCameraBackToCentreComplete()
    {
        // User scrolling stays off from Setup until the camera is back at x 0, so the whole intro
        // plays without input.
        parentGame.cameraCanvasScroller.SetUserInputEnabled(true);
    }

    public override void Enable()
    {
        base.Enable();
        parentGame.EnableHappos(false);

        shipMovementNodeTransform.gameObject.SetActive(true);
        // Reparented to the ship holder so the character follows that transform.
        taskHappoPrefabController.transform.parent = shipHolderTransform;
        taskHappoPrefabController.transform.localPosition = new Vector3(0f, 3.194f, 4.122f);
        taskHappoPrefabController.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

        Transform controlTransform = MPUtilities.FindDeepChild(taskHappoPrefabController.transform, "Prop_Ctrl");
        // If no Prop_Ctrl child exists, the steering wheel keeps its current parent and pose.
        if (controlTransform != null)
        {
            steeringWheelTransform.transform.parent = controlTransform;
            steeringWheelTransform.transform.localPosition = Vector3.zero;
            steeringWheelTransform.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        }

        happoAnimator = taskHappoPrefabController.GetAnimator();

        StartPirateShipMovementSpline();

        AudioObject musicObject = AudioController.Play("music_manic");
        if(musicObject != null)
        {
            AudioSource source = musicObject.GetComponent<AudioSource>();
            source.spatialBlend = 0f;
        }
    }

    public override void Disable()
    {
        base.Disable();

        attractAnimator.gameObject.SetActive(false);
        shipMovementNodeTransform.gameObject.SetActive(false);
        if (movementSpline != null)
        {
            // Halts the voyage tween so the follower stops advancing.
            movementSpline.Stop();
        }
        if(AudioController.IsPlaying("music_manic"))
        {
            AudioController.Stop("music_manic", 0.2f);
        }
    }

    protected override void Update()
    {
        base.Update();

        UpdateSkyboxPosition();
        ReadUserInput();
    }

    void UpdateSkyboxPosition()
    {
        // A fixed offset keeps the skybox 0.9 units above the ship node and 10 units lower on z
        // each frame.
        skyboxTransform.position = shipMovementNodeTransform.position + new Vector3(0f, 0.9f, -10f);
    }

    void ReadUserInput()
    {
        Vector2 touchPos = MPInput.GetTouchLocation();
        Vector2 touchEndPos = MPInput.GetTouchEnded();
        bool processedCannonTouch = false;

        // Whether the touch began on a cannon is stored until the next touch begins, so a press
        // that starts on a cannon never steers, even if dragged.
        if (MPInput.GetTouchBegan())
        {
            touchStartPos = MPInput.GetTouchLocation();
            touchStartOnCannon = TouchingCannon(touchPos);
        }

        // A cannon fires only on release, when the press started on a cannon and the finger moved
        // less than Screen.dpi pixels, about one inch; the code treats Vector2.zero from
        // GetTouchEnded as no touch ending this frame.
        if (touchEndPos != Vector2.zero && touchStartOnCannon && Vector2.Distance(touchEndPos, touchStartPos) < Screen.dpi)
        {
            // Left is checked first; the right cannon fires only if the left one did not.
            if (cannonLeft.ReadyToFire() && MPInput.TouchingGameObject(touchEndPos, taskCamera, cannonLeft.gameObject))
            {
                cannonLeft.Fire();
                processedCannonTouch = true;
            }
            else if (cannonRight.ReadyToFire() && MPInput.TouchingGameObject(touchEndPos, taskCamera, cannonRight.gameObject))
            {
                cannonRight.Fire();
                processedCannonTouch = true;
            }
        }

        // Releasing any touch clears both turn flags on the animator.
        if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            happoAnimator.SetBool("turn_right", false);
            happoAnimator.SetBool("turn_left", false);
        }
        else if (MPInput.GetTouched() && !processedCannonTouch && !touchStartOnCannon)
        {
            if (MPUtilities.IsPointerOverUIObject())
            {
                // ignore this touch as it belongs to some Canvas UI
                return;
            }
            // Screen halves choose the direction: on a 1080 pixel wide screen, x 400 is below 540
            // and steers left.
            if (touchPos.x < Screen.width * 0.5f)
            {
                ship.SteerLeft();
                happoAnimator.SetBool("turn_left", true);
                happoAnimator.SetBool("turn_right", false);
            }
            else
            {
                ship.SteerRight();
                happoAnimator.SetBool("turn_right", true);
                happoAnimator.SetBool("turn_left", false);
            }
        }
    }

    bool TouchingCannon(Vector2 touchPos)
    {
        if (MPInput.TouchingGameObject(touchPos, taskCamera, cannonLeft.gameObject) || MPInput.TouchingGameObject(touchPos, taskCamera, cannonRight.gameObject))
        {
            return true;
        }
        return false;
    }

    void StartPirateShipMovementSpline()
    {
        movementSpline = Tween.Value(0f, 1f, UpdateMovementRatio, sailDuration, 0f, Tween.EaseLinear, Tween.LoopType.None, null, ShipReachedIsland);
    }

    void UpdateMovementRatio(float ratio)
    {
        // Only the first follower is moved; a ratio of 0.5, reached after 15 seconds with the
        // default sailDuration of 30, puts it halfway along.
        shipMovementSpline.followers[0].percentage = ratio;
    }

    void ShipReachedIsland()
    {
        if(AudioController.IsPlaying("music_manic"))
        {
            AudioController.Stop("music_manic", 0.2f);
        }

        parentGame.PayoffCompleted();
        parentGame.PlayExitCutscene();
    }
}
