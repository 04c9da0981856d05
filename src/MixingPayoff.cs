/*
 * Runs the mixing payoff through three states. Setup dresses the task happo in the missing happo's
 * outfit and rolls in the trolley. While pouring, Update pins the pour splines to the middle
 * container and sets its fill and colour from how much the two side containers have poured. Once
 * the average reaches 0.75, SwitchToTiltingMode follows 1.5 seconds later and hands over to the
 * tilt container. TiltingModeComplete reports the payoff as done, then timed Invoke calls set up
 * the explosion, play it, zoom out and return to the main menu.
 */
using UnityEngine;
using Pixelplacement;

public class MixingPayoff : Payoff
{
    public ScienceTrolleyAnimation trolleyAnimation;
    public MoveToPourContainer leftContainer;
    public MoveToPourContainer rightContainer;
    public MixingContainer middleContainer;
    public GameObject[] liquidSplineEndAnchors;
    public GameObject[] liquidSplineEndTangents;
    public BoneLookAt happoBoneLookAt;
    public TiltToRotateContainer tiltToRotateContainer;
    public Color finalLiquidColour;
    public ParticleSystem explosionPS;
    public Animator frankieHappoAnimator;
    public Material happoSplatMaterial;

    /// <summary>
    /// Set once, so the delayed switch is scheduled only once; Update keeps running the pour step
    /// during the 1.5-second wait.
    /// </summary>
    private bool pouringComplete;

    private enum State
    {
        PouringLiquid,
        TiltingLiquid,
        Explosion
    }
    /// <summary>
    /// Starts as PouringLiquid, the first enum value.
    /// </summary>
    private State currentState;

    public override void Setup()
    {
        base.Setup();

        HappoType missingHappo = parentGame.GetMissingHappoType();
        taskHappoPrefabController.SetOutfit(missingHappo);
        taskHappoPrefabController.gameObject.SetActive(true);

        MoveInTrolley();

        attractAnimator.enabled = true;
        tapCollider.enabled = true;
    }

    private void MoveInTrolley()
    {
        trolleyAnimation.gameObject.SetActive(true);
        trolleyAnimation.PlayMoveInTrolley();
    }

    public override void Enable()
    {
        base.Enable();

        ShowContainers(true);
    }

    public override void Disable()
    {
        base.Disable();

        ShowContainers(false);
        tiltToRotateContainer.gameObject.SetActive(false);
        trolleyAnimation.gameObject.SetActive(false);
        tapCollider.enabled = false;
    }

    protected override void Update()
    {
        base.Update();

        if (currentState == State.PouringLiquid)
        {
            UpdateLiquidSplineEndPositions();
            UpdateMiddleContainerFillAndColour();
        }
    }

    private void UpdateLiquidSplineEndPositions()
    {
        for (int i = 0; i < liquidSplineEndAnchors.Length; i++)
        {
            // Spline ends sit 0.25 below the container's centre and their tangents 0.25 above it.
            liquidSplineEndAnchors[i].transform.position = middleContainer.transform.position - new Vector3(0.0f, 0.25f, 0.0f);
        }

        for (int j = 0; j < liquidSplineEndTangents.Length; j++)
        {
            liquidSplineEndTangents[j].transform.position = middleContainer.transform.position + new Vector3(0.0f, 0.25f, 0.0f);
        }
    }

    private void UpdateMiddleContainerFillAndColour()
    {
        // Each side's fill ratio is inverted into the amount it has poured. For example, left at
        // 0.2 and right at 0.5 give 0.8 and 0.5, an average of 0.65, and a colour weight of 0.5 /
        // 1.3, about 0.38, toward the right colour.
        float leftRatio = 1f - leftContainer.GetFillRatio();
        float rightRatio = 1f - rightContainer.GetFillRatio();
        float averageRatio = 0.5f * (leftRatio + rightRatio);
        middleContainer.SetFillRatio(averageRatio);

        // The colour leans toward whichever side has poured more. Before either side pours, both
        // ratios are 0 and the colour is an even mix.
        float weightedRatio = (leftRatio + rightRatio) > 0f ? rightRatio / (leftRatio + rightRatio) : 0.5f;
        Color resultColour = Colorx.Slerp(leftContainer.liquidColour, rightContainer.liquidColour, weightedRatio);
        middleContainer.SetColour(resultColour);

        if (!pouringComplete && averageRatio >= 0.75f)
        {
            // Reached at an average of 0.75, for instance when both sides are down to a fill ratio
            // of 0.25.
            PouringComplete();
        }
    }

    private void ShowContainers(bool show)
    {
        leftContainer.gameObject.SetActive(show);
        rightContainer.gameObject.SetActive(show);
        middleContainer.gameObject.SetActive(show);
    }

    public void SetHappoLookAt(Transform lookAt)
    {
        happoBoneLookAt.SetLookAtTarget(lookAt, 0f);
    }

    private void PouringComplete()
    {
        pouringComplete = true;
        // NextButtonPressed cancels this pending call when it switches early.
        Invoke("SwitchToTiltingMode", 1.5f);
    }

    private void SwitchToTiltingMode()
    {
        currentState = State.TiltingLiquid;

        tiltToRotateContainer.Setup(middleContainer.GetColour());
        tiltToRotateContainer.gameObject.SetActive(true);
        // The task camera stays off until SetupHappoExplosion turns it back on.
        taskCamera.gameObject.SetActive(false);

        leftContainer.StopLiquidPS();
        leftContainer.gameObject.SetActive(false);

        rightContainer.StopLiquidPS();
        rightContainer.gameObject.SetActive(false);

        if (AudioController.IsPlaying("science_pour_liquid_bubbles"))
        {
            AudioController.Stop("science_pour_liquid_bubbles", 0.25f);
        }
        if (AudioController.IsPlaying("science_pour_liquid_fizz"))
        {
            AudioController.Stop("science_pour_liquid_fizz", 0.25f);
        }
        parentGame.StopMainSceneMusic();
    }

    public void TiltingModeComplete()
    {
        currentState = State.Explosion;
        Invoke("SetupHappoExplosion", 1.5f);
        // The parent game is told at once; the explosion sequence follows on timers.
        parentGame.PayoffCompleted();
    }

    public void SetupHappoExplosion()
    {
        taskCamera.gameObject.SetActive(true);

        tiltToRotateContainer.gameObject.SetActive(false);

        leftContainer.gameObject.SetActive(false);
        rightContainer.gameObject.SetActive(false);

        middleContainer.SetColour(finalLiquidColour);

        Vector3 attractAnimatorPos = attractAnimator.transform.position;
        attractAnimatorPos.z -= 0.25f;
        attractAnimator.transform.position = attractAnimatorPos;

        SetHappoLookAt(null);

        // From here the explosion plays after 0.75 seconds; the zoom starts 1 second and the exit
        // 4 seconds after the explosion.
        Invoke("PlayExplosion", 0.75f);
    }

    private void PlayExplosion()
    {
        if (explosionPS != null)
        {
            explosionPS.Play();
        }

        AudioObject beakerExplodeObject = AudioController.Play("science_beaker_explode");
        if (beakerExplodeObject != null)
        {
            AudioSource sfxExplodeSource = beakerExplodeObject.GetComponent<AudioSource>();
            sfxExplodeSource.spatialBlend = 0f;
        }

        middleContainer.gameObject.SetActive(false);

        // Frankie covers himself in liquid, everone else is splattered
        if (taskHappoPrefabController.GetCurrentHappoType() == HappoType.Doc)
        {
            // A Doc happo is hidden and a separate animator plays the reaction in place of the
            // splat.
            taskHappoPrefabController.gameObject.SetActive(false);
            frankieHappoAnimator.gameObject.SetActive(true);
            frankieHappoAnimator.SetTrigger("examine_self");
        }
        else
        {
            Renderer happoBodyRenderer = taskHappoPrefabController.GetBodyRenderer();
            if (happoBodyRenderer != null)
            {
                Material[] materials = happoBodyRenderer.materials;
                // The body's materials are copied across in order and the splat material is
                // appended as one extra slot at the end.
                Material[] newMaterials = new Material[materials.Length + 1];
                for (int i = 0; i < newMaterials.Length; i++)
                {
                    if (i < newMaterials.Length - 1)
                    {
                        newMaterials[i] = materials[i];
                    }
                    else
                    {
                        newMaterials[i] = happoSplatMaterial;
                    }
                }
                happoBodyRenderer.materials = newMaterials;
            }

            // Happo react
            taskHappoPrefabController.GetAnimator().SetTrigger("examine_self");
        }

        Invoke("ZoomCameraOut", 1.0f);
        Invoke("ExitPayoff", 4f);
    }

    private void ZoomCameraOut()
    {
        Tween.LocalPosition(taskCamera.transform, new Vector3(0f, 1.4f, -3f), 3f, 0f, Tween.EaseOut);
    }

    private void ExitPayoff()
    {
        parentGame.ReturnToMainMenu();
    }

    public override void NextButtonPressed()
    {
        base.NextButtonPressed();
        // While pouring, the pending switch is cancelled and the switch happens at once; while
        // tilting, the tilt completes at once; in the explosion state only the button is hidden.
        switch (currentState)
        {
            case State.PouringLiquid:
                CancelInvoke("SwitchToTiltingMode");
                SwitchToTiltingMode();
                break;
            case State.TiltingLiquid:
                TiltingModeComplete();
                break;
        }

        // Disable next button
        parentGame.nextButton.gameObject.SetActive(false);
    }
}
