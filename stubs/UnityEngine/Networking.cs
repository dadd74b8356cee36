// Stand-in for Unity's engine: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest doing real
// I/O. file:// (or a plain path) reads the file; http(s) goes over HttpClient to the address that
// EngineHost.MapUrl gives. A request finishes in the first frame after it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One transfer: started at once, finished (and seen as done) in the next frame.
    internal sealed class WebTransfer : AsyncOperation
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private const int DefaultTimeoutSeconds = 60;

        private readonly Task<Result> m_Task;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

        internal sealed class Result
        {
            public byte[] data = new byte[0];
            public long code;
            public string error;
            public string detail;
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public Result result { get; private set; }

        public WebTransfer(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds) : base(true)
        {
            if (!IsHttp(url))
            {
                result = ReadFile(url);
                m_Task = Task.FromResult(result);
                return;
            }
            string mapped = EngineHost.MapUrl != null ? EngineHost.MapUrl(url) ?? url : url;
            // A timeout of 0 falls back to 60 seconds here, so a longer transfer ends with
            // "Request timeout". In Unity, a UnityWebRequest timeout of 0 means the request never
            // times out, and WWW has no timeout at all.
            int timeout = timeoutSeconds > 0 ? timeoutSeconds : DefaultTimeoutSeconds;
            m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            m_Task = Send(mapped, method, body, headers, m_Cancel.Token);
        }

        private static bool IsHttp(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        private static Result ReadFile(string url)
        {
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(path.Substring(7));
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            }
            var r = new Result();
            try
            {
                r.data = File.ReadAllBytes(path);
                r.code = 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                r.error = "Cannot connect to destination host";
            }
            return r;
        }

        private static async Task<Result> Send(string url, string method, byte[] body, IDictionary<string, string> headers, CancellationToken token)
        {
            var r = new Result();
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    string contentType = null;
                    if (body != null) request.Content = new ByteArrayContent(body);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                            else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    if (request.Content != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        r.code = (long)response.StatusCode;
                        r.data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        foreach (var h in response.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                r.error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                r.error = "Cannot connect to destination host";
                r.detail = url + ": " + e.Message;
            }
            return r;
        }

        internal override void Poll()
        {
            try
            {
                // Waiting on the task stalls the thread that polls until the transfer ends or
                // times out. Unity's requests run in the background and never hold up a frame.
                m_Task.Wait();
                result = m_Task.Result;
                // Logged here, on the main thread, as Unity raises its log events there.
                if (result.detail != null) Debug.LogWarning("[Web] " + result.detail);
            }
            catch (AggregateException e)
            {
                result = new Result { error = e.InnerException != null ? e.InnerException.Message : e.Message };
            }
            Finish();
        }

        public void Abort()
        {
            m_Cancel.Cancel();
            if (!isDone)
            {
                result = new Result { error = "Request aborted" };
                Finish();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer m_Transfer;

        public WWW(string url)
        {
            this.url = url;
            m_Transfer = new WebTransfer(url, "GET", null, null, 0);
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Transfer = new WebTransfer(url, postData != null ? "POST" : "GET", postData, headers, 0);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Transfer.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }

        private WebTransfer.Result Result
        {
            get
            {
                if (!isDone) throw new UnityException("WWW is not ready downloading yet");
                return m_Transfer.result;
            }
        }

        // As Unity's WWW: a network failure, or an HTTP status of 400 and above.
        public string error
        {
            get
            {
                if (!isDone) return null;
                WebTransfer.Result r = m_Transfer.result;
                if (r.error != null) return r.error;
                return r.code >= 400 ? r.code + " " + ((System.Net.HttpStatusCode)r.code) : null;
            }
        }

        public byte[] bytes { get { return Result.data; } }
        public string text { get { return Decode(Result.data); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(Result.data);
                return t;
            }
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        // Form-style escaping as Unity's: spaces become '+', other reserved bytes %xx (lower case).
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        internal static string Decode(byte[] data)
        {
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        public void Dispose()
        {
            if (!m_Transfer.isDone) m_Transfer.Abort();
        }
    }

    // The fields of a form, kept for whatever takes the form.
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            // The fileName argument is ignored here and only the bytes are kept. Unity's WWWForm
            // sends the file name with the part in a multipart form.
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];

        public byte[] data { get { return m_Data; } }
        public string text { get { return WWW.Decode(m_Data); } }
        /// <summary>
        /// This body is empty. Unity's DownloadHandler.Dispose frees the handler's native buffer.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // A GET request; it finishes in the first frame after it was sent (see WebTransfer).
    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string m_Url;
        private WebTransfer m_Transfer;

        private UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            m_Url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, new DownloadHandlerBuffer()); }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send()
        {
            if (m_Transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Transfer = new WebTransfer(m_Url, "GET", null, m_Headers, 0);
            m_Transfer.completed += t =>
            {
                if (downloadHandler != null) downloadHandler.m_Data = m_Transfer.result.data;
            };
            return m_Transfer;
        }

        public bool isDone { get { return m_Transfer != null && m_Transfer.isDone; } }

        // A network failure (not an HTTP status).
        public bool isError { get { return isDone && m_Transfer.result.error != null; } }
        public long responseCode { get { return isDone && m_Transfer.result.error == null ? m_Transfer.result.code : -1; } }
        public string error { get { return isDone ? m_Transfer.result.error ?? (m_Transfer.result.code >= 400 ? "HTTP/1.1 " + m_Transfer.result.code + " " + (System.Net.HttpStatusCode)m_Transfer.result.code : null) : null; } }
        public ulong downloadedBytes { get { return isDone ? (ulong)m_Transfer.result.data.Length : 0UL; } }

        public void Abort()
        {
            if (m_Transfer != null) m_Transfer.Abort();
        }

        public void Dispose()
        {
            if (m_Transfer != null && !m_Transfer.isDone) m_Transfer.Abort();
        }
    }
}
