// Stand-in for unity-webview's WebViewObject component: shows no page; records the URLs loaded,
// the scripts evaluated and the visibility; a load reports loaded at once, and the host delivers
// a page's message with CallFromJS.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> _Callback;
    Action<string> _Loaded;

    public List<string> Urls { get; } = new List<string>();
    public List<string> Scripts { get; } = new List<string>();
    public bool IsVisible { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "",
        Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        _Callback = cb;
        _Loaded = ld;
    }

    public void LoadURL(string url)
    {
        Urls.Add(url);
        _Loaded?.Invoke(url);
    }

    public void EvaluateJS(string js) => Scripts.Add(js);

    public void SetVisibility(bool v) => IsVisible = v;

    /// <summary>Host-only: the page sends a message (e.g. "close", "success").</summary>
    public void CallFromJS(string message) => _Callback?.Invoke(message);
}
