// Part of the stand-in of the Unity engine: WWW and WWWForm (real HTTP through System.Net.Http; a coroutine may yield the WWW).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add((fieldName, contents, fileName, mimeType));
        }

        // Fields alone go url-encoded; with a file, the whole form goes as multipart, as Unity sends them.
        internal HttpContent Content()
        {
            if (m_Files.Count == 0)
                return new FormUrlEncodedContent(m_Fields);
            MultipartFormDataContent multipart = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in m_Fields)
                multipart.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var file in m_Files)
            {
                ByteArrayContent part = new ByteArrayContent(file.data ?? new byte[0]);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.mimeType);
                multipart.Add(part, file.name, file.fileName);
            }
            return multipart;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        byte[] m_Bytes = new byte[0];
        string m_Error;
        bool m_Done;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        Texture2D m_Texture;

        public WWW(string url) : this(url, (HttpContent)null) { }

        public WWW(string url, WWWForm form) : this(url, form.Content()) { }

        WWW(string url, HttpContent content)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Done = true;
                return;
            }
            // The answer is read on a worker; the frame loop waits for it and marks it done on the main thread.
            Engine.AddHttp(Send(request), () => m_Done = true);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    foreach (var h in response.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    m_ResponseHeaders = headers;
                    m_Bytes = body;
                    if (!response.IsSuccessStatusCode)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.GetBaseException().Message;
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }

        public bool isDone { get { return m_Done; } }

        /// <summary>
        /// Jumps from 0 to 1 once the answer is in, unlike Unity, whose progress climbs as the
        /// download goes on.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }

        public string error { get { return m_Done ? m_Error : null; } }

        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }

        // The picture the answer holds, where its size can be read; else a blank one.
        public Texture2D texture
        {
            get
            {
                // Made once and then kept, so every read gives back the same Texture2D, unlike
                // Unity, which makes a new Texture2D on each read of texture.
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        /// <summary>
        /// Empty in this stub: the request goes on and still finishes, unlike Unity, where
        /// disposing a WWW aborts a download in progress.
        /// </summary>
        public void Dispose() { }
    }
}
