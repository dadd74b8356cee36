// Stand-in for the game's servers: the small ones. Time (the general server), the version service,
// asset download, the billing check (unpaid unless a test set it paid), the cheat authorisation (always refused),
// tracking with the ban-country lookup, and Facebook profile pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace Servers
{
    /// <summary>
    /// GET time/real, time/user, time/setOffset (&amp;offset=seconds), time/reset with ?uid=: the
    /// seconds since the epoch as plain text. A user's time is real time plus the offset set for
    /// the uid; the game server runs that user's activities and mails on it.
    /// </summary>
    internal sealed class TimeService
    {
        private readonly GameServerStandIn _host;
        private readonly JsonObject _offsets;

        public TimeService(GameServerStandIn host)
        {
            _host = host;
            _offsets = host.LoadState("time");
        }

        public long UserTime(string uid)
        {
            return GameServerStandIn.Now() + GameServerStandIn.Long(_offsets, uid ?? string.Empty);
        }

        public Reply Handle(Request request)
        {
            string uid = request.Param("uid");
            switch (request.Path.Trim('/'))
            {
                case "time/real":
                    return Reply.Text(200, GameServerStandIn.Now().ToString());
                case "time/user":
                    return Reply.Text(200, UserTime(uid).ToString());
                case "time/setOffset":
                    long offset;
                    if (uid.Length == 0 || !long.TryParse(request.Param("offset"), out offset))
                    {
                        return Reply.Text(400, "uid and offset wanted");
                    }
                    _offsets[uid] = offset;
                    _host.SaveState("time", _offsets);
                    return Reply.Text(200, UserTime(uid).ToString());
                case "time/reset":
                    _offsets.Remove(uid);
                    _host.SaveState("time", _offsets);
                    return Reply.Text(200, UserTime(uid).ToString());
                default:
                    return Reply.NotFound();
            }
        }
    }

    /// <summary>
    /// POST (the prefix itself) {appId, app, uid, client, binVersion, confVersion, ...}: the newest
    /// config version of versions.json this binVersion may take, {version, components} where
    /// components is a JSON text [{name, url}] and url is where its pack is served (GET
    /// conf/VERSION.dat), empty when the client has it already or there is no file.
    /// </summary>
    internal sealed class VersionService
    {
        private readonly GameServerStandIn _host;

        public VersionService(GameServerStandIn host)
        {
            _host = host;
        }

        public Reply Handle(Request request)
        {
            JsonObject data = _host.ReadData("versions.json") ?? new JsonObject();
            JsonArray configs = data["configs"] as JsonArray ?? new JsonArray();
            string path = request.Path.Trim('/');
            if (path.StartsWith("conf/", StringComparison.Ordinal) && request.Method == "GET")
            {
                foreach (JsonNode node in configs)
                {
                    string file = GameServerStandIn.Str(node, "file");
                    if (file.Length > 0 && path == "conf/" + GameServerStandIn.Long(node, "version") + ".dat")
                    {
                        string full = Path.Combine(_host.DataFolder, file);
                        return File.Exists(full) ? new Reply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(full) } : Reply.NotFound();
                    }
                }
                return Reply.NotFound();
            }
            JsonObject body = request.Json();
            if (path.Length > 0 || body == null)
            {
                return Reply.NotFound();
            }
            if (!GameServerStandIn.SignOk(request, GameServerStandIn.Str(data, "appKey", null)))
            {
                return Reply.Json(new JsonObject { ["code"] = 3, ["msg"] = "bad sign" });
            }
            long confVersion = GameServerStandIn.Long(body, "confVersion", -1);
            string binVersion = GameServerStandIn.Str(body, "binVersion");
            JsonObject newest = null;
            foreach (JsonNode node in configs)
            {
                if (node is JsonObject row && GameServerStandIn.CompareVersions(binVersion, GameServerStandIn.Str(row, "minBinVersion", "0")) >= 0
                    && (newest == null || GameServerStandIn.Long(row, "version") > GameServerStandIn.Long(newest, "version")))
                {
                    newest = row;
                }
            }
            long version = newest != null ? GameServerStandIn.Long(newest, "version") : confVersion;
            string url = string.Empty;
            if (newest != null && version != confVersion && GameServerStandIn.Str(newest, "file").Length > 0)
            {
                url = _host.BaseUrl + request.Service + "/conf/" + version + ".dat";
            }
            var components = new JsonArray { new JsonObject { ["name"] = "config", ["url"] = url } };
            return Reply.Json(new JsonObject { ["code"] = 0, ["version"] = version, ["components"] = components.ToJsonString(Reply.Readable) });
        }
    }

    /// <summary>
    /// GET .../NAME.HASH.EXT (the name with the file's md5 before its last extension): the file NAME.EXT
    /// of the data's assets folder when its md5 is HASH; a "Range: bytes=N-" header gets the rest
    /// from N (206).
    /// </summary>
    internal sealed class AssetService
    {
        private readonly GameServerStandIn _host;

        public AssetService(GameServerStandIn host)
        {
            _host = host;
        }

        public Reply Handle(Request request)
        {
            string fileName = Path.GetFileName(request.Path);
            string[] parts = fileName.Split('.');
            int hashIndex = -1;
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length == 32 && parts[i].TrimStart("0123456789abcdefABCDEF".ToCharArray()).Length == 0)
                {
                    hashIndex = i;
                }
            }
            if (hashIndex < 0)
            {
                return Reply.NotFound();
            }
            var nameParts = new List<string>(parts);
            nameParts.RemoveAt(hashIndex);
            string file = Path.Combine(_host.DataFolder, "assets", string.Join(".", nameParts));
            if (!File.Exists(file))
            {
                return Reply.NotFound();
            }
            byte[] bytes = File.ReadAllBytes(file);
            if (!string.Equals(GameServerStandIn.Md5Hex(bytes), parts[hashIndex], StringComparison.OrdinalIgnoreCase))
            {
                return Reply.NotFound();
            }
            var reply = new Reply { ContentType = "application/octet-stream", Body = bytes };
            string range = request.Header("Range");
            long from;
            if (range != null && range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase)
                && long.TryParse(range.Substring(6).TrimEnd('-'), out from) && from > 0)
            {
                if (from >= bytes.Length)
                {
                    return Reply.Text(416, "Range Not Satisfiable");
                }
                reply.Status = 206;
                reply.Headers["Content-Range"] = "bytes " + from + "-" + (bytes.Length - 1) + "/" + bytes.Length;
                reply.Body = new byte[bytes.Length - from];
                Array.Copy(bytes, from, reply.Body, 0, reply.Body.Length);
            }
            return reply;
        }
    }

    /// <summary>
    /// POST check {appId, iapId, transactionId, receipt}: a check answers code 1 (unpaid), or 0
    /// (paid) where a test's own call set it paid; a bad sign or a check without a transaction
    /// answers 2 (invalid). The checks are kept.
    /// </summary>
    internal sealed class BillingService
    {
        private const int CODE_PAID = 0;
        private const int CODE_UNPAID = 1;
        private const int CODE_INVALID = 2;

        private readonly GameServerStandIn _host;
        private readonly JsonObject _state;

        public BillingService(GameServerStandIn host)
        {
            _host = host;
            _state = host.LoadState("billing");
        }

        public Reply Handle(Request request)
        {
            JsonObject body = request.Json();
            if (request.Path.Trim('/') != "check" || body == null)
            {
                return Reply.NotFound();
            }
            JsonObject data = _host.ReadData("billing.json") ?? new JsonObject();
            int code = _host.TakePaidCheck(GameServerStandIn.Str(body, "iapId")) ? CODE_PAID : CODE_UNPAID;
            if (!GameServerStandIn.SignOk(request, GameServerStandIn.Str(data, "signKey", null)) || GameServerStandIn.Str(body, "transactionId").Length == 0)
            {
                code = CODE_INVALID;
            }
            GameServerStandIn.Arr(_state, "checks").Add(new JsonObject
            {
                ["iapId"] = GameServerStandIn.Str(body, "iapId"),
                ["transactionId"] = GameServerStandIn.Str(body, "transactionId"),
                ["time"] = GameServerStandIn.Now(),
                ["code"] = code
            });
            _host.SaveState("billing", _state);
            return Reply.Json(new JsonObject { ["code"] = code, ["iapId"] = GameServerStandIn.Str(body, "iapId") });
        }
    }

    /// <summary>
    /// POST auth {appId, userId, token}: never authorised; the local token is dropped by the client.
    /// </summary>
    internal sealed class CheatService
    {
        public Reply Handle(Request request)
        {
            JsonObject body = request.Json();
            if (request.Path.Trim('/') != "auth" || body == null)
            {
                return Reply.NotFound();
            }
            return Reply.Json(new JsonObject { ["code"] = 0, ["authorized"] = false, ["userId"] = GameServerStandIn.Str(body, "userId") });
        }
    }

    /// <summary>
    /// POST track.do {profile, events}: the events are kept (one JSON line each in track.log of
    /// the state folder) and counted. GET country.do: the caller's country code as plain text, by
    /// the address prefixes of country.json.
    /// </summary>
    internal sealed class TrackService
    {
        private readonly GameServerStandIn _host;
        private readonly List<JsonNode> _events = new List<JsonNode>();

        public TrackService(GameServerStandIn host)
        {
            _host = host;
        }

        public Reply Handle(Request request)
        {
            switch (request.Path.Trim('/'))
            {
                case "track.do":
                    JsonObject body = request.Json();
                    if (body == null || !(body["events"] is JsonArray events))
                    {
                        return Reply.Text(400, "events wanted");
                    }
                    var lines = new StringBuilder();
                    foreach (JsonNode e in events)
                    {
                        _events.Add(e?.DeepClone());
                        lines.Append(e?.ToJsonString(Reply.Readable)).Append('\n');
                    }
                    if (_host.StateFolder != null)
                    {
                        File.AppendAllText(Path.Combine(_host.StateFolder, "track.log"), lines.ToString());
                    }
                    return Reply.Json(new JsonObject { ["code"] = 0, ["received"] = events.Count, ["total"] = _events.Count });
                case "country.do":
                    JsonObject data = _host.ReadData("country.json") ?? new JsonObject();
                    string country = GameServerStandIn.Str(data, "default", "US");
                    int longest = -1;
                    if (data["byAddress"] is JsonObject byAddress)
                    {
                        foreach (KeyValuePair<string, JsonNode> pair in byAddress)
                        {
                            if (request.RemoteAddress.StartsWith(pair.Key, StringComparison.Ordinal) && pair.Key.Length > longest)
                            {
                                longest = pair.Key.Length;
                                country = pair.Value?.ToString();
                            }
                        }
                    }
                    return Reply.Text(200, country);
                default:
                    return Reply.NotFound();
            }
        }
    }

    /// <summary>
    /// GET FBID/picture: the player's picture, pictures/FBID.png of the data, else pictures/default.png.
    /// </summary>
    internal sealed class PictureService
    {
        private readonly GameServerStandIn _host;

        public PictureService(GameServerStandIn host)
        {
            _host = host;
        }

        public Reply Handle(Request request)
        {
            string[] parts = request.Path.Trim('/').Split('/');
            if (parts.Length != 2 || parts[1] != "picture")
            {
                return Reply.NotFound();
            }
            string folder = Path.Combine(_host.DataFolder, "pictures");
            string file = Path.Combine(folder, Path.GetFileName(parts[0]) + ".png");
            if (!File.Exists(file))
            {
                file = Path.Combine(folder, "default.png");
            }
            return File.Exists(file) ? new Reply { ContentType = "image/png", Body = File.ReadAllBytes(file) } : Reply.NotFound();
        }
    }
}
