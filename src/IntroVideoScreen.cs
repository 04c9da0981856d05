/*
 * Plays the intro video, with its audio routed through an AudioSource that follows the sound
 * setting. When the video ends, it sends first-run players to the GDPR screen and everyone else to
 * the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class IntroVideoScreen : BaseScreen {
    public VideoPlayer videoPlayer;
    public AudioSource audioSource;    

    public override void Enable(System.Action callback, bool instant = false) {
        base.Enable(callback, instant);

        PlayLocalVideoClip();

        if(audioSource != null) {
            audioSource.enabled = SettingsModule.Instance.GetSoundOn();
        }
    }

    private void PlayLocalVideoClip() {
        videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        videoPlayer.SetTargetAudioSource(0, audioSource);

        videoPlayer.prepareCompleted += VideoReady;
        videoPlayer.loopPointReached += EndReached;

        // Prepare completes asynchronously, so playback starts only in the prepareCompleted
        // callback.
        videoPlayer.Prepare();
    }

    //Play when video is ready
    private void VideoReady(VideoPlayer vp) {
        vp.Play();
    }

    void EndReached(VideoPlayer vp) {
        // This is the flag GDPRScreen writes when the popup closes. It reads as 0 when it has
        // never been saved.
        int seenGDPR = PlayerPrefs.GetInt(GDPRScreen.SeenGDPRPopupSaveKey, 0);

        if(seenGDPR == 0) {
            ScreenManager.Instance.SetState(ScreenState.GDPR);
        }
        else {
            ScreenManager.Instance.SetState(ScreenState.MainMenu);
        }
    }
}
