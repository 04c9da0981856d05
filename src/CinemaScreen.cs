/*
 * Runs an in-game cinema screen. On enable it fetches the player's geolocation, then a cinema
 * catalogue, picks the playlist for the player's country or the DEFAULT entry, and hands it to the
 * playback component. A failed request or a video error shows an error icon and a refresh button,
 * and refresh restarts the same request chain. Tapping the video tweens the camera into a
 * full-screen view; there, a tap fades the control and back buttons in and Update fades them out
 * when the visible timer runs out. The back button leaves full screen, and otherwise loads the
 * Main level.
 */
using Newtonsoft.Json;
using Pixelplacement;
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class CinemaScreen : MonoBehaviour {

    public Camera viewCamera;

    public VideoPlayer videoPlayer;
    public AudioSource videoPlayerAudioSource;
    public HapposCinemaSimplePlayback happosSimplePlayback;

    public GameObject refreshButton;
    public GameObject backButton;
    public GameObject errorMessageHolder;
    public Renderer errorIconRenderer;
    public Texture genericErrorTexture;
    public Texture wifiErrorTexture;

    /// <summary>
    /// Local camera position for full screen; the default pose is captured in Awake so
    /// ExitFullScreen can tween back to it.
    /// </summary>
    public Vector3 cameraFullScreenPos;
    public Image fullScreenBlackBarImageLeft;
    public Image fullScreenBlackBarImageRight;
    public CanvasGroup controlButtonsCanvasGroup;
    public CanvasGroup backButtonCanvasGroup;

    /// <summary>
    /// Seconds the full-screen buttons stay visible after the last touch; PlayFadeInUI adds 0.5 s
    /// for the fade itself.
    /// </summary>
    private const float uiVisibleDuration = 5.0f;
    private const string ipInfoURL = "https://ipinfo.io/geo?token=YOUR_IPINFO_TOKEN";
    private const string cinemaInfoURL = "https://cdn.cinema.example/happos/cinema/happos_cinema.json";


    private JSONNode ipInfoJson;
    private JSONNode cinemaInfoJson;
    private bool countrySupported = false;

    private Vector2 touchStartPos;
    private bool isFullScreen;
    /// <summary>
    /// True from the start of an enter or exit tween until its camera-position completion callback,
    /// and taps are ignored while it is set.
    /// </summary>
    private bool isFullScreenTransitioning;
    private bool fullScreenShowingUI;
    /// <summary>
    /// Set while a fade tween runs, so a tap cannot start a fade-in on top of a running fade.
    /// </summary>
    private bool isUIFading;
    /// <summary>
    /// Counts down only while in full screen with the UI showing; see Update.
    /// </summary>
    private float timer;

    private Vector3 cameraDefaultPos;
    private Quaternion cameraDefaultRot;

    private void Awake() {
        // Any VideoPlayer error shows the generic (non-wifi) error icon.
        videoPlayer.errorReceived += VideoErrorOccured;
        HideErrorMessage();
        refreshButton.SetActive(false);
        // Captured once, before any tween moves the camera, so exiting full screen restores the
        // pose set in the scene.
        cameraDefaultPos = viewCamera.transform.localPosition;
        cameraDefaultRot = viewCamera.transform.localRotation;
    }

    private void OnEnable() {
        // The chain restarts on every enable, and geolocation comes first because the catalogue
        // lookup is keyed by its country code.
        StartCoroutine(GetIPInfo());

        if (videoPlayerAudioSource != null) {
            // Audio follows the sound setting each time the screen is enabled.
            videoPlayerAudioSource.enabled = SettingsModule.Instance.GetSoundOn();
        }
    }

    private IEnumerator GetIPInfo() {
        UnityWebRequest www = UnityWebRequest.Get(ipInfoURL);
        yield return www.SendWebRequest();

        // A network or HTTP failure shows the wifi icon, and the catalogue is never requested.
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            ShowErrorMessage(true);
        } else {
            ipInfoJson = JSON.Parse(www.downloadHandler.text);

            StartCoroutine(GetCinemaInfo());
        }
        // Disposed after both branches, once the response text has been parsed.
        www.Dispose();
    }

    private IEnumerator GetCinemaInfo() {
        UnityWebRequest www = UnityWebRequest.Get(cinemaInfoURL);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            ShowErrorMessage(true);
        } else {
            cinemaInfoJson = JSON.Parse(www.downloadHandler.text);

            // The geolocation's country field is used as the top-level key into the catalogue.
            string countryCode = (string)ipInfoJson["country"];
            countrySupported = DoesCountryExistInCinemaJson(countryCode);

            if (countrySupported) {
                JSONArray youtubeList = cinemaInfoJson[countryCode]["youtube"].AsArray;
                JSONArray houseAdvertList = cinemaInfoJson[countryCode]["house_ad"]["content"].AsArray;
                int houseAdvertFrequency = cinemaInfoJson[countryCode]["house_ad"]["frequency"].AsInt;
                // Nothing can play when there are no videos and adverts are off (frequency 0), so
                // the generic error shows; with 0 videos and frequency 3, the house advert
                // rotation starts instead.
                if (youtubeList.Count == 0 && houseAdvertFrequency == 0) {
                    ShowErrorMessage(false);
                } else {
                    happosSimplePlayback.SetupPlaylist(youtubeList, houseAdvertList, houseAdvertFrequency);
                    // With videos the first one plays; with none, playback starts from an advert.
                    if (youtubeList.Count > 0) {
                        happosSimplePlayback.PlayFirstVideo();
                    } else {
                        happosSimplePlayback.ShowHouseAdvert();
                    }
                }
            } else {
                Debug.Log("Country code " + countryCode + " does not exist in json");

                //Play Default Country
                JSONArray youtubeList = cinemaInfoJson["DEFAULT"]["youtube"].AsArray;
                // Same handling as above, using the catalogue's DEFAULT entry for countries it
                // does not list.
                JSONArray houseAdvertList = cinemaInfoJson["DEFAULT"]["house_ad"]["content"].AsArray;
                int houseAdvertFrequency = cinemaInfoJson["DEFAULT"]["house_ad"]["frequency"].AsInt;
                if (youtubeList.Count == 0 && houseAdvertFrequency == 0) {
                    ShowErrorMessage(false);
                } else {
                    happosSimplePlayback.SetupPlaylist(youtubeList, houseAdvertList, houseAdvertFrequency);
                    if (youtubeList.Count > 0) {
                        happosSimplePlayback.PlayFirstVideo();
                    } else {
                        happosSimplePlayback.ShowHouseAdvert();
                    }
                }

            }
        }
        www.Dispose();
    }

    private bool DoesCountryExistInCinemaJson(string countryCode) {
        // A country counts as present when its key lookup does not compare equal to null.
        if (cinemaInfoJson[countryCode] != null) {
            return true;
        }
        return false;
    }

    public void VideoErrorOccured(VideoPlayer player, string error) {
        Debug.Log("VIDEO ERROR: " + error);
        ShowErrorMessage(false);
    }

    public void ShowErrorMessage(bool isWifiError) {
        // The icon texture depends on the error kind, and the playback controls are hidden while
        // the error shows.
        errorIconRenderer.material.SetTexture("_MainTex", isWifiError ? wifiErrorTexture : genericErrorTexture);
        errorMessageHolder.SetActive(true);
        refreshButton.SetActive(true);
        happosSimplePlayback.controlButtonsRoot.SetActive(false);
    }

    public void HideErrorMessage() {
        errorMessageHolder.SetActive(false);
    }

    private void Update() {
        ProcessInput();
        // Example: a fade-in sets the timer to 5.5, so the UI finishes its 0.5 s fade, stays about
        // 5 s, then fades out.
        if (isFullScreen && fullScreenShowingUI && timer > 0.0f) {
            timer -= Time.deltaTime;
            if (timer <= 0.0f) {
                PlayFadeOutUI();
                fullScreenShowingUI = false;
            }
        }
    }

    private void ProcessInput() {
        // Input is ignored while the camera's object is inactive in the hierarchy.
        if (!viewCamera.gameObject.activeInHierarchy) {
            return;
        }

        // A zero vector here means no touch ended this frame.
        Vector2 touchEnd = MPInput.GetTouchEnded();
        if (MPInput.GetTouchBegan()) {
            touchStartPos = MPInput.GetTouchLocation();

            if (fullScreenShowingUI) {
                // Touching while the UI is shown restarts the 5 s countdown, which keeps the
                // buttons up.
                timer = uiVisibleDuration;
            }
        } else if (touchEnd != Vector2.zero) {
            float distance = Vector2.Distance(touchEnd, touchStartPos);
            // A touch counts as a tap only when it ends within one inch (Screen.dpi pixels) of
            // where it began; at 300 dpi, a 200-pixel drag still counts as a tap.
            if (distance < Screen.dpi) {

                if (MPInput.TouchingGameObject(touchEnd, viewCamera, videoPlayer.gameObject, false, Mathf.Infinity, -1)) {

                    // The first tap enters full screen; later taps in full screen only fade the UI
                    // in when it is hidden and not fading.
                    if (!isFullScreen && !isFullScreenTransitioning) {
                        EnterFullScreen();
                    } else if (isFullScreen && !isFullScreenTransitioning && !fullScreenShowingUI && !isUIFading) {
                        PlayFadeInUI();
                        fullScreenShowingUI = true;
                    }

                }
            }
        }
    }

    private void EnterFullScreen() {
        isFullScreenTransitioning = true;

        // FullScreenTransitionComplete runs from this position tween's completion, after 1 s.
        Tween.LocalPosition(viewCamera.transform, cameraFullScreenPos, 1.0f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, FullScreenTransitionComplete);
        Tween.LocalRotation(viewCamera.transform, Quaternion.identity, 1.0f, 0.0f, Tween.EaseLinear, Tween.LoopType.None);

        // Bars fade to opaque over the last 0.25 s of the 1 s move (delay 0.75).
        Tween.Color(fullScreenBlackBarImageLeft, Color.black, 0.25f, 0.75f, Tween.EaseInOut);
        Tween.Color(fullScreenBlackBarImageRight, Color.black, 0.25f, 0.75f, Tween.EaseInOut);

        // Buttons are hidden during the move.
        backButton.SetActive(false);
        controlButtonsCanvasGroup.gameObject.SetActive(false);
    }

    private void FullScreenTransitionComplete() {
        isFullScreen = true;
        isFullScreenTransitioning = false;

        // The buttons come back at alpha 0, so full screen starts with them invisible until a tap
        // fades them in.
        SetUIAlpha(0);
        backButton.SetActive(true);
        controlButtonsCanvasGroup.gameObject.SetActive(true);
    }

    private void ExitFullScreen() {
        isFullScreen = false;
        // isFullScreen is cleared at once, which stops the Update countdown; taps stay blocked by
        // the transitioning flag until ExitFullScreenTranstionComplete.
        isFullScreenTransitioning = true;

        Tween.LocalPosition(viewCamera.transform, cameraDefaultPos, 1.0f, 0.0f, Tween.EaseInOut, Tween.LoopType.None, null, ExitFullScreenTranstionComplete);
        Tween.LocalRotation(viewCamera.transform, cameraDefaultRot, 1.0f, 0.0f, Tween.EaseLinear, Tween.LoopType.None);

        Color blackBarColour = Color.black;
        // Transparent black, so only alpha changes and the bars fade out over the first 0.25 s of
        // the move.
        blackBarColour.a = 0.0f;
        Tween.Color(fullScreenBlackBarImageLeft, blackBarColour, 0.25f, 0.0f, Tween.EaseInOut);
        Tween.Color(fullScreenBlackBarImageRight, blackBarColour, 0.25f, 0.0f, Tween.EaseInOut);

        SetUIAlpha(0);
        backButton.SetActive(false);
        controlButtonsCanvasGroup.gameObject.SetActive(false);

        fullScreenShowingUI = false;
    }

    private void ExitFullScreenTranstionComplete() {
        isFullScreenTransitioning = false;

        SetUIAlpha(0);
        backButton.SetActive(true);
        controlButtonsCanvasGroup.gameObject.SetActive(true);
        // In the normal view the buttons fade in and stay, because the timer set here only counts
        // down in full screen.
        PlayFadeInUI();
    }

    private void PlayFadeInUI() {
        isUIFading = true;

        Tween.Value(0.0f, 1.0f, SetUIAlpha, 0.5f, 0.0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate () {
            isUIFading = false;
        });

        // Includes the 0.5 s fade so the buttons are fully visible for the whole
        // uiVisibleDuration.
        timer = uiVisibleDuration + 0.5f;
    }

    private void PlayFadeOutUI() {
        isUIFading = true;

        Tween.Value(1.0f, 0.0f, SetUIAlpha, 0.5f, 0.0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate () {
            isUIFading = false;
        });
    }


    /// <summary>
    /// One alpha drives both groups so the controls and the back button always fade together.
    /// </summary>
    private void SetUIAlpha(float alpha) {
        controlButtonsCanvasGroup.alpha = alpha;
        backButtonCanvasGroup.alpha = alpha;
    }

    public void RefreshButtonPressed() {
        HideErrorMessage();
        refreshButton.SetActive(false);
        // A retry always starts again from geolocation, even when only the catalogue request
        // failed.
        StartCoroutine(GetIPInfo());
    }

    public void BackButtonPressed() {
        if (isFullScreen) {
            ExitFullScreen();
        } else {
            AudioController.Play("ui_back_button");
            LoadingScreen.LoadLevel("Main");
        }
    }
}
