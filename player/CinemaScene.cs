/*
 * Builds the Cinema scene in code: the CinemaScreen and its HapposCinemaSimplePlayback get their
 * camera, video player, audio source, renderers, black bars and buttons by direct assignment, and
 * each button's click is wired to a method on one of those two components. Fill runs last on both,
 * with depth 1, so it keeps every reference set above and only creates objects for the ones still
 * unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    // The Cinema scene: a video screen in front of the camera (the tap target for full screen) carrying the video
    // player and the playlist, an error icon, and a canvas with Back, Refresh, the black bars and the controls.
    public static class CinemaScene
    {
        public static void Build()
        {
            // The camera looks down a little at the screen from the seats.
            Camera camera = Player.Build.Camera("Main Camera", new Vector3(0f, 2.9f, -10f), true);
            camera.transform.localRotation = Quaternion.Euler(5f, 0f, 0f);
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            var cinema = Player.Build.Add<CinemaScreen>("CinemaScreen");
            // The screen component drives the same main camera created above rather than a camera
            // of its own.
            cinema.viewCamera = camera;
            // From here the 8 x 4.5 screen fills the view.
            cinema.cameraFullScreenPos = new Vector3(0f, 2f, -3.9f);

            // With the object at (0, 2, 0) and no rotation or scale, the 8 x 4.5 collider spans x
            // -4..4 and y -0.25..4.25, the area the screen occupies.
            GameObject screen = Player.Build.Go("VideoScreen", cinema.transform, typeof(BoxCollider));
            screen.transform.position = new Vector3(0f, 2f, 0f);
            screen.GetComponent<BoxCollider>().size = new Vector3(8f, 4.5f, 0.1f);
            cinema.videoPlayer = screen.AddComponent<VideoPlayer>();
            cinema.videoPlayerAudioSource = screen.AddComponent<AudioSource>();
            // The playback component shares the screen's VideoPlayer instead of adding a second
            // one.
            var playback = cinema.happosSimplePlayback = screen.AddComponent<HapposCinemaSimplePlayback>();
            playback.videoPlayer = cinema.videoPlayer;
            playback.imageAdvertRenderer = Player.Build.Add<MeshRenderer>("ImageAdvert", screen.transform);
            playback.imageAdvertRenderer.gameObject.SetActive(false);
            cinema.errorMessageHolder = Player.Build.Go("ErrorMessage", cinema.transform);
            cinema.errorIconRenderer = Player.Build.Add<MeshRenderer>("ErrorIcon", cinema.errorMessageHolder.transform);

            Transform canvas = Player.Build.Canvas("Canvas").transform;
            // Each 240-wide bar centred 840 from the middle covers 720..960 on its side, reaching
            // the edge of a 1920-wide canvas.
            cinema.fullScreenBlackBarImageLeft = BlackBar("BlackBarLeft", canvas, -840f);
            cinema.fullScreenBlackBarImageRight = BlackBar("BlackBarRight", canvas, 840f);
            // Refresh sits 250 below the centre and Back near the top-left corner; each button's
            // click calls the matching CinemaScreen method.
            cinema.refreshButton = Player.Build.Button("RefreshButton", canvas, new Vector2(0f, -250f), cinema.RefreshButtonPressed).gameObject;
            cinema.backButton = Player.Build.Button("BackButton", canvas, new Vector2(-800f, 440f), cinema.BackButtonPressed).gameObject;
            // The CanvasGroup gives the screen one handle for the Back button's alpha and
            // interactivity.
            cinema.backButtonCanvasGroup = cinema.backButton.AddComponent<CanvasGroup>();
            RectTransform controls = Player.Build.Stretch("ControlButtons", canvas, typeof(CanvasGroup));
            cinema.controlButtonsCanvasGroup = controls.GetComponent<CanvasGroup>();
            // The three controls sit on a row at y -400, 250 apart; being 200 wide, neighbours
            // leave 50-unit gaps.
            RectTransform root = Player.Build.Stretch("ControlButtonsRoot", controls);
            playback.controlButtonsRoot = root.gameObject;
            Player.Build.Button("PreviousButton", root, new Vector2(-250f, -400f), playback.PreviousButtonPressed);
            // Only the play/pause button's Image is handed to the playback component; the other
            // two buttons are reached only through their listeners.
            playback.playPauseButtonImage = Player.Build.Button("PlayPauseButton", root, new Vector2(0f, -400f), playback.PauseVideoPressed).GetComponent<Image>();
            Player.Build.Button("SkipButton", root, new Vector2(250f, -400f), playback.SkipButtonPressed);
            // The control row starts hidden; the stretched holder with its CanvasGroup stays
            // active.
            root.gameObject.SetActive(false);
            Player.Build.Fill(playback, 1);
            Player.Build.Fill(cinema, 1);
        }

        static Image BlackBar(string name, Transform canvas, float x)
        {
            var bar = Player.Build.Rect(name, canvas, new Vector2(x, 0f), new Vector2(240f, 1080f), typeof(Image)).GetComponent<Image>();
            // Alpha 0 makes the bars invisible until their colour changes, and with raycastTarget
            // off they never block taps on what lies beneath.
            bar.color = new Color(0f, 0f, 0f, 0f);
            bar.raycastTarget = false;
            return bar;
        }
    }
}
