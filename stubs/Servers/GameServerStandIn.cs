// Stand-in for the game's servers (game server, general time server, version service, asset
// download, billing check, cheat authorisation, tracking and ban country, Facebook pictures): one
// small HTTP server on 127.0.0.1. Each server the game names is answered under its own path prefix;
// the host maps the game's URL bases to them. Replies are computed from the request, the data files
// (stubs/Servers/Data) and what was sent before (kept in memory and, given a state folder, in files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// The stand-in. Path prefixes: /game-api/ and /game-test/ (game server and its test server,
    /// each with its own saves), /general/ (time), /version/ and /version-beta/ (version service),
    /// /assets/ (asset download), /billing/ (billing check: unpaid unless a test set it paid), /cheat/ (cheat
    /// authorisation: always refused), /track/ (analytics and ban country), /facebook/ (pictures).
    /// </summary>
    public sealed class GameServerStandIn : IDisposable
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Func<Request, Reply>> _routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);
        private HttpListener _listener;
        private Thread _thread;
        private readonly HashSet<string> _paidChecks = new HashSet<string>();

        internal readonly string DataFolder;
        internal readonly string StateFolder;

        /// <summary>
        /// dataFolder holds the data files; stateFolder (optional) keeps what clients sent across runs.
        /// </summary>
        public GameServerStandIn(string dataFolder, string stateFolder = null)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            StateFolder = string.IsNullOrEmpty(stateFolder) ? null : Path.GetFullPath(stateFolder);
            if (StateFolder != null)
            {
                Directory.CreateDirectory(StateFolder);
            }
            var time = new TimeService(this);
            var version = new VersionService(this);
            var track = new TrackService(this);
            _routes["game-api"] = new GameService(this, "game-api", time).Handle;
            _routes["game-test"] = new GameService(this, "game-test", time).Handle;
            _routes["general"] = time.Handle;
            _routes["version"] = version.Handle;
            _routes["version-beta"] = version.Handle;
            _routes["assets"] = new AssetService(this).Handle;
            _routes["billing"] = new BillingService(this).Handle;
            _routes["cheat"] = new CheatService().Handle;
            _routes["track"] = track.Handle;
            _routes["facebook"] = new PictureService(this).Handle;
        }

        /// <summary>
        /// http://127.0.0.1:PORT/ once started.
        /// </summary>
        public string BaseUrl { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Starts listening on 127.0.0.1 at port (0: a free one).
        /// </summary>
        public void Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port > 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port > 0 || attempt >= 5) throw;
                    continue;
                }
                _listener = listener;
                Port = p;
                BaseUrl = "http://127.0.0.1:" + p + "/";
                break;
            }
            _thread = new Thread(Serve) { IsBackground = true, Name = "GameServerStandIn" };
            _thread.Start();
        }

        /// <summary>
        /// Test hook: the next billing check of the product answers paid. Only tests call it.
        /// </summary>
        public void SetNextCheckPaid(string iapId)
        {
            lock (_paidChecks)
            {
                _paidChecks.Add(iapId);
            }
        }

        internal bool TakePaidCheck(string iapId)
        {
            lock (_paidChecks)
            {
                return _paidChecks.Remove(iapId);
            }
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                Request request = Request.Read(context.Request);
                Func<Request, Reply> route;
                if (_routes.TryGetValue(request.Service, out route))
                {
                    lock (_lock)
                    {
                        reply = route(request);
                    }
                }
                else
                {
                    reply = Reply.NotFound();
                }
            }
            catch (Exception e)
            {
                reply = Reply.Text(500, e.GetType().Name + ": " + e.Message);
            }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                foreach (KeyValuePair<string, string> h in reply.Headers)
                {
                    response.AddHeader(h.Key, h.Value);
                }
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away.
            }
        }

        #region Data and state
        /// <summary>
        /// A data file under the data folder, or null when it is missing.
        /// </summary>
        internal JsonObject ReadData(string name)
        {
            string path = Path.Combine(DataFolder, name);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
        }

        /// <summary>
        /// The state a service kept (its file in the state folder), or a new one.
        /// </summary>
        internal JsonObject LoadState(string name)
        {
            if (StateFolder != null)
            {
                string path = Path.Combine(StateFolder, name + ".json");
                if (File.Exists(path))
                {
                    JsonObject kept = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
                    if (kept != null) return kept;
                }
            }
            return new JsonObject();
        }

        internal void SaveState(string name, JsonObject state)
        {
            if (StateFolder != null)
            {
                string path = Path.Combine(StateFolder, name + ".json");
                File.WriteAllText(path + ".tmp", state.ToJsonString(Reply.Readable));
                File.Move(path + ".tmp", path, true);
            }
        }

        internal static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        internal static string Md5Hex(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        /// <summary>
        /// The clients sign a body with md5(body + key) in the "sign" header.
        /// </summary>
        internal static bool SignOk(Request request, string key)
        {
            if (string.IsNullOrEmpty(key)) return true;
            string sign = request.Header("sign");
            return sign != null && string.Equals(sign, Md5Hex(Encoding.UTF8.GetBytes(request.Text + key)), StringComparison.OrdinalIgnoreCase);
        }

        internal static string Str(JsonNode node, string key, string fallback = "")
        {
            JsonNode v = node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode x) ? x : null;
            if (v is JsonValue value)
            {
                if (value.TryGetValue(out string s)) return s;
                return value.ToJsonString();
            }
            return fallback;
        }

        internal static long Long(JsonNode node, string key, long fallback = 0)
        {
            JsonNode v = node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode x) ? x : null;
            if (v is JsonValue value)
            {
                if (value.TryGetValue(out long l)) return l;
                if (value.TryGetValue(out double d)) return (long)d;
                if (value.TryGetValue(out bool b)) return b ? 1 : 0;
                if (value.TryGetValue(out string s) && long.TryParse(s, out l)) return l;
            }
            return fallback;
        }

        internal static JsonObject Obj(JsonObject parent, string key)
        {
            JsonObject o = parent[key] as JsonObject;
            if (o == null)
            {
                o = new JsonObject();
                parent[key] = o;
            }
            return o;
        }

        internal static JsonArray Arr(JsonObject parent, string key)
        {
            JsonArray a = parent[key] as JsonArray;
            if (a == null)
            {
                a = new JsonArray();
                parent[key] = a;
            }
            return a;
        }

        internal static bool Contains(JsonArray list, string value)
        {
            foreach (JsonNode n in list)
            {
                if (n != null && n.GetValueKind() == JsonValueKind.String && n.GetValue<string>() == value) return true;
            }
            return false;
        }

        /// <summary>
        /// Compares dotted versions ("1.35.2") part by part.
        /// </summary>
        internal static int CompareVersions(string a, string b)
        {
            string[] pa = (a ?? string.Empty).Split('.');
            string[] pb = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int x, y;
                int.TryParse(i < pa.Length ? pa[i] : "0", out x);
                int.TryParse(i < pb.Length ? pb[i] : "0", out y);
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }
        #endregion
    }

    /// <summary>
    /// One request: the service (first path part), the rest of the path, query, headers and body.
    /// </summary>
    internal sealed class Request
    {
        public string Method;
        public string Service;
        public string Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;
        public string Text;
        public string RemoteAddress;

        public static Request Read(HttpListenerRequest r)
        {
            var request = new Request();
            request.Method = r.HttpMethod;
            string path = r.Url.AbsolutePath.TrimStart('/');
            int slash = path.IndexOf('/');
            request.Service = slash < 0 ? path : path.Substring(0, slash);
            request.Path = slash < 0 ? string.Empty : Uri.UnescapeDataString(path.Substring(slash + 1));
            string query = r.Url.Query.TrimStart('?');
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                request.Query[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            foreach (string key in r.Headers.AllKeys)
            {
                request.Headers[key] = r.Headers[key];
            }
            using (var body = new MemoryStream())
            {
                r.InputStream.CopyTo(body);
                request.Body = body.ToArray();
            }
            request.Text = Encoding.UTF8.GetString(request.Body);
            request.RemoteAddress = r.RemoteEndPoint != null ? r.RemoteEndPoint.Address.ToString() : string.Empty;
            return request;
        }

        public string Header(string name)
        {
            string v;
            return Headers.TryGetValue(name, out v) ? v : null;
        }

        public string Param(string name)
        {
            string v;
            return Query.TryGetValue(name, out v) ? v : string.Empty;
        }

        /// <summary>
        /// The body as a JSON object, or null.
        /// </summary>
        public JsonObject Json()
        {
            try
            {
                return JsonNode.Parse(Text) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    internal sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        internal static readonly JsonSerializerOptions Readable = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static Reply Json(JsonNode json)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(json.ToJsonString(Readable)) };
        }

        public static Reply Text(int status, string text)
        {
            return new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply NotFound()
        {
            return Text(404, "Not Found");
        }
    }
}
