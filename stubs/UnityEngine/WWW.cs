// Stand-in for the Unity engine's WWW: a real download (HttpClient, or the file for file:// URLs) that
// runs in the background; a coroutine yielding it waits until the reply is in.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        volatile float m_Progress;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Fetch(url, m_Cancel.Token));
        }

        async Task Fetch(string url, CancellationToken ct)
        {
            try
            {
                Uri uri = new Uri(url, UriKind.Absolute);
                if (uri.IsFile) { m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath, ct); return; }
                using HttpResponseMessage reply = await s_Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct);
                long total = reply.Content.Headers.ContentLength ?? -1;
                using Stream body = await reply.Content.ReadAsStreamAsync(ct);
                MemoryStream ms = new MemoryStream();
                byte[] buf = new byte[81920];
                int n;
                while ((n = await body.ReadAsync(buf, 0, buf.Length, ct)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (total > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / total);
                }
                m_Bytes = ms.ToArray();
                if (!reply.IsSuccessStatusCode) m_Error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
            }
            catch (OperationCanceledException) { m_Error = "Aborted"; }
            catch (Exception e) { m_Error = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message; }
            finally { m_Progress = 1f; m_Done = true; }
        }

        public string url { get; }
        public bool isDone => m_Done;
        public float progress => m_Progress;
        public override bool keepWaiting => !m_Done;
        // Until the reply is in, there are no bytes and no error yet.
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
    }
}
