// Replacement for the YouTube video player asset: hands the video's URL to its VideoPlayer (no network look-up).
using UnityEngine;
using UnityEngine.Video;

public class YoutubePlayer : MonoBehaviour
{
    public VideoPlayer videoPlayer;

    public string videoUrl { get; private set; }
    string loadingUrl;

    public virtual void FixedUpdate()
    {
    }

    public virtual void PlayYoutubeVideo(string _videoId)
    {
        // An id becomes its watch URL; a full URL is used as it is.
        videoUrl = _videoId != null && _videoId.Contains("://") ? _videoId : "https://www.youtube.com/watch?v=" + _videoId;
        if (videoPlayer == null)
        {
            videoPlayer = GetComponent<VideoPlayer>();
            if (videoPlayer == null)
            {
                videoPlayer = gameObject.AddComponent<VideoPlayer>();
            }
        }
        videoPlayer.url = loadingUrl = videoUrl;
        videoPlayer.prepareCompleted -= Prepared;
        videoPlayer.prepareCompleted += Prepared;
        videoPlayer.Prepare();
        videoPlayer.Play();
    }

    // UrlsLoaded follows once the VideoPlayer has prepared this video's URL (not another URL set on it since).
    void Prepared(VideoPlayer source)
    {
        if (source.url == loadingUrl)
        {
            loadingUrl = null;
            UrlsLoaded();
        }
    }

    public virtual void UrlsLoaded()
    {
    }

    public void PlayPause()
    {
        if (videoPlayer == null)
        {
            return;
        }
        if (videoPlayer.isPlaying)
        {
            videoPlayer.Pause();
        }
        else
        {
            videoPlayer.Play();
        }
    }

    public void Stop()
    {
        if (videoPlayer != null)
        {
            videoPlayer.Stop();
        }
    }
}
