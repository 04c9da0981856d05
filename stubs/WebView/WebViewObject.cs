// Replacement for the unity-webview plug-in (WebViewObject): a browser stand-in that records the URL and visibility it is given.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string message);

    private bool visible;
    private Callback onMessage;
    private Callback onError;
    private Callback onLoaded;

    public int MarginLeft { get; private set; }
    public int MarginTop { get; private set; }
    public int MarginRight { get; private set; }
    public int MarginBottom { get; private set; }
    public string Url { get; private set; }

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null, bool enableWKWebView = false)
    {
        onMessage = cb;
        onError = err;
        onLoaded = ld;
    }

    /// <summary>
    /// Unlike the plug-in, which loads the page natively, this calls the loaded callback at once
    /// and never the error callback.
    /// </summary>
    public void LoadURL(string url)
    {
        Url = url;
        EngineHost.Record("webview", "load " + url);
        if (onLoaded != null)
        {
            onLoaded(url);
        }
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left;
        MarginTop = top;
        MarginRight = right;
        MarginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        visible = v;
        EngineHost.Record("webview", "visible " + (v ? "true" : "false"));
    }
}
