/*
 * Drives the rocket scene as a GameScreen. The intro cutscene plays once per app run unless
 * skipped, and the epic sting is handed over to the menu music when it ends. When all tasks are
 * complete, the camera scrolls to the centre and input and the picker stay off until the rocket
 * door has tweened open. The payoff is a chain of tween callbacks. The door closes while each
 * happo turns backwards after its own random delay, the task happo rises, and then the engine
 * fires, the camera shakes, the support tips and the rocket climbs while the happos wave. The exit
 * cutscene shows its root object and swaps in the superhero sting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class RocketScreen : GameScreen
{
    //Object Reference Variables
    public GameObject launchRocket;
    public GameObject animatedRocketDoor;
    public GameObject animatedRocketSupport;
    public ParticleSystem rocketEnginePS;
    public CameraShake cameraShake;
    public GameObject rocketExitCutsceneRoot;

    float moveCameraToMiddleTimer;
    /// <summary>
    /// Static, so it survives reloading the scene. Later visits in the same run skip straight to
    /// the menu music.
    /// </summary>
    static bool seenCutscene = false;

    /*MONOBEHAVIOUR METHODS*/
    protected override void Awake()
    {
        base.Awake();
    }



    protected override void Start()
    {
        base.Start();
        if (cutsceneController != null && !seenCutscene && !GameConfig.skipCutscene)
        {
            StartCutscene();
        }
        else
        {
            DisableCutscene();
            PlayMainSceneMusic();
        }

        // The payoff object stays hidden until StartCameraTransition runs in the Payoff state.
        payoff.gameObject.SetActive(false);
    }



    protected override void StartCutscene()
    {
        base.StartCutscene();
        seenCutscene = true;

        // Set to a spatial blend of 0 below, so the sting plays as 2D sound.
        AudioObject musicAudioObject = AudioController.Play("music_epic_sting");
        if (musicAudioObject != null)
        {
            musicAudioObject.transform.parent = transform;
            AudioSource audioSource = musicAudioObject.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0;
        }
    }



    protected override void CutsceneFinished()
    {
        base.CutsceneFinished();

        // The sting fades over 1 s and the menu music is invoked 1 s later, so the two do not
        // overlap.
        if (AudioController.IsPlaying("music_epic_sting"))
            AudioController.Stop("music_epic_sting", 1);
        Invoke("PlayMainSceneMusic", 1);
    }


    public override void PlayMainSceneMusic()
    {
        AudioObject musicAudioObject = AudioController.Play("music_menu_03");
        if (musicAudioObject != null)
        {
            musicAudioObject.transform.parent = transform;
        }
    }


    public override void StopMainSceneMusic()
    {
        AudioController.Stop("music_menu_03", 0.5f);
    }


    protected override void SetupHapposForScene()
    {
        base.SetupHapposForScene();
    }



    public override void EndTask(Task task)
    {
        base.EndTask(task);
    }



    protected override void AllTasksComplete()
    {
        base.AllTasksComplete();
        // Input and the picker are disabled here and re-enabled only by DoorAnimatedOpenComplete,
        // so the player cannot act while the door opens.
        cameraCanvasScroller.PlayMoveToHorizonalPos(0, 1f, 0);
        cameraCanvasScroller.SetUserInputEnabled(false);
        picker.enabled = false;
        OpenDoor();
    }


    void OpenDoor()
    {
        // Rotates the door to x 35 over 3 s after a 0.5 s delay, calling DoorAnimatedOpenComplete
        // when finished.
        Tween.LocalRotation(animatedRocketDoor.transform, new Vector3(35, 0, 0), 3, 0.5f, Tween.EaseInOutStrong, Tween.LoopType.None, null, DoorAnimatedOpenComplete);
        AudioController.Play("rocket_door_open", 1, 0.75f, 0);
    }

    void DoorAnimatedOpenComplete()
    {
        cameraCanvasScroller.SetUserInputEnabled(true);
        picker.enabled = true;
        //The door is fully opened at this point.
    }


    protected override void StartCameraTransition(Camera newCamera)
    {
        // Only in the Payoff state is the payoff object shown and the menu music stopped before
        // the base class switches cameras.
        if (gameState == GameState.Payoff)
        {
            payoff.gameObject.SetActive(true);
            StopMainSceneMusic();
        }

        base.StartCameraTransition(newCamera);
    }

    public override void PayoffStarted()
    {
        base.PayoffStarted();

        payoff.taskHappoPrefabController.GetComponent<BoneLookAt>().SetLookAtTarget(mainCamera.transform, 0f);

        CloseDoor();
    }


    void CloseDoor()
    {
        // Completion chain: the door close ends in MoveUpRocketHappo, and that tween ends in
        // PlayRocketTakeOff.
        Tween.LocalRotation(animatedRocketDoor.transform, new Vector3(-90, 0, 0), 2.75f, 0.5f, Tween.EaseInOutStrong, Tween.LoopType.None, null, MoveUpRocketHappo);
        AudioController.Play("rocket_door_close", 1, 0.5f, 0);

        for (int i = 0; i < this.happos.Length; i++)
        {
            Happo happo = this.happos[i];
            // A separate coroutine per happo gives each one its own random 0–1 s delay, so they do
            // not all turn at once.
            StartCoroutine("SetHappoFaceBackwardsWithDelay", happo);
        }
    }


    IEnumerator SetHappoFaceBackwardsWithDelay(Happo happo)
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f)); // wait for a random seconds
        happo.StopPropInteraction(false);
        happo.StopPropLoopAnimation("prop_loop_01");
        happo.SetFaceBackwards(true);
    }


    void MoveUpRocketHappo()
    {
        // Raises the task happo to local y 2 over 0.5 s, then starts the takeoff.
        Tween.LocalPosition(payoff.taskHappoPrefabController.transform, new Vector3(0, 2, 0), 0.5f, 0, Tween.EaseOut, Tween.LoopType.None, null, PlayRocketTakeOff);
        AudioController.Play("rocket_lift_off");
    }



    void PlayRocketTakeOff()
    {
        rocketEnginePS.Play();
        cameraShake.ShakeCamera(5);

        // The support rotates 90° about world z over 2 s and the rocket rises 5 units over 5 s,
        // both after a 1 s delay. The happos start waving at 1.2 s, just after the rocket begins
        // moving.
        Tween.Rotate(animatedRocketSupport.transform, new Vector3(0, 0, 90), Space.World, 2f, 1, Tween.EaseInOutStrong, Tween.LoopType.None, null, null);
        Tween.LocalPosition(launchRocket.transform, new Vector3(0, 5, 0), 5, 1, Tween.EaseIn, Tween.LoopType.None, null, null);
        Invoke("SetHapposLookAtRocket", 1.2f);
    }


    void SetHapposLookAtRocket()
    {
        for (int i = 0; i < this.happos.Length; i++)
        {
            Happo happo = this.happos[i];
            StartCoroutine("SetHappoWaveAtRocketWithDelay", happo);
        }
    }

    IEnumerator SetHappoWaveAtRocketWithDelay(Happo happo)
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f)); // wait for a random seconds
        happo.happoPrefabController.GetAnimator().SetTrigger("rocket_wave_180");
    }

    protected override void Update()
    {
        base.Update();

        switch (gameState)
        {
            case GameState.Task:
                break;

            case GameState.PrePayoff:
                if (moveCameraToMiddleTimer > 0)
                {
                    moveCameraToMiddleTimer -= Time.deltaTime;
                    if (moveCameraToMiddleTimer <= 0)
                        cameraCanvasScroller.PlayMoveToHorizonalPos(0, 1f, 0, null, null, MoveCameraToCentreComplete);
                }
                break;

            case GameState.Payoff:
                break;

            default:
                break;
        }
    }

    void MoveCameraToCentreComplete()
    {
        cameraCanvasScroller.SetUserInputEnabled(true);
    }

    public override void PlayExitCutscene()
    {
        base.PlayExitCutscene();

        rocketExitCutsceneRoot.SetActive(true);
        payoff.gameObject.SetActive(false);

        exitTimer = 4;

        // Space music and ambience are faded only if they are playing, before the superhero sting
        // starts as 2D sound.
        if (AudioController.IsPlaying("music_space"))
            AudioController.Stop("music_space", 0.5f);
        if (AudioController.IsPlaying("rocket_space_ambience"))
            AudioController.Stop("rocket_space_ambience", 0.5f);

        AudioObject musicAudioObject = AudioController.Play("music_superhero_sting");
        if (musicAudioObject != null)
        {
            AudioSource audioSource = musicAudioObject.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0;
        }
    }


    public override void BackButtonPressed()
    {
        // The intro sting is faded before leaving, in case the back button is pressed during the
        // cutscene.
        if (AudioController.IsPlaying("music_epic_sting"))
            AudioController.Stop("music_epic_sting", 0.5f);

        base.BackButtonPressed();
    }
}
