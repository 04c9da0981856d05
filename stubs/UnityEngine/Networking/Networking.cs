// Stand-in for the Unity engine (UnityWebRequest module): UnityWebRequest and WWW fetch through one HttpClient on a background task and complete on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebResult
    {
        public long code;
        public byte[] data = new byte[0];
        public string error;
        public bool network;
    }

    internal static class WebFetch
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();

        internal static string Rewrite(string url)
        {
            string host = EngineHost.UrlHostOverride;
            // With EngineHost.UrlHostOverride set, an absolute http or https URL goes over plain
            // http to that host, keeping its path and query; Unity requests the URL as given.
            if (string.IsNullOrEmpty(host) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https"))
            {
                return url;
            }
            return "http://" + host + u.PathAndQuery;
        }

        internal static Task<WebResult> Start(UnityWebRequest request, string url, int timeoutSeconds)
        {
            pending.Add(request);
            // Only the URL and timeout reach the fetch, so every request is a GET whatever its
            // method field says; Unity sends the method that was set.
            return Task.Run(() => Fetch(url, timeoutSeconds));
        }

        // Called once per frame by the player loop; requests also poll themselves when read.
        internal static void PollAll()
        {
            foreach (var r in pending.ToArray())
            {
                if (r.Poll()) pending.Remove(r);
            }
        }

        static async Task<WebResult> Fetch(string url, int timeoutSeconds)
        {
            var r = new WebResult();
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    r.data = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    r.code = 200;
                    return r;
                }
                using var cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
                using HttpResponseMessage response = await client.GetAsync(url, cts.Token);
                r.code = (long)response.StatusCode;
                r.data = await response.Content.ReadAsByteArrayAsync(cts.Token);
                if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                r.network = true;
                r.error = "Request timeout";
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                r.network = true;
                r.error = "Cannot read file " + url;
            }
            catch (Exception)
            {
                r.network = true;
                r.error = "Cannot connect to destination host";
            }
            return r;
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public bool isDone { get; internal set; }
        public string text { get { return data != null ? Encoding.UTF8.GetString(data) : null; } }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish() { SetDone(); }
    }

    public class UnityWebRequest : IDisposable
    {
        Task<WebResult> task;
        int sentFrame;
        UnityWebRequestAsyncOperation operation;
        bool finished;
        bool waited;

        public string url;
        public string method = "GET";
        public int timeout;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its original operation is still returned.");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            string target = WebFetch.Rewrite(url);
            EngineHost.Record("web", method + " " + target);
            sentFrame = Time.frameCount;
            task = WebFetch.Start(this, target, timeout);
            return operation;
        }

        internal bool Poll()
        {
            if (finished) return true;
            if (task == null || Time.frameCount <= sentFrame) return false;
            // The host's frames outrun the clock: the first poll after the sending frame waits for the fetch (up to
            // 10 s), so a request to a local stand-in completes on the same frame in every run.
            if (!waited) { waited = true; task.Wait(TimeSpan.FromSeconds(10)); }
            if (!task.IsCompleted) return false;
            WebResult r = task.Result;
            finished = true;
            responseCode = r.code;
            error = r.error;
            isNetworkError = r.network;
            isHttpError = !r.network && r.code >= 400;
            if (downloadHandler != null)
            {
                downloadHandler.data = r.data;
                downloadHandler.isDone = true;
            }
            operation.Finish();
            return true;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return request.Poll(); } }
        public string url { get { return request.url; } }
        public string error { get { return isDone ? request.error : null; } }
        public byte[] bytes { get { return isDone ? request.downloadHandler.data : new byte[0]; } }
        public string text { get { return isDone ? request.downloadHandler.text : ""; } }

        // Pixels are not decoded: the placeholder takes its size from a PNG header when there is one.
        public Texture2D texture
        {
            get
            {
                byte[] d = bytes;
                int w = 1, h = 1;
                if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
                {
                    w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                    h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                    if (w <= 0 || h <= 0 || w > 8192 || h > 8192) w = h = 1;
                }
                return new Texture2D(w, h) { name = url };
            }
        }

        public void Dispose()
        {
            request.Dispose();
        }
    }
}
