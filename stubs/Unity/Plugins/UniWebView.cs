// Stand-in for the UniWebView plug-in: loads nothing; Load records the URL and prints it as Application.OpenURL
// does, then reports the page finished (status 200) at the next frame; Show/Hide record whether it is shown.
// Not the vendor's code.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public event PageFinishedDelegate OnPageFinished;

    public RectTransform ReferenceRectTransform { get; set; }
    /// <summary>The last URL loaded, and whether the web view is shown (tests and the console read them).</summary>
    public string Url { get; private set; }
    public bool Visible { get; private set; }

    public void SetBouncesEnabled(bool enabled) { }
    public void SetAcceptThirdPartyCookies(bool flag) { }

    public void Load(string url)
    {
        Url = url;
        Application.UrlOpener?.Invoke(url);
        Player.Post(() => { if (this != null && Url == url) OnPageFinished?.Invoke(this, 200, url); });
    }
    public void Show() => Visible = true;
    public void Hide() => Visible = false;
}
