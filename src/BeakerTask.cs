/*
 * Runs a puzzle in which each beaker is dragged onto its matching anchor; liquid then flows
 * through pipes from beaker to beaker and finally into the result beaker. Update moves a shared
 * holder under the touch and snaps it onto the free anchor whose index matches the held beaker. On
 * release it parents the beaker to that anchor or sends it home. Each placement calls
 * CheckForNewConnections, which may start PlayLiquidFlow; its two chained pipe tweens drain one
 * beaker, fill the next and then check the following index, so flows run one after another. The
 * last beaker's flow ends in CheckFinished.
 */
using UnityEngine;
using Pixelplacement;

public class BeakerTask : Task
{
    private const float RaycastDist = 1000f;
    /// <summary>
    /// When not snapped to an anchor, the holder sits this far along the touch ray from its origin.
    /// </summary>
    private const float HolderRayDistance = 1.9f;

    /// <summary>
    /// Parallel to anchors and pipeLiquidRenderers: beaker i belongs on anchors[i] and drains
    /// through pipeLiquidRenderers[i], and CheckForNewConnections reads beakers[i] together with
    /// anchors[i] and anchors[i + 1]. A beaker's index field must therefore match its slot.
    /// </summary>
    public BeakerBeaker[] beakers;
    public BeakerAnchor[] anchors;
    public Renderer[] pipeLiquidRenderers;
    public Transform holder;
    public BoneLookAt happoBoneLookAt;
    public BeakerBeaker resultBeaker;
    public ParticleSystem liquidPS;

    private BeakerBeaker activeBeaker;
    private Material animatingPipeMaterial;
    /// <summary>
    /// Index of the beaker whose flow is animating; the two tween callbacks read it to find the
    /// next beaker.
    /// </summary>
    private int animatingBeakerIndex;
    /// <summary>
    /// True from PlayLiquidFlow until PipeLiquidFlowComplete; while it is set, placements do not
    /// check connections themselves.
    /// </summary>
    private bool isAnimating;
    private float pulseTimer;
    private const float PulseWaitDuration = 5f;

    public override void Enable()
    {
        base.Enable();

        tapCollider.enabled = false;

        // Beakers that Disable switched off run OnEnable when they are re-enabled here, and that
        // returns their liquid to the default fill.
        SetBeakersEnabled(true);
        SetDummyBeakersActive(true);

        foreach (BeakerBeaker beaker in beakers)
        {
            // The instant reset puts every beaker at home without gliding.
            beaker.Reset(true);
        }

        foreach (BeakerAnchor anchor in anchors)
        {
            anchor.set = false;
        }

        pulseTimer = PulseWaitDuration;

        liquidPS.Stop();
        liquidPS.Clear();

        // Stop main scene music, play task music
        parentGame.StopMainSceneMusic();
        // Delayed by half a second; Disable cancels the call if the task is left before it fires.
        Invoke("PlayTaskMusic", 0.5f);
    }

    public override void Disable()
    {
        base.Disable();

        SetBeakersEnabled(false);
        SetDummyBeakersActive(false);

        tapCollider.enabled = true;

        // Left before CheckFinished: the delayed task music is cancelled, or stopped, and the main
        // scene music resumed.
        if (exitTimer <= 0f && (IsInvoking("PlayTaskMusic") || AudioController.IsPlaying("music_manic_short_loop")))
        {
            CancelInvoke("PlayTaskMusic");
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
        }
    }

    private void PlayTaskMusic()
    {
        AudioObject musicManicShortObject = AudioController.Play("music_manic_short_loop");
        if (musicManicShortObject != null)
        {
            AudioSource musicManicShortSource = musicManicShortObject.GetComponent<AudioSource>();
            musicManicShortSource.spatialBlend = 0f;
        }
    }

    private void StopTaskMusic()
    {
        if (AudioController.IsPlaying("music_manic_short_loop"))
        {
            AudioController.Stop("music_manic_short_loop", 0.2f);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Grab / drag behaviour
        Vector2 touchLocation = MPInput.GetTouchLocation();
        Ray mousePositionRay = taskCamera.ScreenPointToRay(new Vector3(touchLocation.x, touchLocation.y, 0f));

        RaycastHit outHit;

        // Drag
        if (MPInput.GetTouchBegan() || (activeBeaker != null && MPInput.GetTouched()))
        {
            // This step also runs on the frame a touch begins, even with nothing held, so the
            // holder is already under the finger when the grab below parents a beaker to it. The
            // beaker's world position is saved before the holder moves and restored afterwards, so
            // it does not jump with its parent. Its LateUpdate then eases its local position
            // toward zero, so it trails the holder instead of teleporting.
            Vector3 lastParentPosition = (activeBeaker != null) ? activeBeaker.transform.position : (holder.position);
            holder.position = mousePositionRay.origin + mousePositionRay.direction * HolderRayDistance;

            if (activeBeaker != null)
            {
                // When dragging over the correct anchor, snap the holder to it
                for (int i = 0; i < anchors.Length; i++)
                {
                    BeakerAnchor anchor = anchors[i];
                    // Snaps only to the free anchor whose slot matches the held beaker and whose
                    // collider the touch ray hits; the break leaves the outlines of later anchors
                    // unchanged for this frame.
                    if (!anchor.set && activeBeaker.index == i && anchor.rayCollider.Raycast(mousePositionRay, out outHit, RaycastDist))
                    {
                        holder.position = anchor.transform.position;
                        anchor.outline.SetActive(false);
                        break;
                    }
                    else
                    {
                        // Every other free anchor shows its outline, including the matching one
                        // while the ray is off it.
                        if (!anchor.set)
                        {
                            anchor.outline.SetActive(true);
                        }
                    }
                }
                // Reset the object we're dragging so it doesn't get grumpy when we've moved the
                // holder away
                activeBeaker.transform.position = lastParentPosition;
            }
        }

        // Grab
        if (MPInput.GetTouchBegan())
        {
            // Only allow us to grab referenced beakers
            if (Physics.Raycast(mousePositionRay, out outHit, RaycastDist, LayerMask.GetMask("Default")))
            {
                // A beaker that is already held or placed has its collider disabled, so only
                // beakers at home can be grabbed.
                BeakerBeaker beaker = outHit.transform.GetComponent<BeakerBeaker>();
                if (beaker != null)
                {
                    activeBeaker = beaker;
                    activeBeaker.ChangeParent(holder);
                    activeBeaker.SetIsHeld(true);
                    happoBoneLookAt.SetLookAtTarget(activeBeaker.transform, 0f);
                    // A beaker whose index has no anchor slot skips the flash.
                    if (activeBeaker.index < anchors.Length)
                    {
                        anchors[activeBeaker.index].PlayFlashOutline();
                    }
                    HideHandHelper(false);
                }
            }
        }
        // Release
        else if (MPInput.GetTouchEnded() != Vector2.zero && activeBeaker != null)
        {
            // GetTouchEnded is compared with zero to tell whether a release happened this frame.
            if (activeBeaker.index < anchors.Length)
            {
                anchors[activeBeaker.index].StopFlashOutline();
            }

            // Check whether we can attach to a predefined anchor point, if so reference it
            for (int i = 0; i < anchors.Length; i++)
            {
                BeakerAnchor anchor = anchors[i];
                // The holder equals an anchor's position only when the drag step snapped it there,
                // so this detects a release over the snapped anchor.
                if (!anchor.set && holder.position == anchor.transform.position)
                {
                    // Deduct we can only attach to our correct beaker
                    if (activeBeaker.index == i)
                    {
                        activeBeaker.ChangeParent(anchor.transform);
                        anchor.set = true;
                        activeBeaker = null;

                        AudioController.Play("science_beaker_place_correct");
                        AudioObject beakerPlaceObject = AudioController.Play("science_beaker_place_glass", anchor.transform.position, anchor.transform);
                        if (beakerPlaceObject != null)
                        {
                            AudioSource sfxGlassSource = beakerPlaceObject.GetComponent<AudioSource>();
                            sfxGlassSource.minDistance = 5f;
                            sfxGlassSource.maxDistance = 9f;
                            sfxGlassSource.rolloffMode = AudioRolloffMode.Linear;
                            sfxGlassSource.spatialBlend = 1f;
                        }

                        // While a flow is animating, the follow-up check runs instead from
                        // PipeLiquidFlowComplete, for the next index.
                        if (!isAnimating)
                        {
                            CheckForNewConnections(i);
                        }
                    }
                    else
                    {
                        anchor.outline.SetActive(true);
                    }
                    break;
                }
            }

            // Otherwise reset our beaker
            if (activeBeaker != null && activeBeaker.transform.parent == holder)
            {
                // A beaker still under the holder was not taken by any anchor, so it glides back
                // home and the incorrect-place sound plays.
                activeBeaker.Reset();
                activeBeaker = null;
                AudioController.Play("science_beaker_place_incorrect");
            }

            happoBoneLookAt.SetLookAtTarget(null, 0);
        }

        // Unconnected beaker, pulse every now and then
        if (activeBeaker == null && pulseTimer > 0)
        {
            // The countdown runs only while nothing is held, and PlayPulseUnconnectedBeaker
            // restarts it at five seconds after each pulse.
            pulseTimer -= Time.deltaTime;
            if (pulseTimer <= 0)
            {
                PlayPulseUnconnectedBeaker();
            }
        }
    }

    /// <summary>
    /// Pulses the first beaker in array order that is neither connected nor held. Connected is set
    /// only when a beaker starts draining, so a placed beaker still waiting for its flow can be
    /// picked.
    /// </summary>
    private void PlayPulseUnconnectedBeaker()
    {
        foreach (BeakerBeaker beaker in beakers)
        {
            if (!beaker.IsConnected() && !beaker.IsHeld())
            {
                beaker.PlayPulseBeaker();
                break;
            }
        }
        pulseTimer = PulseWaitDuration;
    }

    private void SetBeakersEnabled(bool enabled)
    {
        foreach (BeakerBeaker beaker in beakers)
        {
            beaker.enabled = enabled;
        }

        resultBeaker.enabled = enabled;
    }

    private void SetDummyBeakersActive(bool active)
    {
        foreach (BeakerAnchor anchor in anchors)
        {
            anchor.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Starts at most one flow. For an index above zero, that anchor and every lower anchor must be
    /// set; then the lowest beaker whose own anchor and next anchor are set, and which has not
    /// drained yet, flows. For example, with anchors 0 to 2 set and beaker 0 already drained,
    /// placing beaker 2 skips beaker 0, finds beaker 1 with anchors 1 and 2 set, and flows it.
    /// Index 0 flows once anchor 1 is set.
    /// </summary>
    private void CheckForNewConnections(int beakerIndex)
    {
        if (beakerIndex > 0 && beakerIndex < anchors.Length)
        {
            // If previous anchor wasn't connected, just go back
            if (!anchors[beakerIndex].set)
            {
                return;
            }

            // Check that all other previous anchors are connected
            bool unconnectedBeaker = false;
            for (int i = beakerIndex - 1; i >= 0; i--)
            {
                if (!anchors[i].set)
                {
                    unconnectedBeaker = true;
                }
            }

            // If so, connect one lowest level unconnected beaker
            if (!unconnectedBeaker)
            {
                for (int i = 0; i <= beakerIndex; i++)
                {
                    BeakerBeaker beaker = beakers[i];
                    BeakerAnchor anchorLeft = anchors[i];
                    // The last beaker has no next anchor, so its own anchor stands in for both
                    // sides.
                    BeakerAnchor anchorRight = anchors[i < anchors.Length - 1 ? i + 1 : i];

                    if (anchorLeft.set && anchorRight.set && !beaker.IsConnected())
                    {
                        PlayLiquidFlow(i);
                        break;
                    }
                }
            }
        }
        else if (beakerIndex == 0 && anchors[1].set) // If it's the first beaker and the connection one is connected then flow liquid
        {
            PlayLiquidFlow(0);
        }
    }

    private void PlayLiquidFlow(int beakerIndex)
    {
        // Stored for the tween callbacks, which run after this method returns.
        animatingBeakerIndex = beakerIndex;

        BeakerBeaker emptyingBeaker = beakers[animatingBeakerIndex];
        if (emptyingBeaker != null)
        {
            emptyingBeaker.EmptyBeaker(0.75f);
        }

        animatingPipeMaterial = pipeLiquidRenderers[animatingBeakerIndex].material;
        // The pipe texture scrolls from offset 0 to 0.5 over 0.75 seconds and
        // HalfPipeLiquidFlowComplete runs the second half, so one flow takes 1.5 seconds.
        Tween.Value(0f, 0.5f, PipeLiquidFillUpdate, 0.75f, 0f, null, Tween.LoopType.None, null, HalfPipeLiquidFlowComplete);
        isAnimating = true;

        string soundName = "science_beaker_liquid_red";
        // Indices above 3 keep the red sound set above.
        switch (beakerIndex)
        {
            case 0:
                soundName = "science_beaker_liquid_red";
                break;
            case 1:
                soundName = "science_beaker_liquid_green";
                break;
            case 2:
                soundName = "science_beaker_liquid_blue";
                break;
            case 3:
                soundName = "science_beaker_liquid_yellow";
                break;
        }
        AudioController.Play(soundName);
    }

    private void HalfPipeLiquidFlowComplete()
    {
        Tween.Value(0.5f, 1f, PipeLiquidFillUpdate, 0.75f, 0f, null, Tween.LoopType.None, null, PipeLiquidFlowComplete);

        // The last beaker fills the result beaker instead of a next beaker.
        if (animatingBeakerIndex < beakers.Length - 1)
        {
            BeakerBeaker fillingBeaker = beakers[animatingBeakerIndex + 1];
            if (fillingBeaker != null)
            {
                fillingBeaker.FillBeaker(0.75f);
            }
        }
        else if (resultBeaker != null)
        {
            resultBeaker.FillBeaker(0.75f);
        }
    }

    private void PipeLiquidFlowComplete()
    {
        isAnimating = false;

        // Check for more connections (other than result beaker)
        if (animatingBeakerIndex < beakers.Length - 1)
        {
            // The chain continues from the next index, so only the last beaker's flow reaches
            // CheckFinished.
            CheckForNewConnections(animatingBeakerIndex + 1);
        }
        else
        {
            CheckFinished();
        }
    }

    private void PipeLiquidFillUpdate(float value)
    {
        if (animatingPipeMaterial != null)
        {
            animatingPipeMaterial.SetTextureOffset("_MainTex", new Vector2(value, 0f));
        }
    }

    private void CheckFinished()
    {
        // The jingle and auto-complete fire only once every anchor holds its beaker, and not after
        // the player has left the task (Disable has resumed the main scene music).
        bool setAnchors = true;

        for (int i = 0; i < anchors.Length; i++)
        {
            if (!anchors[i].set)
            {
                setAnchors = false;
                break;
            }
        }

        if (setAnchors && enabled)
        {
            // Stop music, play sting, resume main scene music
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
            AudioController.Play("music_descending_sting");

            AutoCompleteGame(2f);
            liquidPS.Play();
        }
    }

    //!! Fix for grumpy happos on resume
    private void OnApplicationPause(bool pauseStatus)
    {
        // If a beaker is in hand when the app pauses, its anchor stops flashing and the beaker is
        // sent home, so no drag state carries over the pause.
        if (pauseStatus)
        {
            if (activeBeaker != null)
            {
                if (activeBeaker.index < anchors.Length)
                {
                    anchors[activeBeaker.index].StopFlashOutline();
                }

                // Reset our beaker if it's still parented to the holder
                if (activeBeaker.transform.parent == holder)
                {
                    activeBeaker.Reset();
                    activeBeaker = null;
                }

                happoBoneLookAt.SetLookAtTarget(null, 0);
            }
        }
    }
}
