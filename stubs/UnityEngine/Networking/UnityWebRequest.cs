// Part of the stand-in of the Unity engine: UnityWebRequest, doing real HTTP with System.Net.Http (finished on the main thread by EngineHost.Frame).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        /// <summary>
        /// Always 1 in this stub, even before the request is sent, unlike Unity, which reports how
        /// much of the body has been uploaded so far.
        /// </summary>
        public float progress { get { return 1f; } }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        internal bool m_Done;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get { return m_Done; } }
        public void Dispose() { }

        internal virtual void Received(byte[] body)
        {
            m_Data = body;
            m_Done = true;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        /// <summary>
        /// 0 until the request is done, then 1, unlike Unity, whose operation reports the progress
        /// in between.
        /// </summary>
        public override float progress { get { return isDone ? 1f : 0f; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders;
        UnityWebRequestAsyncOperation m_Operation;
        bool m_Done;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get { return m_Done; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public ulong downloadedBytes { get; private set; }
        /// <summary>
        /// Goes straight to 1 when the request finishes, unlike Unity, whose download progress
        /// climbs as body data arrives.
        /// </summary>
        public float downloadProgress { get { return m_Done ? 1f : m_Operation == null ? -1f : 0f; } }

        public UnityWebRequest() { }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        // Form data already URL-encoded ("a=1&b=2"), sent as application/x-www-form-urlencoded.

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_Headers[name] = value ?? "";
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Engine.AddHttp(Task.CompletedTask, () => Finish(Result.ConnectionError, 0, null, null, e.Message));
                return m_Operation;
            }
            CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            Task<(int, byte[], Dictionary<string, string>, string)> task = Exchange(message, cts);
            Engine.AddHttp(task, () =>
            {
                (int code, byte[] body, Dictionary<string, string> headers, string failure) = task.Result;
                if (failure != null)
                    Finish(Result.ConnectionError, 0, null, null, failure);
                else if (code >= 400)
                    Finish(Result.ProtocolError, code, body, headers, "HTTP/1.1 " + code + " " + ReasonPhrase(code));
                else
                    Finish(Result.Success, code, body, headers, null);
            });
            return m_Operation;
        }

        HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), new Uri(url));
            string contentType = null;
            foreach (KeyValuePair<string, string> h in m_Headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    contentType = h.Value;
                else
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (uploadHandler != null && uploadHandler.data != null)
            {
                ByteArrayContent content = new ByteArrayContent(uploadHandler.data);
                content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType ?? "application/octet-stream");
                message.Content = content;
            }
            return message;
        }

        static async Task<(int, byte[], Dictionary<string, string>, string)> Exchange(HttpRequestMessage message, CancellationTokenSource cts)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(message, cts.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                        headers[h.Key] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                        headers[h.Key] = string.Join(", ", h.Value);
                    return ((int)response.StatusCode, body, headers, null);
                }
            }
            catch (OperationCanceledException)
            {
                return (0, null, null, "Request timeout");
            }
            catch (HttpRequestException)
            {
                return (0, null, null, "Cannot connect to destination host");
            }
            catch (Exception e)
            {
                return (0, null, null, e.Message);
            }
            finally
            {
                cts.Dispose();
            }
        }

        void Finish(Result r, int code, byte[] body, Dictionary<string, string> headers, string err)
        {
            result = r;
            responseCode = code;
            error = err;
            m_ResponseHeaders = headers;
            if (body != null)
            {
                downloadedBytes = (ulong)body.Length;
                downloadHandler?.Received(body);
            }
            m_Done = true;
            m_Operation.Complete();
        }

        static string ReasonPhrase(int code)
        {
            string s = ((System.Net.HttpStatusCode)code).ToString();
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (char.IsUpper(c) && sb.Length > 0)
                    sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the handlers are disposed: the exchange runs on and Finish still completes the
        /// operation later, unlike Unity, where disposing a request in flight aborts it.
        /// </summary>
        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
