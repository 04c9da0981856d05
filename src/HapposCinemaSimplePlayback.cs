/*
 * Plays a looping list of YouTube videos with house adverts between them, on top of a base player
 * that does the actual playback. Each item runs for the duration given in its JSON entry:
 * FixedUpdate counts the video timer down while the VideoPlayer plays and the image-advert timer
 * while it does not, and expiry moves on to the next item. Once houseAdvertFrequency videos have
 * started, the next advert in rotation plays, either a video by URL or a downloaded image. The
 * skip and previous buttons use the same expiry path, so they trigger adverts too.
 */
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class HapposCinemaSimplePlayback : YoutubePlayer {

    public GameObject controlButtonsRoot;
    public Sprite pauseSprite;
    public Sprite playSprite;
    public Image playPauseButtonImage;
    public Renderer imageAdvertRenderer;

    private int currentVideoIndex;
    private int currentAdvertIndex;
    private JSONArray youtubeVideoData;
    private JSONArray houseAdvertData;
    private int houseAdvertFrequency;
    /// <summary>
    /// Videos started since the last advert, compared against houseAdvertFrequency.
    /// </summary>
    private int videoCountSinceLastAdvert;

    /// <summary>
    /// Shared by YouTube videos and video adverts.
    /// </summary>
    private float videoTimer;
    private float imageAdvertTimer;
    private Texture2D imageAdvertTexture;


    public void SetupPlaylist(JSONArray youtubeVideoDataArray, JSONArray advertDataArray, int advertFrequency) {
        youtubeVideoData = youtubeVideoDataArray;
        houseAdvertData = advertDataArray;
        houseAdvertFrequency = advertFrequency;
    }


    public void PlayFirstVideo() {
        currentVideoIndex = 0;
        currentAdvertIndex = 0;
        // The first video counts as one. With frequency 2: video 1, video 2, advert (count back to
        // 0), video 3, video 4, advert.
        videoCountSinceLastAdvert = 1;
        string youtubeVideoId = youtubeVideoData[currentVideoIndex]["id"];
        PlayYoutubeVideo(youtubeVideoId);
    }

    [ContextMenu("PlayNextVideo")]
    public void PlayNextVideo() {
        currentVideoIndex++;
        // Wraps past the end back to the first video.
        if (currentVideoIndex >= youtubeVideoData.Count) {
            currentVideoIndex = 0;
        }
        string youtubeVideoId = youtubeVideoData[currentVideoIndex]["id"];
        PlayYoutubeVideo(youtubeVideoId);
        HideControlButtons();

        // Manual and automatic moves both count toward the next advert.
        videoCountSinceLastAdvert++;
    }


    [ContextMenu("PlayPreviousVideo")]
    public void PlayPreviousVideo() {
        currentVideoIndex--;
        if (currentVideoIndex < 0) {
            // Wraps before the start to the last video.
            currentVideoIndex = youtubeVideoData.Count - 1;
        }
        string youtubeVideoId = youtubeVideoData[currentVideoIndex]["id"];
        PlayYoutubeVideo(youtubeVideoId);
        HideControlButtons();

        videoCountSinceLastAdvert++;
    }

    public override void PlayYoutubeVideo(string _videoId) {
        Debug.Log("PlayYoutubeVideo: " + _videoId);
        // The duration is read at currentVideoIndex, so callers set the index before calling this.
        videoTimer = youtubeVideoData[currentVideoIndex]["duration"];
        base.PlayYoutubeVideo(_videoId);
        playPauseButtonImage.sprite = pauseSprite;
    }

    public override void UrlsLoaded() {
        base.UrlsLoaded();
        // The control buttons appear 2 s after the base player reports its URLs are loaded.
        Invoke("ShowControlButtons", 2.0f);
    }

    private void ShowControlButtons() {
        controlButtonsRoot.SetActive(true);
    }

    private void HideControlButtons() {
        controlButtonsRoot.SetActive(false);
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        // Pausing freezes videoTimer, and the image timer only runs while nothing is playing, as
        // when an image advert is shown.
        if (videoPlayer.isPlaying) {
            if (videoTimer > 0.0f) {
                videoTimer -= Time.deltaTime;
                if (videoTimer <= 0.0f) {
                    VideoTimerFinished();
                }
            }
        } else {
            if (imageAdvertTimer > 0.0f) {
                imageAdvertTimer -= Time.deltaTime;
                if (imageAdvertTimer <= 0.0f) {
                    ImageAdvertTimerFinished();
                }
            }
        }
    }

    private void VideoTimerFinished(bool skipForwards = true) {
        videoTimer = 0.0f;

        Stop();

        // An advert plays when adverts are on and the count is reached, or when there are no
        // videos; frequency 0 turns adverts off.
        if (houseAdvertFrequency != 0 && (videoCountSinceLastAdvert >= houseAdvertFrequency || youtubeVideoData.Count <= 0)) {
            ShowHouseAdvert();
        } else {
            // skipForwards is false only for the previous button.
            if (skipForwards) {
                PlayNextVideo();
            } else {
                PlayPreviousVideo();
            }
        }
    }

    private void ImageAdvertTimerFinished() {
        imageAdvertTimer = 0.0f;

        imageAdvertRenderer.gameObject.SetActive(false);

        // After an image advert videos resume, or with no videos the next advert follows.
        if (youtubeVideoData.Count > 0) {
            PlayNextVideo();
        } else {
            ShowHouseAdvert();
        }
    }


    public void ShowHouseAdvert() {
        videoCountSinceLastAdvert = 0;

        string advertType = houseAdvertData[currentAdvertIndex]["type"];
        // Only the "image" and "video" types are handled.
        if (advertType == "image") {
            string imageUrl = houseAdvertData[currentAdvertIndex]["url"];
            imageAdvertTimer = houseAdvertData[currentAdvertIndex]["duration"];
            StartCoroutine("ShowImageAdvert", imageUrl);
        } else if (advertType == "video") {
            string videoUrl = houseAdvertData[currentAdvertIndex]["url"];
            videoTimer = houseAdvertData[currentAdvertIndex]["duration"];
            PlayVideoAdvert(videoUrl);
        }

        // The advert index wraps to 0 after the last entry.
        currentAdvertIndex++;
        if (currentAdvertIndex >= houseAdvertData.Count) {
            currentAdvertIndex = 0;
        }
    }

    private void PlayVideoAdvert(string url) {
        HideControlButtons();
        // The VideoPlayer plays the advert URL directly, and its expiry goes through videoTimer
        // and VideoTimerFinished like a normal video.
        videoPlayer.url = url;
        videoPlayer.Play();
    }

    private IEnumerator ShowImageAdvert(string url) {
        HideControlButtons();

        using (WWW www = new WWW(url)) {
            yield return www;
            // The texture is applied whether or not the download succeeded.
            // The texture of the previous image advert is freed before the new one replaces it.
            Destroy(imageAdvertTexture);
            imageAdvertTexture = www.texture;
            imageAdvertRenderer.material.mainTexture = imageAdvertTexture;
            imageAdvertRenderer.gameObject.SetActive(true);
        }
    }

    public void SkipButtonPressed() {
        VideoTimerFinished();
    }

    public void PreviousButtonPressed() {
        VideoTimerFinished(false);
    }

    public void PauseVideoPressed() {
        PlayPause();
        // The sprite shows the state after the toggle: pause while playing, play while paused.
        playPauseButtonImage.sprite = videoPlayer.isPlaying ? pauseSprite : playSprite;
    }
}
