/*
 * Two-phase pie task. First the player shakes a whipped-cream can, by tapping it or moving the
 * device, until the can reports its threshold. After a 1.5 second delay, the camera then looks
 * straight down on each pie in turn for decorating. The next button jumps from shaking straight to
 * decorating; during decorating it tweens the camera to the next pie, which becomes the active one
 * only when the move ends. On the last pie, the next button gives way to the complete button.
 * Enable resets every pie and starts shaking, and Disable cancels any pending start and leaves
 * every pie visible but disabled.
 */
using Pixelplacement;
using UnityEngine;

public class MakePieTask : Task
{
    public GameObject table;
    public ShakeCreamCan shakeCreamCan;
    public GameObject whippedCreamCanRoot;
    public GameObject shakeCanBackground;

    public PieFilling[] pies;
    public GameObject completeButton;

    /// <summary>
    /// Index into pies of the pie being decorated; NextButtonPressed advances it.
    /// </summary>
    private int currentPieIndex;

    private const int MaxShakesPerSecond = 20;

    public enum PieTaskState
    {
        ShakeCan,
        DecoratePies
    }
    public PieTaskState currentState;

    protected override void Awake()
    {
        for (int i = 0; i < pies.Length; i++)
        {
            // Each pie gets a back reference to this task and stays hidden until decorating
            // starts.
            pies[i].Init(this);
            pies[i].gameObject.SetActive(false);
        }
    }

    public override void Enable()
    {
        base.Enable();

        for (int i = 0; i < pies.Length; i++)
        {
            pies[i].Reset();
        }
        attractAnimator.gameObject.SetActive(false);
        table.SetActive(true);
        // Finishing is left to the complete button that CamMoveComplete shows on the last pie.
        showCompleteButton = false;
        StartCanShaking();

        var audioObject = AudioController.Play("music_menu_02");
        if (audioObject != null)
        {
            var audioSource = audioObject.GetComponent<AudioSource>();
            // A spatialBlend of 0 makes the music fully 2D, so its volume does not depend on the
            // listener's position.
            audioSource.spatialBlend = 0.0f;
        }
    }

    public override void Disable()
    {
        base.Disable();
        // Stops a delayed start queued by CanShakingReachedThreshold from running after the task
        // is switched off.
        CancelInvoke("StartPieDecorating");

        for (int i = 0; i < pies.Length; i++)
        {
            var pie = pies[i];
            pie.enabled = false;
            pie.gameObject.SetActive(true);
            pie.ShowAndEnableCherries(true, false);
            pie.StopCreamSprayLoopSFX();
        }

        whippedCreamCanRoot.SetActive(false);
        attractAnimator.gameObject.SetActive(true);
        table.SetActive(false);
    }

    private void StartCanShaking()
    {
        shakeCanBackground.SetActive(true);
        whippedCreamCanRoot.SetActive(true);
        shakeCreamCan.Reset();
        shakeCreamCan.Tapped();

        //Set so we can see the whole shaking area
        taskCamera.transform.localPosition = new Vector3(-5.85f, 1.5f, 2.25f);
        taskCamera.transform.localEulerAngles = Vector3.zero;

        parentGame.nextButton.gameObject.SetActive(false);
        currentState = PieTaskState.ShakeCan;

        var audioObject = AudioController.Play("music_timpani_roll_loop");
        if (audioObject != null)
        {
            audioObject.FadeIn(2.5f);
        }
    }

    public void CanShakingReachedThreshold()
    {
        // Invoke and CancelInvoke find the method by this name string, so both strings must match
        // StartPieDecorating.
        Invoke("StartPieDecorating", 1.5f);

        AudioController.Stop("music_timpani_roll_loop", 0.5f);
        AudioController.Play("music_snare_resolution_sting");
    }

    private void StartPieDecorating()
    {
        shakeCanBackground.SetActive(false);
        whippedCreamCanRoot.SetActive(false);
        currentPieIndex = 0;
        SetActivePie(currentPieIndex);

        // Puts the camera 1.1 units up, directly above the first pie, pitched 90 degrees to look
        // straight down.
        taskCamera.transform.position = new Vector3(pies[currentPieIndex].transform.position.x, 1.1f, pies[currentPieIndex].transform.position.z);
        taskCamera.transform.localEulerAngles = new Vector3(90, 0, 0);

        parentGame.nextButton.gameObject.SetActive(true);

        handHelper.Show(false);
        currentState = PieTaskState.DecoratePies;
    }

    public override void NextButtonPressed()
    {
        base.NextButtonPressed();

        // Hidden on every press, so repeated presses cannot start a second move; CamMoveComplete
        // shows a button again.
        parentGame.nextButton.gameObject.SetActive(false);
        if (currentState == PieTaskState.ShakeCan)
        {
            StartPieDecorating();
        }
        else if (currentState == PieTaskState.DecoratePies)
        {
            var currentPie = pies[currentPieIndex];
            currentPie.StopCreamSprayLoopSFX();

            currentPieIndex += 1;
            var nextPie = pies[currentPieIndex];
            // The next pie is made visible before the pan so it can be seen during the move;
            // SetActivePie later makes it the only enabled pie.
            nextPie.gameObject.SetActive(true);
            nextPie.ShowAndEnableCherries(true, false);

            var nextPos = pies[currentPieIndex].transform.position;
            // Only x and z follow the next pie, so the camera keeps its height and downward pitch.
            var nextCameraPos = taskCamera.transform.position;
            nextCameraPos.x = nextPos.x;
            nextCameraPos.z = nextPos.z;

            Tween.Position(taskCamera.transform, nextCameraPos, 0.75f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, CamMoveComplete);

            AudioController.Play("performance_pie_scroll");
        }
    }

    protected override void Update()
    {
        base.Update();
        if (currentState == PieTaskState.ShakeCan)
        {
            var touchEnd = MPInput.GetTouchEnded();
            // A release on the can or an accelerometer reading over its threshold each counts as
            // one shake.
            if ((touchEnd != Vector2.zero && MPInput.TouchingGameObject(touchEnd, taskCamera, shakeCreamCan.gameObject)) || AccelerometerInput.Instance.AccelerationOverThresholdUpdate())
            {
                shakeCreamCan.Tapped();
            }
        }
    }

    private void FixedUpdate()
    {
    }

    #region Helper Functions

    private void SetActivePie(int index)
    {
        for (int i = 0; i < pies.Length; i++)
        {
            // Only the pie at index ends up active and enabled; all the others are hidden.
            bool enabled = i == index;
            var pie = pies[i];
            pie.gameObject.SetActive(enabled);
            pie.enabled = enabled;

            pie.ShowAndEnableCherries(enabled, enabled);
        }
    }

    private void CamMoveComplete()
    {
        SetActivePie(currentPieIndex);
        // With 3 pies, arriving at index 2 shows the complete button instead of next.
        if (currentPieIndex == pies.Length - 1)
        {
            parentGame.completeButton.gameObject.SetActive(true);
        }
        else
        {
            parentGame.nextButton.gameObject.SetActive(true);
        }
    }

    #endregion

    public override void End()
    {
        AudioController.Stop("music_menu_02", 0.25f);
        // Task music fades out and main scene music resumes before the sting and base.End.
        parentGame.PlayMainSceneMusic();
        AudioController.Play("music_hub_circus_sting");
        base.End();
    }
}
