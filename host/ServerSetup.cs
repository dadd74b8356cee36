using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using Servers;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the stand-in for the game's servers (stubs/Servers) and points the server addresses
    /// the game's code names at it, as the "servers" part of host/settings.json maps them: "urls"
    /// maps a URL base to the stand-in's path prefix; "data" is the stand-in's data folder (from
    /// the project root), "state" the folder (in the save folder) keeping what the servers were
    /// sent, "port" its port (0: a free one). Addresses no base matches stay as they are.
    /// </summary>
    public static class ServerSetup
    {
        // URL base -> the stand-in's address for it, longest base first.
        private static List<KeyValuePair<string, string>> s_Map = new List<KeyValuePair<string, string>>();

        public static GameServerStandIn Start(string root, string saveDir, string dataDir = null)
        {
            JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "host", "settings.json")))["servers"] as JsonObject;
            if (settings == null)
            {
                throw new InvalidDataException("host/settings.json has no \"servers\" part");
            }
            string data = dataDir ?? Path.Combine(root, (string)settings["data"] ?? Path.Combine("stubs", "Servers", "Data"));
            string state = (string)settings["state"];
            if (!string.IsNullOrEmpty(state))
            {
                state = Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(saveDir) ? ".save" : saveDir), state);
            }
            var standIn = new GameServerStandIn(data, state);
            standIn.Start(settings["port"] != null ? (int)settings["port"] : 0);

            var map = new List<KeyValuePair<string, string>>();
            if (settings["urls"] is JsonObject urls)
            {
                foreach (KeyValuePair<string, JsonNode> pair in urls)
                {
                    map.Add(new KeyValuePair<string, string>(pair.Key.TrimEnd('/'), standIn.BaseUrl + ((string)pair.Value).Trim('/')));
                }
            }
            map.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length));
            s_Map = map;
            EngineHost.MapUrl = MapUrl;
#pragma warning disable SYSLIB0014
            // The asset downloader's thread uses WebRequest.Create directly.
            foreach (KeyValuePair<string, string> pair in map)
            {
                WebRequest.RegisterPrefix(pair.Key, MappedRequestCreator.Instance);
            }
#pragma warning restore SYSLIB0014
            return standIn;
        }

        /// <summary>
        /// The stand-in's address for a URL under a mapped base; other URLs unchanged.
        /// </summary>
        public static string MapUrl(string url)
        {
            if (url == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, string> pair in s_Map)
            {
                if (url.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)
                    && (url.Length == pair.Key.Length || "/?#".IndexOf(url[pair.Key.Length]) >= 0))
                {
                    return pair.Value + url.Substring(pair.Key.Length);
                }
            }
            return url;
        }

#pragma warning disable SYSLIB0014
        private sealed class MappedRequestCreator : IWebRequestCreate
        {
            public static readonly MappedRequestCreator Instance = new MappedRequestCreator();

            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(MapUrl(uri.OriginalString));
            }
        }
#pragma warning restore SYSLIB0014
    }
}
