// Stand-in for WebViewObject (the native web-view plug-in): nothing is drawn, but a page is really fetched — a
// file:// page read from disk, an http(s) page on this machine (loopback) requested over HTTP; a page elsewhere
// answers with an error, as this machine reaches no other host — and the loaded or error callback runs on the
// main thread (in Update) when that is done. Margins and visibility are kept.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    private Action<string> m_OnJS;
    private Action<string> m_OnError;
    private Action<string> m_OnLoaded;
    private Task<string> m_Loading;
    private string m_Url;
    private bool m_Visible;
    private int m_Left, m_Top, m_Right, m_Bottom;

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        m_OnJS = cb;
        m_OnError = err;
        m_OnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        m_Url = url;
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            m_Loading = Task.FromException<string>(new ArgumentException("Bad URL: " + url));
        }
        else if (uri.IsFile)
        {
            m_Loading = File.Exists(uri.LocalPath) ? Task.FromResult(url) : Task.FromException<string>(new FileNotFoundException("Not found: " + uri.LocalPath));
        }
        else if (!uri.IsLoopback)
        {
            m_Loading = Task.FromException<string>(new HttpRequestException("No route to " + uri.Host));
        }
        else
        {
            m_Loading = FetchAsync(uri);
        }
    }

    private static async Task<string> FetchAsync(Uri uri)
    {
        using (HttpResponseMessage response = await s_Http.GetAsync(uri).ConfigureAwait(false))
        {
            response.EnsureSuccessStatusCode();
            return uri.ToString();
        }
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        m_Left = left;
        m_Top = top;
        m_Right = right;
        m_Bottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        m_Visible = v;
    }

    private void Update()
    {
        if (m_Loading == null || !m_Loading.IsCompleted)
        {
            return;
        }
        Task<string> done = m_Loading;
        m_Loading = null;
        if (done.Status == TaskStatus.RanToCompletion)
        {
            if (m_OnLoaded != null)
            {
                m_OnLoaded(done.Result);
            }
        }
        else if (m_OnError != null)
        {
            Exception e = done.Exception != null ? done.Exception.GetBaseException() : null;
            m_OnError(e != null ? e.Message : "load cancelled: " + m_Url);
        }
    }
}
