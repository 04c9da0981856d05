/*
 * Plays the Cinema scene against a local server and checks what the screen does with each answer.
 * Open boots the harness, runs an optional callback that sets the server's country, swaps its data
 * root or stops it, then loads the scene. Tests then advance simulated time with EngineHost and
 * check the video player's URL, the control and full-screen UI, the error icon (through Error) and
 * recorded log lines.
 */
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using CinemaServer;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class CinemaTests
    {
        /// <summary>
        /// The YoutubePlayer stub turns a video id into this watch URL, so a playlist entry's
        /// expected URL is this prefix plus its id.
        /// </summary>
        const string Youtube = "https://www.youtube.com/watch?v=";
        const string VideoAdvert = "https://cdn.cinema.example/happos/cinema/ads/advert.mp4";

        // Boots, lets the caller set the stand-in server up, loads Cinema and waits for both requests to answer.
        static CinemaScreen Open(System.Action server = null, params (string, int)[] prefs)
        {
            Harness.Boot(1, prefs);
            // The callback runs after Boot and before the scene loads, so the server is already
            // set up when the scene sends its first request.
            server?.Invoke();
            SceneManager.LoadScene("Cinema");
            EngineHost.Step(4);
            return Object.FindObjectOfType<CinemaScreen>();
        }

        static string Error(CinemaScreen cinema)
        {
            // Gives the name of the error icon's _MainTex texture while the error holder is
            // active, else null. Tests therefore compare against texture names such as
            // wifiErrorTexture, or against null for no error.
            return cinema.errorMessageHolder.activeSelf ? cinema.errorIconRenderer.material.GetTexture("_MainTex").name : null;
        }

        // A data folder holding the lookup's answer and the given playlist (or none).
        static string Root(string playlist)
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(LocalServer.Root, "geo"), Path.Combine(root, "geo"));
            // A null playlist writes no happos_cinema.json, so the playlist request finds nothing;
            // the first theory case expects the wifi error for that.
            if (playlist != null)
            {
                Directory.CreateDirectory(Path.Combine(root, "happos/cinema"));
                File.WriteAllText(Path.Combine(root, "happos/cinema/happos_cinema.json"), playlist);
            }
            return root;
        }

        [Fact]
        public void PlaylistOfTheCountryPlaysWithAdvertsControlsAndFullScreen()
        {
            CinemaScreen cinema = Open(() => LocalServer.Country = "GB");
            HapposCinemaSimplePlayback playback = cinema.happosSimplePlayback;
            VideoPlayer video = cinema.videoPlayer;
            Assert.Equal(Youtube + "BritishVid1", video.url);
            Assert.True(video.isPlaying);
            Assert.False(playback.controlButtonsRoot.activeSelf);
            // Controls are hidden when play starts and appear within 2.1 s.
            EngineHost.RunSeconds(2.1f);
            Assert.True(playback.controlButtonsRoot.activeSelf);

            // Play/Pause: a paused video's timer stands still.
            Tap("PlayPauseButton");
            Assert.False(video.isPlaying);
            Assert.Same(playback.playSprite, playback.playPauseButtonImage.sprite);
            EngineHost.RunSeconds(3f);
            Tap("PlayPauseButton");
            Assert.Same(playback.pauseSprite, playback.playPauseButtonImage.sprite);
            Assert.Equal(Youtube + "BritishVid1", video.url);

            // Previous wraps to the last video, which makes two toward the frequency of 2: Skip brings the advert.
            Tap("PreviousButton");
            Assert.Equal(Youtube + "BritishVid2", video.url);
            Assert.False(playback.controlButtonsRoot.activeSelf);
            EngineHost.RunSeconds(2.1f);
            Tap("SkipButton");
            Assert.Equal(VideoAdvert, video.url);
            Assert.True(video.isPlaying);
            // The advert ends with its JSON duration (4 s), and the list wraps forwards to the first video.
            EngineHost.RunSeconds(3.8f);
            Assert.Equal(VideoAdvert, video.url);
            // The advert lasts 4 s: 3.8 s leaves it playing, and 0.3 s more (4.1 s in total)
            // passes its end.
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(Youtube + "BritishVid1", video.url);

            // Full screen: the camera moves in, the bars turn black; a tap shows the UI, which fades after 5 s.
            Transform camera = cinema.viewCamera.transform;
            Vector3 pos = camera.localPosition;
            Quaternion rot = camera.localRotation;
            Tap("VideoScreen");
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(cinema.cameraFullScreenPos, camera.localPosition);
            Assert.Equal(Color.black, cinema.fullScreenBlackBarImageLeft.color);
            Assert.Equal(0f, cinema.backButtonCanvasGroup.alpha);
            Tap("VideoScreen");
            // The second tap shows the controls. They are fully opaque 0.6 s later and faded out
            // again after 5.5 s more, that is 6.1 s after the tap.
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(1f, cinema.controlButtonsCanvasGroup.alpha);
            EngineHost.RunSeconds(5.5f);
            Assert.Equal(0f, cinema.controlButtonsCanvasGroup.alpha);

            // Back leaves full screen to where the camera was; Back again returns to Main.
            Tap("BackButton");
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(pos, camera.localPosition);
            Assert.Equal(rot, camera.localRotation);
            Assert.Equal(0f, cinema.fullScreenBlackBarImageRight.color.a);
            Assert.Equal("Cinema", SceneManager.GetActiveScene().name);
            Tap("BackButton");
            // The 4 s cover the scene change: by then the back sound has played, Main is loaded
            // and Cinema is unloaded.
            EngineHost.RunSeconds(4f);
            Assert.True(Harness.Logged("[audio] play ui_back_button"));
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Cinema").isLoaded);
        }

        [Fact]
        public void MissingCountryFallsBackToDefaultAndItsImageAdvert()
        {
            CinemaScreen cinema = Open(() => LocalServer.Country = "FR");
            Assert.True(Harness.Logged("[log] Country code FR does not exist in json"));
            Assert.Equal(Youtube + "DefaultVid1", cinema.videoPlayer.url);
            // Frequency 1: the first video counts one, so its end brings the image advert, downloaded and shown 3 s.
            EngineHost.RunSeconds(4.1f);
            Renderer advert = cinema.happosSimplePlayback.imageAdvertRenderer;
            Assert.True(advert.gameObject.activeSelf);
            Assert.False(cinema.videoPlayer.isPlaying);
            Assert.Equal(4, advert.material.mainTexture.width);
            EngineHost.RunSeconds(3f);
            Assert.False(advert.gameObject.activeSelf);
            Assert.Equal(Youtube + "DefaultVid2", cinema.videoPlayer.url);
        }

        [Fact]
        public void FailedLookupShowsTheWifiErrorAndRefreshRetries()
        {
            // Passing LocalServer.Stop stops the server before the scene loads, so the lookup
            // fails. No record mentions the playlist file, which shows it is never requested after
            // that failure.
            CinemaScreen cinema = Open(LocalServer.Stop);
            Assert.Equal("wifiErrorTexture", Error(cinema));
            Assert.True(cinema.refreshButton.activeSelf);
            Assert.Null(cinema.videoPlayer.url);
            Assert.DoesNotContain(EngineHost.Records, r => r.Contains("happos_cinema.json"));
            LocalServer.Start();
            Tap("RefreshButton");
            EngineHost.Step(4);
            Assert.Null(Error(cinema));
            Assert.False(cinema.refreshButton.activeSelf);
            Assert.Equal(Youtube + "DefaultVid1", cinema.videoPlayer.url);
        }

        /// <summary>
        /// The frequency goes in through string.Replace on {0}, because string.Format would treat
        /// the JSON's own braces as format items and throw. The single advert is a 2 s video.
        /// </summary>
        const string NoVideos = "{\"DEFAULT\": {\"youtube\": [], \"house_ad\": {\"frequency\": {0}, \"content\": [{\"type\": \"video\", \"url\": \"" + VideoAdvert + "\", \"duration\": 2}]}}}";

        /// <summary>
        /// No playlist file gives the wifi error, frequency 0 gives the generic error, and
        /// frequency 1 with no videos plays the advert with no error.
        /// </summary>
        [Theory]
        [InlineData(null, "wifiErrorTexture", null)]
        [InlineData("0", "genericErrorTexture", null)]
        [InlineData("1", null, VideoAdvert)]
        public void PlaylistErrorsAndAdvertsOnly(string frequency, string error, string url)
        {
            CinemaScreen cinema = Open(() => LocalServer.Root = Root(frequency == null ? null : NoVideos.Replace("{0}", frequency)));
            Assert.Equal(error, Error(cinema));
            Assert.Equal(url, cinema.videoPlayer.url);
            Assert.Equal(error != null, cinema.refreshButton.activeSelf);
            if (url != null)
            {
                // Without videos, each advert's end brings the next advert.
                EngineHost.RunSeconds(2.1f);
                // At 2.1 s the 2 s advert has ended: there is one stop record and a second play
                // record of the same URL.
                Assert.True(Harness.Logged("[video] stop " + url));
                Assert.Equal(2, EngineHost.Records.FindAll(r => r == "[video] play " + url).Count);
            }
        }

        [Fact]
        public void VideoPlayerErrorShowsTheGenericError()
        {
            // In the VideoPlayer stub, a URL in FailingUrls fails preparation with a read error on
            // a later frame and raises errorReceived.
            VideoPlayer.FailingUrls.Add(Youtube + "DefaultVid1");
            try
            {
                CinemaScreen cinema = Open();
                Assert.Equal("genericErrorTexture", Error(cinema));
                Assert.False(cinema.happosSimplePlayback.controlButtonsRoot.activeSelf);
                EngineHost.RunSeconds(2.1f);
                Assert.False(cinema.happosSimplePlayback.controlButtonsRoot.activeSelf);
            }
            finally
            {
                // FailingUrls is static. Clearing it here keeps the failure from reaching later
                // tests, even when an assertion above throws.
                VideoPlayer.FailingUrls.Clear();
            }
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void VideoSoundFollowsTheSetting(int sound, bool enabled)
        {
            // The SoundEnabled preference, 1 or 0, decides whether the video's audio source
            // component is enabled.
            Assert.Equal(enabled, Open(null, ("SoundEnabled", sound)).videoPlayerAudioSource.enabled);
        }

        // Image adverts only: each download's texture replaces the last one's, which is freed.
        [Fact]
        public void AnImageAdvertFreesTheTextureItReplaces()
        {
            // Replacing video with image changes only the advert's type, since neither the advert
            // URL nor the other keys contain that word.
            CinemaScreen cinema = Open(() => LocalServer.Root = Root(NoVideos.Replace("{0}", "1").Replace("video", "image")));
            EngineHost.Step(2);
            Renderer advert = cinema.happosSimplePlayback.imageAdvertRenderer;
            Texture first = advert.material.mainTexture;
            Assert.True(advert.gameObject.activeSelf && first != null);
            EngineHost.RunSeconds(2.1f);
            Assert.NotSame(first, advert.material.mainTexture);
            // Compared with == rather than Assert.Null, because a destroyed Unity object equals
            // null under Unity's == while the reference itself is still set.
            Assert.True(first == null);
        }
    }
}
