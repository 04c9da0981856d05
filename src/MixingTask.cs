/*
 * Runs a pouring puzzle. `Enable` clears the beakers and result sections, picks three of four
 * chart patterns as the target order, and swaps the music. Tapping an enabled, full beaker empties
 * it and scrolls its pipe texture from 0 to 0.5, then from 0.5 to 1. At the halfway point the
 * beaker's liquid goes into the next tube section. Each pour is checked against the target at the
 * same position: a mismatch schedules smoke and a `Reset` one second later, while a full correct
 * run disables the beakers, plays stings and auto-completes. `isAnimating` blocks new taps until
 * the second pipe tween finishes, so pours never overlap.
 */
using UnityEngine;
using Pixelplacement;

public class MixingTask : Task
{
    public MixingResultLiquidSection[] resultLiquidSections;
    public MixingBeaker[] beakers;
    public Renderer[] pipeLiquidRenderers;
    public ParticleSystem smokePS;
    public ParticleSystem liquidPS;
    public Transform[] chartPatternImages;

    // Patterns
    private int[] targetIndices;
    /// <summary>
    /// Holds the `beaker.index` poured into each section; `testTubeIndex` is the next section to be
    /// filled.
    /// </summary>
    private int[] testTubeIndices;
    private int testTubeIndex;

    // Pipe Liquid Animation
    private Material animatingPipeMaterial;
    /// <summary>
    /// Shared by the pipe tween callbacks so they know which pipe material and beaker the current
    /// pour belongs to.
    /// </summary>
    private int animatingBeakerIndex;
    private bool isAnimating;

    protected override void Awake()
    {
        base.Awake();

        // One slot per result section; `IsTestTubeCorrect` compares these slots position by
        // position with `targetIndices`.
        testTubeIndices = new int[resultLiquidSections.Length];
        Reset();
    }

    public override void Enable()
    {
        base.Enable();

        Reset();
        // `Reset` runs first so beakers are re-enabled and sections emptied before a new target
        // order is shown.
        RandomiseTargetPatterns();

        liquidPS.Stop();
        liquidPS.Clear();

        parentGame.StopMainSceneMusic();
        // Delayed by 0.5 s; `Disable` checks `IsInvoking("PlayTaskMusic")` so leaving within that
        // window cancels it.
        Invoke("PlayTaskMusic", 0.5f);
    }

    public override void Disable()
    {
        base.Disable();

        SetBeakersEnabled(false);

        // Left before the mix was solved: the delayed task music is cancelled, or stopped, and the
        // main scene music resumed.
        if (exitTimer <= 0f && (IsInvoking("PlayTaskMusic") || AudioController.IsPlaying("music_menu_02")))
        {
            CancelInvoke("PlayTaskMusic");
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
        }
    }

    private void PlayTaskMusic()
    {
        AudioObject ao = AudioController.Play("music_menu_02");

        if (ao != null)
        {
            AudioSource audioSource = ao.GetComponent<AudioSource>();
            // Spatial blend 0 plays the music as 2D, with no distance falloff from the audio
            // object's position.
            audioSource.spatialBlend = 0.0f;
        }
            
    }

    private void StopTaskMusic()
    {
        if(AudioController.IsPlaying("music_menu_02"))
        {
            AudioController.Stop("music_menu_02", 0.2f);
        }
    }

    private void RandomiseTargetPatterns()
    {
        // Shuffle image indices
        int[] imageIndices = new int[] { 0, 1, 2, 3 };
        // After shuffling, the first three entries become the target order and the fourth is the
        // pattern left out.
        MPUtilities.Shuffle(imageIndices);

        targetIndices = new int[3];
        System.Array.Copy(imageIndices, targetIndices, 3);

        // The first target is placed lowest (y -1.01), the second in the middle (y -0.1) and the
        // third highest (y 0.8).
        chartPatternImages[targetIndices[0]].localPosition = new Vector3(0.0f, -1.01f, -0.02f);
        chartPatternImages[targetIndices[0]].gameObject.SetActive(true);

        chartPatternImages[targetIndices[1]].localPosition = new Vector3(0.0f, -0.1f, -0.02f);
        chartPatternImages[targetIndices[1]].gameObject.SetActive(true);

        chartPatternImages[targetIndices[2]].localPosition = new Vector3(0.0f, 0.8f, -0.02f);
        chartPatternImages[targetIndices[2]].gameObject.SetActive(true);

        int totalSum = 0;
        int index = 0;
        for (int i = 0; i < targetIndices.Length; i++)
        {
            totalSum += targetIndices[i];
        }

        // Indices 0 to 3 sum to 6, so 6 minus the three chosen gives the unused one. For example,
        // targets 2, 0, 3 sum to 5, so image 1 is hidden.
        int desiredSum = 6;
        index = desiredSum - totalSum;

        chartPatternImages[index].gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        ProcessInput();
    }

    private void ProcessInput()
    {
        Vector2 touch = MPInput.GetTouchEnded();

        // A zero vector from `GetTouchEnded` is treated as no touch ending this frame; taps during
        // a pour are ignored.
        if (isAnimating == false && touch != Vector2.zero)
        {
            for(int i = 0; i < beakers.Length; i++)
            {
                MixingBeaker beaker = beakers[i];
                if(MPInput.TouchingGameObject(touch, taskCamera, beaker.gameObject, true))
                {
                    BeakerTapped(i);
                }
            }
        }
    }

    private void BeakerTapped(int index)
    {
        MixingBeaker beaker = beakers[index];
        // `Reset` and a finished run toggle `beaker.enabled`, so taps on beakers outside a round,
        // or on already emptied ones, start no pour.
        if(beaker.enabled && beaker.IsFull())
        {
            PlayLiquidFlow(index);
        }

        // The hand helper is hidden on any tap that hits a beaker, even if no pour starts.
        HideHandHelper(false);
    }

    private void PlayLiquidFlow(int beakerIndex)
    {
        animatingBeakerIndex = beakerIndex;
        MixingBeaker beaker = beakers[animatingBeakerIndex];
        if(beaker != null)
        {
            beaker.EmptyLiquid(0.75f);
        }

        animatingPipeMaterial = pipeLiquidRenderers[animatingBeakerIndex].material;

        // First half of the pipe animation: the texture offset moves 0 to 0.5 over 0.75 s while
        // the beaker empties over the same 0.75 s.
        Tween.Value(0.0f, 0.5f, PipeLiquidFillUpdate, 0.75f, 0.0f, null, Tween.LoopType.None, null, HalfPipeLiquidFlowComplete);
        isAnimating = true;

        string beakerSFXName = "science_tube_liquid_green";
        // The sound is chosen by array position; any index above 3 keeps the green default.
        switch (beakerIndex)
        {
            case 0:
                beakerSFXName = "science_tube_liquid_green";
                break;
            case 1:
                beakerSFXName = "science_tube_liquid_blue";
                break;
            case 2:
                beakerSFXName = "science_tube_liquid_red";
                break;
            case 3:
                beakerSFXName = "science_tube_liquid_yellow";
                break;
        }

        AudioController.Play(beakerSFXName);
    }

    private void PipeLiquidFillUpdate(float value)
    {
        if(animatingPipeMaterial != null)
        {
            animatingPipeMaterial.SetTextureOffset("_MainTex", new Vector2(value, 0.0f));
        }
    }

    private void HalfPipeLiquidFlowComplete()
    {
        // The second half starts right away, and the tube section fills (also 0.75 s) while the
        // pipe finishes scrolling.
        Tween.Value(0.5f, 1.0f, PipeLiquidFillUpdate, 0.75f, 0.0f, null, Tween.LoopType.None, null, PipeLiquidFlowComplete);

        MixingBeaker beaker = beakers[animatingBeakerIndex];
        AddBeakerLiquidToTestTube(beaker);
    }

    private void PipeLiquidFlowComplete()
    {
        isAnimating = false;
    }

    private void AddBeakerLiquidToTestTube(MixingBeaker beaker)
    {
        // Stores the beaker's own `index` field, not its array position; this is what gets matched
        // against `targetIndices`.
        testTubeIndices[testTubeIndex] = beaker.index;

        resultLiquidSections[testTubeIndex].FillLiquid(beaker.GetLiquidTexture(), beaker.GetLiquidColour(), 0.75f);
        // A wrong pour is caught immediately: `testTubeIndex` is not advanced, and the scheduled
        // `Reset` sets it back to 0.
        if(testTubeIndices[testTubeIndex] != targetIndices[testTubeIndex])
        {
            WrongComboEntered();
        }
        else
        {
            testTubeIndex++;
            // After the last section the index wraps to 0 and the beakers are disabled, so no
            // further pour starts until a `Reset`.
            if(testTubeIndex >= resultLiquidSections.Length)
            {
                testTubeIndex = 0;
                SetBeakersEnabled(false);
                // Checks every position again; reaching here needs each earlier pour to have
                // matched at its own step.
                if(IsTestTubeCorrect())
                {
                    StopTaskMusic();
                    // Disable has resumed it if the player left during the last pour.
                    if (enabled)
                    {
                        parentGame.PlayMainSceneMusic();
                    }
                    AudioController.Play("music_big_sting");
                    AutoCompleteGame(2.0f);
                    liquidPS.Play();
                    taskHappoPrefabController.GetAnimator().SetTrigger("cheer");
                }
                else
                {
                    WrongComboEntered();
                }
            }
            else
            {
                taskHappoPrefabController.GetAnimator().SetTrigger("thumbs_up");
            }
        }
    }

    private void SetBeakersEnabled(bool state)
    {
        for(int i = 0; i < beakers.Length; i++)
        {
            beakers[i].enabled = state;
        }
    }

    private bool IsTestTubeCorrect()
    {
        for(int i = 0; i < testTubeIndices.Length; i++)
        {
            if(testTubeIndices[i] != targetIndices[i])
            {
                return false;
            }
        }

        return true;
    }

    public override void Complete()
    {
        base.Complete();

        for (int i = 0; i < resultLiquidSections.Length; i++)
        {
            // Every section is pushed past its full level for the end state.
            resultLiquidSections[i].SetFillLevelForEndGame();
        }
    }

    private void WrongComboEntered()
    {
        Invoke("PlaySmokePS", 1.0f);
        // Both run after the same one-second delay; `Reset` re-enables the beakers, zeroes
        // `testTubeIndex` and empties every section.
        Invoke("Reset", 1.0f);
    }

    private void PlaySmokePS()
    {
        smokePS.Play();

        AudioObject puffSFX = AudioController.Play("science_beaker_puff");
        if (puffSFX != null)
        {
            AudioSource audioSource = puffSFX.GetComponent<AudioSource>();
            // The puff is 3D with linear rolloff between 5 and 9 units, while the wrong-mix sound
            // plays as 2D.
            audioSource.minDistance = 5.0f;
            audioSource.maxDistance = 9.0f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.spatialBlend = 1.0f;
        }
            
        AudioObject wrongMixSFX = AudioController.Play("science_beaker_wrong_mix");
        if (wrongMixSFX != null)
        {
            AudioSource audioSource = wrongMixSFX.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0.0f;
        }
    }

    /// <summary>
    /// Runs from `Awake`, from `Enable`, by name from `WrongComboEntered`, and from the inspector's
    /// context menu.
    /// </summary>
    [ContextMenu("ClearTestTube")]
    private void Reset()
    {
        SetBeakersEnabled(true);

        testTubeIndex = 0;

        for(int i = 0; i < beakers.Length; i++)
        {
            beakers[i].Reset();
        }

        for (int i = 0; i < resultLiquidSections.Length; i++)
        {
            resultLiquidSections[i].Reset();
        }
    }
}
