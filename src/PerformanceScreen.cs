/*
 * Runs the performance stage as a GameScreen. Awake caches the pie task, the decoration task and
 * the payoff from the base class's tasks and payoff, and Start plays the intro cutscene only the
 * first time the screen opens in a run. Music is handed off in order: beach music plays during the
 * cutscene and fades into the menu track, which stops again when the pie task or the payoff
 * begins. The exit cutscene lines up the happos, puts a cream splat on the one that matches the
 * payoff's happo, swaps their animator and makes them bow while the camera pulls back.
 */
using UnityEngine;

public class PerformanceScreen : GameScreen
{
    /// <summary>
    /// Static, so it outlives this instance: once set, reopening the screen later in the same run
    /// skips straight to the main scene and its music.
    /// </summary>
    private static bool seenCutscene = false;

    public Animation wheelPopupAnimation;
    public RuntimeAnimatorController payoffHappoAnimatorController;

    private MakePieTask pieTask;
    private DecorateTask decorateTask;
    private PerformancePayoff performancePayoff;

    protected override void Awake()
    {
        base.Awake();

        // Relies on the tasks array holding the pie task at index 0 and the decoration task at
        // index 1.
        pieTask = tasks[0].GetComponent<MakePieTask>();
        decorateTask = tasks[1].GetComponent<DecorateTask>();
        performancePayoff = payoff.GetComponent<PerformancePayoff>();
    }

    protected override void Start()
    {
        base.Start();

        // The cutscene needs a controller, no earlier viewing and no global skip. If any of these
        // fails, the cutscene is disabled and the menu music starts at once.
        if (cutsceneController != null && seenCutscene == false && GameConfig.skipCutscene == false)
        {
            StartCutscene();
        }
        else
        {
            DisableCutscene();
            PlayMainSceneMusic();
        }
    }

    protected override void StartCutscene()
    {
        base.StartCutscene();
        // Set as soon as the cutscene starts, so leaving mid-cutscene still counts as having seen
        // it.
        seenCutscene = true;

        AudioObject audioObject = AudioController.Play("music_beach");
        // Parented to the screen so the music object sits in, and is destroyed with, the screen's
        // hierarchy.
        audioObject.transform.parent = this.transform;
    }

    protected override void CutsceneFinished()
    {
        if (AudioController.IsPlaying("music_beach"))
        {
            AudioController.Stop("music_beach", 3.0f);
        }

        // The beach track fades over 3 s, so starting the menu music 4 s later leaves a short gap
        // instead of an overlap. The method is called by its string name, so renaming it would
        // break the call without an error.
        Invoke("PlayMainSceneMusic", 4.0f);
        base.CutsceneFinished();
    }

    public override void BeginTask(Task task, bool useRandomHappo = false)
    {
        base.BeginTask(task, useRandomHappo);

        // The menu music stops for the pie task and the payoff only. The decoration task keeps it
        // playing.
        if (task == pieTask || task == payoff)
        {
            StopMainSceneMusic();
        }
    }

    /// <summary>
    /// With instant set, the clip is moved to its last frame before Play, so the wheel appears in
    /// its final pose with no sound.
    /// </summary>
    public void PlayStageWheelPopupAnimation(bool instant = false)
    {
        if (instant == false)
        {
            wheelPopupAnimation.Play();
            // The sound is created at the wheel and parented to it, so it follows the wheel in 3D
            // space.
            AudioObject audioObject = AudioController.Play("performance_wheel_appear", wheelPopupAnimation.transform.position, wheelPopupAnimation.transform);
            AudioSource audioSource = audioObject.GetComponent<AudioSource>();
            audioSource.minDistance = 5.0f;
            audioSource.maxDistance = 10.0f;
            // Fully 3D with linear rolloff: full volume within 5 units of the listener, fading to
            // silence at 10.
            audioSource.spatialBlend = 1.0f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }
        else
        {
            // Assumes the Animation component holds a clip named "WheelPopup".
            wheelPopupAnimation["WheelPopup"].normalizedTime = 1.0f;
            wheelPopupAnimation.Play();
        }
    }

    public void HideStageWheelPopup()
    {
        wheelPopupAnimation.Play();
        // Sample applies the pose for the current time in this frame, and Stop then halts
        // playback.
        wheelPopupAnimation.Sample();
        wheelPopupAnimation.Stop();
    }

    public override void PlayExitCutscene()
    {
        // The exit shot starts from this fixed camera position. The tween further down moves the
        // camera from here.
        mainCamera.transform.position = new Vector3(0f, 1.25f, -4.5f);
        mainCamera.gameObject.SetActive(true);

        // Cast directly, so the payoff must be a PerformancePayoff or this line throws.
        PerformancePayoff payoffController = (PerformancePayoff)payoff;
        payoffController.Disable();
        payoffController.gameObject.SetActive(false);
        payoffController.taskHappoPrefabController.gameObject.SetActive(false);
        payoffController.decorationWheel.Reset();
        payoffController.faceCreamSplat.gameObject.SetActive(false);

        cameraCanvasScroller.SetUserInputEnabled(false);

        // Read after the payoff's happo is hidden. The type is still used to pick which stage
        // happo gets the cream.
        HappoType happoType = payoffController.taskHappoPrefabController.GetCurrentHappoType();

        // Happo 0 goes to x = -1, happo 1 to x = 0, and every later one to x = 1. Each happo's y
        // is set to 0 and its z is kept.
        for (int i = 0; i < happos.Length; i++)
        {
            Happo happo = happos[i];

            Vector3 targetHappoPos = happo.transform.localPosition;

            if (i == 0)
            {
                targetHappoPos.x = -1.0f;
            }
            else if (i == 1)
            {
                targetHappoPos.x = 0f;
            }
            else
            {
                targetHappoPos.x = 1.0f;
            }

            targetHappoPos.y = 0f;

            happo.transform.localPosition = targetHappoPos;
            happo.gameObject.SetActive(true);

            // When more than one happo matches, the splat is re-parented each time and ends up on
            // the last match.
            if (happo.happoPrefabController.GetCurrentHappoType() == happoType)
            {
                // The splat is attached to the "Head_M" bone at a fixed local offset and rotation,
                // so it moves with the head during the bow.
                Transform head = MPUtilities.FindDeepChild(happo.transform, "Head_M");
                payoffController.faceCreamSplat.transform.parent = head;
                payoffController.faceCreamSplat.transform.localPosition = new Vector3(-0.270f, -0.389f, -0.004f);
                payoffController.faceCreamSplat.transform.localEulerAngles = new Vector3(-30, -90, 0);
                payoffController.faceCreamSplat.gameObject.SetActive(true);
            }

            Animator animator = happo.happoPrefabController.GetAnimator();
            // The controller from the inspector must provide the "bow" trigger used by
            // PlayHappoBows.
            animator.runtimeAnimatorController = payoffHappoAnimatorController;

            Invoke("PlayHappoBows", 2.5f);
        }

        // After a 1 s delay the camera eases from (0, 1.25, -4.5) to (0, 1.75, -6.5) over 4.5 s,
        // so it finishes 5.5 s in, matching exitTimer below.
        Pixelplacement.Tween.LocalPosition(mainCamera.transform, new Vector3(0f, 1.75f, -6.5f), 4.5f, 1f, Pixelplacement.Tween.EaseOut);

        exitTimer = 5.5f;

        AudioController.Play("music_comedy_ending");

        base.PlayExitCutscene();
    }

    /// <summary>
    /// Fires the "bow" trigger on every happo in one pass, so they bow together.
    /// </summary>
    private void PlayHappoBows()
    {
        for (int i = 0; i < happos.Length; i++)
        {
            Animator animator = happos[i].happoPrefabController.GetAnimator();
            animator.SetTrigger("bow");
        }
    }

    public override void PlayMainSceneMusic()
    {
        AudioObject audioObject = AudioController.Play("music_menu_03");
        audioObject.transform.parent = this.transform;
        AudioSource audioSource = audioObject.GetComponent<AudioSource>();
        // Spatial blend 0 makes the track 2D: same volume wherever the listener is.
        audioSource.spatialBlend = 0.0f;
    }

    public override void StopMainSceneMusic()
    {
        if (AudioController.IsPlaying("music_menu_03"))
        {
            AudioController.Stop("music_menu_03", 0.5f);
        }
    }

    public override void BackButtonPressed()
    {
        // Stops the intro music with a 0.5 s fade, so it doesn't carry on after leaving during the
        // cutscene.
        if (AudioController.IsPlaying("music_beach"))
        {
            AudioController.Stop("music_beach", 0.5f);
        }

        base.BackButtonPressed();
    }
}
