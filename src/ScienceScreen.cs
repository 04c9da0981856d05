/*
 * Screen for the science scene. On `Start` it plays the intro cutscene once per run of the app,
 * unless there is no cutscene controller or the config skips it; otherwise it goes straight to the
 * mystery music. The cutscene plays an epic sting, which is stopped when the cutscene finishes or
 * the back button is pressed. The main scene music then follows one second after the cutscene
 * ends.
 */
using UnityEngine;

public class ScienceScreen : GameScreen
{
    /// <summary>
    /// Static, so the flag outlives this screen instance; later loads of the screen skip the
    /// cutscene.
    /// </summary>
    private static bool seenCutscene = false;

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
    }

    protected override void StartCutscene()
    {
        base.StartCutscene();

        seenCutscene = true;

        AudioObject ao = AudioController.Play("music_epic_sting");
        if (ao != null)
        {
            // Parents the sting's audio object to this screen's transform.
            ao.transform.parent = this.transform;
        }
    }

    protected override void CutsceneFinished()
    {
        if (AudioController.IsPlaying("music_epic_sting"))
        {
            AudioController.Stop("music_epic_sting", 1.0f);
        }

        // The one-second delay matches the sting's one-second fade-out.
        Invoke("PlayMainSceneMusic", 1.0f);

        base.CutsceneFinished();
    }

    public override void PlayMainSceneMusic()
    {
        AudioObject ao = AudioController.Play("music_game_mystery");
        if (ao != null)
        {
            ao.transform.parent = this.transform;
            AudioSource audioSource = ao.GetComponent<AudioSource>();
            // Spatial blend 0 plays the music as 2D.
            audioSource.spatialBlend = 0.0f;
        }
            
    }

    public override void StopMainSceneMusic()
    {
        if (AudioController.IsPlaying("music_game_mystery"))
        {
            AudioController.Stop("music_game_mystery", 0.5f);
        }
    }

    public override void BackButtonPressed()
    {
        if(AudioController.IsPlaying("music_epic_sting"))
        {
            AudioController.Stop("music_epic_sting", 0.5f);
        }

        base.BackButtonPressed();
    }
}
