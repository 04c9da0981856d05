/*
 * Drives the ship level's audio and its intro and exit cutscenes on top of GameScreen. Start
 * either plays the intro cutscene once per app run, or skips straight to the deck-hole water and
 * main music. Sea and boat ambience start in both cases. Ambient music fades are requested through
 * LerpAmbientSceneAudioToTargetVolume and stepped each frame in Update, and the exit cutscene is
 * timed with exitTimer and Invoke.
 */
using UnityEngine;

public class ShipScreen : GameScreen
{
    private AudioObject ambientSceneMusic;
    private AudioObject ambientSceneBoatSFX;
    private float ambientSceneAudioLerpTimer;
    private float ambientSceneAudioLerpTargetVolume = 1.0f;
    private float ambientSceneAudioLerpStartVolume = 1.0f;
    private const float AmbientSceneAudioLerpDuration = 0.25f;

    public GameObject shipExitCutsceneRoot;
    public Camera exitCutsceneCamera;

    /// <summary>
    /// Static, so it outlives scene reloads: once the intro has played, later loads of this screen
    /// take the skip path.
    /// </summary>
    static bool seenCutscene = false;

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
            // Show holes straight away
            DeckRepairTask deckHoleTask = (DeckRepairTask)tasks[1];
            deckHoleTask.ShowDeckHolesWater();

            PlayMainSceneMusic();
        }

        PlaySeaAmbience();
        PlayAmbientBoatSFX(1.0f);
    }

    protected override void StartCutscene()
    {
        base.StartCutscene();

        seenCutscene = true;

        AudioObject musicAudioObject = AudioController.Play("music_game_mystery");
        if (musicAudioObject != null) {
            // A spatialBlend of 0 makes the source fully 2D, so its level doesn't depend on
            // distance to the listener.
            musicAudioObject.GetComponent<AudioSource>().spatialBlend = 0.0f;
            musicAudioObject.transform.parent = transform;
        }
    }

    protected override void CutsceneFinished()
    {
        base.CutsceneFinished();

        // Re-enable tasks (they're inactive from cutscene hiding)
        tasks[0].gameObject.SetActive(true);
        tasks[1].gameObject.SetActive(true);

        // Show deck holes straight away
        DeckRepairTask deckHoleTask = (DeckRepairTask)tasks[1];
        deckHoleTask.ShowDeckHolesWater();

        // Stop sting music
        if (AudioController.IsPlaying("music_game_mystery"))
        {
            // Fades over 2 seconds, overlapping the 3-second delay before the beach music starts.
            AudioController.Stop("music_game_mystery", 2.0f);
        }

        // Invoke so score counter on payoff can start while this is playing
        Invoke("PlayMainSceneMusic", 3.0f);
    }


    public override void PlayMainSceneMusic()
    {
        AudioObject beachMusicGameObject = AudioController.Play("music_beach");

        if (beachMusicGameObject != null)
        {
            beachMusicGameObject.transform.parent = transform;
            beachMusicGameObject.GetComponent<AudioSource>().spatialBlend = 0.0f;
        }
    }

    public override void StopMainSceneMusic()
    {
        AudioController.Stop("music_beach", 0.5f);
    }

    private void PlaySeaAmbience()
    {
        // The handle is kept so StopSeaAmbience and the fade in Update can reach this instance. If
        // Play returns null, those calls do nothing.
        ambientSceneMusic = AudioController.Play("pirate_ambience_sea");

        if (ambientSceneMusic != null)
        {
            ambientSceneMusic.transform.parent = transform;
            AudioSource seaMusicAudioSource = ambientSceneMusic.GetComponent<AudioSource>();
            seaMusicAudioSource.spatialBlend = 0.0f;
        }
    }

    private void StopSeaAmbience()
    {
        if (ambientSceneMusic != null)
        {
            ambientSceneMusic.Stop(AmbientSceneAudioLerpDuration);
            ambientSceneMusic = null;
        }
    }

    private void PlayAmbientBoatSFX(float volume)
    {
        ambientSceneBoatSFX = AudioController.Play("pirate_ambience_boat", volume, 0f, 0f);

        if (ambientSceneBoatSFX != null)
        {
            ambientSceneBoatSFX.transform.parent = transform;
            AudioSource ambientSceneBoatSFXAudioSource = ambientSceneBoatSFX.GetComponent<AudioSource>();
            ambientSceneBoatSFXAudioSource.spatialBlend = 0.0f;
        }
    }

    private void StopAmbientBoatSFX()
    {
        if (ambientSceneBoatSFX != null)
        {
            ambientSceneBoatSFX.Stop(AmbientSceneAudioLerpDuration);
            ambientSceneBoatSFX = null;
        }
    }

    public void SetAmbientBoatSFXVolume(float volume)
    {
        if (ambientSceneBoatSFX == null)
        {
            return;
        }
        // The volume is changed by stopping the current clip with a 0.25-second fade and starting
        // a fresh one at the new level. Nothing happens if the boat sound isn't playing.
        StopAmbientBoatSFX();
        PlayAmbientBoatSFX(volume);
    }

    public void LerpAmbientSceneAudioToTargetVolume(float volume)
    {
        if (ambientSceneMusic == null)
        {
            return;
        }
        ambientSceneAudioLerpTargetVolume = volume;
        // The fade starts from the current volume, so a call made mid-fade carries on toward the
        // new target without a jump.
        ambientSceneAudioLerpStartVolume = ambientSceneMusic.volume;
        ambientSceneAudioLerpTimer = AmbientSceneAudioLerpDuration;
    }

    public override void BeginTask(Task task, bool useRandomHappo = false)
    {
        base.BeginTask(task, useRandomHappo);

        // Stop background music if we begin the payoff task
        if (task == payoff)
        {
            // Only the payoff task stops the beach music; other tasks leave it playing.
            StopMainSceneMusic();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (ambientSceneAudioLerpTimer > 0 && ambientSceneMusic != null)
        {
            ambientSceneAudioLerpTimer -= Time.deltaTime;
            // threshold rises from 0 to 1 as the timer runs down. For example, with start 1.0 and
            // target 0.2, after 0.1 s the timer is 0.15, threshold is 0.4, and volume is 1.0 +
            // (0.2 - 1.0) * 0.4 = 0.68.
            float threshold = 1 - (ambientSceneAudioLerpTimer / AmbientSceneAudioLerpDuration);
            ambientSceneMusic.volume = Mathf.Clamp01(Mathf.Lerp(ambientSceneAudioLerpStartVolume, ambientSceneAudioLerpTargetVolume, threshold));

            if (ambientSceneAudioLerpTimer <= 0)
            {
                // The last step assigns the target directly, without the Clamp01 applied to the
                // intermediate steps.
                ambientSceneMusic.volume = ambientSceneAudioLerpTargetVolume;
            }
        }
    }

    public override void PlayExitCutscene()
    {
        base.PlayExitCutscene();
        shipExitCutsceneRoot.SetActive(true);
        payoff.gameObject.SetActive(false);

        // Wait for the whole animation to finish before resolving
        exitTimer = 7.0f;

        // Invoked by method name, so renaming ZoomExitCutsceneCameraOut breaks the delayed camera
        // move without a compile error.
        Invoke("ZoomExitCutsceneCameraOut", 1.0f);

        AudioObject musicAudioObject = AudioController.Play("music_epic_sting_short");
        if (musicAudioObject != null)
        {
            musicAudioObject.GetComponent<AudioSource>().spatialBlend = 0.0f;
        }
    }

    private void ZoomExitCutsceneCameraOut()
    {
        // Moves the exit camera's local position over 3 seconds. With the 1-second delay, the move
        // ends at 4 seconds, inside the 7-second exit timer.
        Pixelplacement.Tween.LocalPosition(exitCutsceneCamera.transform, new Vector3(-3.3f, 2.3f, -7.4f), 3.0f, 0.0f, Pixelplacement.Tween.EaseOut, Pixelplacement.Tween.LoopType.None, null, null, true);
    }
}
