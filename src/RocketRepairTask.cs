/*
 * Coordinates the plug, lever and dial of the repair panel. Enable resets and re-enables all
 * three, shows the panel, swaps the scene music for task music after a short delay and starts the
 * first wire scrolling. Four looping texture-offset tweens light the wires as a chain: wire two
 * after the plug, wire three once the plug and lever are done, and wire four once all three are
 * done. Turning the lever off stops wires three and four, and turning the dial off stops wire
 * four. Update hides the hand helper on the first progress. When all three controls are done, it
 * locks the lever and dial, schedules the tone fade and auto-completes. Complete hides the panel
 * and restores the main music.
 */
using UnityEngine;
using Pixelplacement;
using Pixelplacement.TweenSystem;

public class RocketRepairTask : Task
{
    //Object Reference Variables
    public RocketRepairPlug plug;
    public RocketRepairSwitch switchButton;
    public RocketRepairDial dial; 
    public GameObject repairControlPanel;
    public GameObject controlHatch;
    public MeshRenderer[] wireMeshRenderers;
    /// <summary>
    /// Each tween field is null while its wire is not animating. The Stop methods reset them to
    /// null so the null checks in the callbacks see the wire as idle.
    /// </summary>
    TweenBase wireOneTween;
    TweenBase wireTwoTween;
    TweenBase wireThreeTween;
    TweenBase wireFourTween;
    /// <summary>
    /// The texture x offset each wire had when its tween started, so the scroll continues from
    /// there instead of jumping.
    /// </summary>
    float cachedWireOneTextureOffsetX = 0;
    float cachedWireTwoTextureOffsetX = 0;
    float cachedWireThreeTextureOffsetX = 0;
    float cachedWireFourTextureOffsetX = 0;
    /// <summary>
    /// Set once all three controls are done and cleared in Enable. It keeps the completion block in
    /// Update from running twice and lets Disable tell whether completion is under way.
    /// </summary>
    bool isExiting = false;




    /*MONOBEHAVIOUR METHODS*/
    public override void Enable()
    {
        base.Enable();
        plug.enabled = true;
        switchButton.enabled = true;
        dial.enabled = true;
        // Reset runs on every Enable, so reopening the task always starts from unplugged, off and
        // unlocked controls.
        plug.Reset();
        switchButton.Reset();
        dial.Reset();
        repairControlPanel.gameObject.SetActive(true);
        // Enable sets the hatch's z rotation to 10, and Complete sets it to 100.
        controlHatch.transform.localEulerAngles = new Vector3(-90, 0, 10);

        isExiting = false;

        parentGame.StopMainSceneMusic();
        // Delayed by Invoke so that Disable can cancel it with CancelInvoke if the task closes
        // within half a second.
        Invoke("PlayTaskMusic", 0.5f);

        PlayWireOneTextureOffsetAnimation();
    }
    

    public override void Disable()
    {
        base.Disable();
        plug.enabled = false;
        switchButton.enabled = false;
        dial.enabled = false;

        // Disable also stops all four wire tweens, so none keep updating materials while the task
        // is off.
        FadeOutRepairSectionTones();

        StopWireOneTextureOffsetAnimation();
        StopWireTwoTextureOffsetAnimation();
        StopWireThreeTextureOffsetAnimation();
        StopWireFourTextureOffsetAnimation();

        // Closed before the panel is done or before its completion timer ran out: the pending or
        // playing task music gives way to the main music again; Complete does this itself.
        if ((!isExiting || exitTimer > 0) && (IsInvoking("PlayTaskMusic") || AudioController.IsPlaying("music_electro")))
        {
            CancelInvoke("PlayTaskMusic");
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
        }
    }


    void PlayTaskMusic()
    {
        AudioObject musicAudioObject = AudioController.Play("music_electro");
        if (musicAudioObject != null)
        {
            AudioSource audioSource = musicAudioObject.GetComponent<AudioSource>();
            // A spatial blend of 0 plays the music as 2D sound, so its volume does not depend on
            // where the audio object sits.
            audioSource.spatialBlend = 0;
        }
    }


    void StopTaskMusic()
    {
        if (AudioController.IsPlaying("music_electro"))
            AudioController.Stop("music_electro", 0.2f);
    }


    public override void Complete()
    {
        base.Complete();

        repairControlPanel.gameObject.SetActive(false);
        controlHatch.transform.localEulerAngles = new Vector3(-90, 0, 100);

        StopTaskMusic();

        parentGame.PlayMainSceneMusic();

        AudioController.Play("music_descending_sting");
    }


    protected override void Update()
    {
        base.Update();
        
        if(handHelper != null && handHelper.IsActive())
        {
            // Any single finished control is enough to hide the helper.
            if (plug.IsDone() || this.switchButton.IsOn() || this.dial.IsOn())
                HideHandHelper(false);
        }

        // The plug is not locked because a finished plug already ignores input. The lever and dial
        // are locked so they cannot be turned off while the task completes.
        if(!isExiting && plug.IsDone() && switchButton.IsOn() && dial.IsOn())
        {
            switchButton.LockButton(true);
            dial.LockButton(true);
            isExiting = true;
            // The panel tones fade 1.75 s after all controls are done.
            Invoke("FadeOutRepairSectionTones", 1.75f);
            AutoCompleteGame(2);
        }
    }
    
    public void PlugMovementComplete()
    {
        PlayWireTwoTextureOffsetAnimation();
        // The null checks keep an already-running wire from being restarted. Wire three needs the
        // lever, and wire four needs the lever and dial as well as the plug that just finished.
        if (this.switchButton.IsOn() && wireThreeTween == null)
        {
            PlayWireThreeTextureOffsetAnimation();
        }
        if (this.switchButton.IsOn() && this.dial.IsOn() && wireFourTween == null)
        {
            PlayWireFourTextureOffsetAnimation();
        }
    }


    public void HandleSwitchTurnedOn()
    {
        // Wire three is (re)started whenever the lever comes on with the plug done. Wire four
        // starts only if the dial is also on and wire four is idle.
        if (plug.IsDone())
            PlayWireThreeTextureOffsetAnimation();
        if (plug.IsDone() && dial.IsOn() && wireFourTween == null)
            PlayWireFourTextureOffsetAnimation();
    }


    public void HandleSwitchTurnedOff()
    {
        // Wire four depends on wire three, so turning the lever off stops both.
        StopWireThreeTextureOffsetAnimation();
        StopWireFourTextureOffsetAnimation();
    }


    public void DialSwitchTurnedOn()
    {
        if(plug.IsDone() && this.switchButton.IsOn())
            PlayWireFourTextureOffsetAnimation();
    }


    public void DialSwitchTurnedOff()
    {
        StopWireFourTextureOffsetAnimation();
    }


    /// <summary>
    /// Stops any running tween, caches the current texture x offset, then tweens a value from 0 to
    /// 1 over 1 second, looping linearly, and feeds it to UpdateWireOneOffset. The same pattern is
    /// used for all four wires.
    /// </summary>
    void PlayWireOneTextureOffsetAnimation()
    {
        if(this.wireOneTween != null)
            this.wireOneTween.Stop();
        
        // Indexes 0 to 3 are used, so wireMeshRenderers needs four entries. A null entry only
        // skips the caching and the offset updates, while the tween still runs.
        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[0];
        if (targetMeshRenderer != null)
        {
            cachedWireOneTextureOffsetX = targetMeshRenderer.material.mainTextureOffset.x;
        }
        this.wireOneTween = Tween.Value(0, 1f, UpdateWireOneOffset, 1f, 0, Tween.EaseLinear, Tween.LoopType.Loop);
    }

    void PlayWireTwoTextureOffsetAnimation()
    {
        if (this.wireTwoTween != null)
            this.wireTwoTween.Stop();

        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[1];
        if (targetMeshRenderer != null)
        {
            cachedWireTwoTextureOffsetX = targetMeshRenderer.material.mainTextureOffset.x;
        }
        this.wireTwoTween = Tween.Value(0, 1f, UpdateWireTwoOffset, 1f, 0, Tween.EaseLinear, Tween.LoopType.Loop);
    }


    void PlayWireThreeTextureOffsetAnimation()
    {
        if (this.wireThreeTween != null)
            this.wireThreeTween.Stop();

        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[2];
        if (targetMeshRenderer != null)
        {
            cachedWireThreeTextureOffsetX = targetMeshRenderer.material.mainTextureOffset.x;
        }
        this.wireThreeTween = Tween.Value(0, 1f, UpdateWireThreeOffset, 1f, 0, Tween.EaseLinear, Tween.LoopType.Loop);
    }


    void PlayWireFourTextureOffsetAnimation()
    {
        if (this.wireFourTween != null)
            this.wireFourTween.Stop();

        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[3];
        if (targetMeshRenderer != null)
        {
            cachedWireFourTextureOffsetX = targetMeshRenderer.material.mainTextureOffset.x;
        }
        this.wireFourTween = Tween.Value(0, 1f, UpdateWireFourOffset, 1f, 0, Tween.EaseLinear, Tween.LoopType.Loop);
    }


    void StopWireOneTextureOffsetAnimation()
    {
        if (this.wireOneTween != null)
        {
            this.wireOneTween.Stop();
            this.wireOneTween = null;
        }
    }

    void StopWireTwoTextureOffsetAnimation()
    {
        if (this.wireTwoTween != null)
        {
            this.wireTwoTween.Stop();
            this.wireTwoTween = null;
        }
    }


    void StopWireThreeTextureOffsetAnimation()
    {
        if (this.wireThreeTween != null)
        {
            this.wireThreeTween.Stop();
            this.wireThreeTween = null;
        }
    }


    void StopWireFourTextureOffsetAnimation()
    {
        if (this.wireFourTween != null)
        {
            this.wireFourTween.Stop();
            this.wireFourTween = null;
        }
    }


    void UpdateWireOneOffset(float offset)
    {
        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[0];
        if (targetMeshRenderer != null)
        {
            // The cached start plus the tween value is wrapped back into range. For example,
            // cached 0.4 plus 0.8 gives 1.2, which becomes 0.2. The y offset is always written as
            // 0.
            float newOffset = this.cachedWireOneTextureOffsetX+offset;
            if (newOffset > 1)
                newOffset--;
            targetMeshRenderer.material.mainTextureOffset = new Vector2(newOffset, 0);
        }
    }

    void UpdateWireTwoOffset(float offset)
    {
        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[1];
        if (targetMeshRenderer != null)
        {
            float newOffset = this.cachedWireTwoTextureOffsetX + offset;
            if (newOffset > 1)
                newOffset--;
            targetMeshRenderer.material.mainTextureOffset = new Vector2(newOffset, 0);
        }
    }


    void UpdateWireThreeOffset(float offset)
    {
        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[2];
        if (targetMeshRenderer != null)
        {
            float newOffset = this.cachedWireThreeTextureOffsetX + offset;
            if (newOffset > 1)
                newOffset--;
            targetMeshRenderer.material.mainTextureOffset = new Vector2(newOffset, 0);
        }
    }


    void UpdateWireFourOffset(float offset)
    {
        MeshRenderer targetMeshRenderer = this.wireMeshRenderers[3];
        if (targetMeshRenderer != null)
        {
            float newOffset = this.cachedWireFourTextureOffsetX + offset;
            if (newOffset > 1)
                newOffset--;
            targetMeshRenderer.material.mainTextureOffset = new Vector2(newOffset, 0);
        }
    }


    /// <summary>
    /// Each of the three panel tones is faded over 0.5 s, and only if it is playing. This runs from
    /// Disable and from the delayed Invoke in Update.
    /// </summary>
    void FadeOutRepairSectionTones()
    {
        if (AudioController.IsPlaying("rocket_panel_tone_01"))
            AudioController.Stop("rocket_panel_tone_01", 0.5f);

        if (AudioController.IsPlaying("rocket_panel_tone_02"))
            AudioController.Stop("rocket_panel_tone_02", 0.5f);

        if (AudioController.IsPlaying("rocket_panel_tone_03"))
            AudioController.Stop("rocket_panel_tone_03", 0.5f);
    }
}
