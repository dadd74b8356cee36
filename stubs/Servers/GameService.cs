// Stand-in for the game's servers: the game server. Every command is a signed JSON post to
// <prefix>/<cmd> ({cmd, uid, fbId, version, appVersion, time, data}); the answer is JSON with
// "code" (0: done). It keeps each player's synced save, the taps other players' visits gave the
// player's wishing trees, Facebook friend ids, the friend mails (lives sent and asked for) waiting
// for them, replied mails, claimed messages and deep-link
// awards, and serves mails, messages, the activity schedule, robots, ads and emergency stops from
// its data files.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Servers
{
    internal sealed class GameService
    {
        private const int CODE_OK = 0;
        private const int CODE_BAD_REQUEST = 1;
        private const int CODE_REFUSED = 2;
        private const int CODE_BAD_SIGN = 3;

        // Friend mail types: a life sent, a life asked for.
        private const long MAIL_RECEIVE_LIFE = 2;
        private const long MAIL_ASK_FOR_LIFE = 3;

        // Deep-link award status: 0 given; the others name the error text the client shows.
        private const int LINK_GIVEN = 0;
        private const int LINK_CLAIMED = 1;
        private const int LINK_UNKNOWN = 2;
        private const int LINK_EXPIRED = 3;

        private readonly GameServerStandIn _host;
        private readonly string _name;
        private readonly TimeService _time;
        private readonly JsonObject _state;
        private readonly Random _random = new Random();

        public GameService(GameServerStandIn host, string name, TimeService time)
        {
            _host = host;
            _name = name;
            _time = time;
            _state = host.LoadState(name);
        }

        private JsonObject Users
        {
            get { return GameServerStandIn.Obj(_state, "users"); }
        }

        public Reply Handle(Request request)
        {
            JsonObject body = request.Json();
            if (body == null || request.Method != "POST")
            {
                return Answer(CODE_BAD_REQUEST);
            }
            JsonObject settings = _host.ReadData("game.json") ?? new JsonObject();
            if (!GameServerStandIn.SignOk(request, GameServerStandIn.Str(settings, "signKey", null)))
            {
                return Answer(CODE_BAD_SIGN);
            }
            string uid = GameServerStandIn.Str(body, "uid");
            if (string.IsNullOrEmpty(uid))
            {
                return Answer(CODE_BAD_REQUEST);
            }
            JsonObject data = body["data"] as JsonObject ?? new JsonObject();
            JsonObject user = GameServerStandIn.Obj(Users, uid);
            string fbId = GameServerStandIn.Str(body, "fbId");
            long now = _time.UserTime(uid);
            switch (request.Path.Trim('/'))
            {
                case "pullUser": return PullUser(uid, fbId);
                case "syncUser": return SyncUser(uid, user, body, data, settings);
                case "getFriendList": return GetFriendList(uid, user, data);
                case "getFavoriteFriend": return GetFavoriteFriend(uid);
                case "visit": return Visit(uid, GameServerStandIn.Str(data, "vid"), GameServerStandIn.Str(data, "tree"));
                case "getAdsInfo": return Answer(CODE_OK, "ads", (settings["ads"] ?? new JsonObject()).DeepClone());
                case "getMailList": return GetMailList(user, GameServerStandIn.Long(data, "lastTime", -1), now);
                case "sendMail": return SendMail(uid, user, data, now);
                case "replyMail": return ReplyMail(uid, user, data, now);
                case "getImportantMsgList": return GetImportantMsgList(user, now);
                case "claimImportantMsg": return Keep(GameServerStandIn.Arr(user, "claimedMessages"), GameServerStandIn.Str(data, "id"));
                case "getActivityIds": return GetActivities(null, now);
                case "getActivityInfo": return GetActivities(data["ids"] as JsonArray ?? new JsonArray(), now);
                case "getRobots": return GetRobots((int)GameServerStandIn.Long(data, "count"));
                case "getEmergencyStop": return GetEmergencyStop(settings, now);
                case "getDeepLinkAward": return GetDeepLinkAward(user, GameServerStandIn.Str(data, "key"), now);
                default: return Answer(CODE_BAD_REQUEST);
            }
        }

        private static Reply Answer(int code, string key = null, JsonNode value = null)
        {
            var json = new JsonObject { ["code"] = code };
            if (key != null)
            {
                json[key] = value;
            }
            return Reply.Json(json);
        }

        private Reply Keep(JsonArray list, string id)
        {
            if (!string.IsNullOrEmpty(id) && !GameServerStandIn.Contains(list, id))
            {
                list.Add(id);
                _host.SaveState(_name, _state);
            }
            return Answer(CODE_OK);
        }

        #region Saves
        /// <summary>
        /// The save kept for this uid, else (a new device logged in to Facebook) the one last synced
        /// with the same Facebook id; an empty object when there is none.
        /// </summary>
        private Reply PullUser(string uid, string fbId)
        {
            JsonObject save = Users[uid]?["save"] as JsonObject;
            if (save == null && !string.IsNullOrEmpty(fbId))
            {
                long newest = -1;
                foreach (KeyValuePair<string, JsonNode> pair in Users)
                {
                    JsonObject other = pair.Value as JsonObject;
                    if (other != null && other["save"] is JsonObject s && GameServerStandIn.Str(s, "fbId") == fbId && GameServerStandIn.Long(other, "syncTime") > newest)
                    {
                        newest = GameServerStandIn.Long(other, "syncTime");
                        save = s;
                    }
                }
            }
            var json = new JsonObject
            {
                ["code"] = CODE_OK,
                ["user"] = save != null ? save.DeepClone() : new JsonObject(),
                ["wishingTree"] = (Users[uid]?["wishingTree"] ?? new JsonObject()).DeepClone()
            };
            return Reply.Json(json);
        }

        /// <summary>
        /// Keeps the sent save, unless the client is older than the data's minSyncAppVersion or the
        /// kept save has a newer data version than this client writes.
        /// </summary>
        private Reply SyncUser(string uid, JsonObject user, JsonObject body, JsonObject data, JsonObject settings)
        {
            JsonObject save = data["user"] as JsonObject;
            if (save == null)
            {
                return Answer(CODE_BAD_REQUEST);
            }
            long dataVersion = GameServerStandIn.Long(data, "dataVersion", GameServerStandIn.Long(save, "dataVersion"));
            string minApp = GameServerStandIn.Str(settings, "minSyncAppVersion", null);
            bool tooOld = (minApp != null && GameServerStandIn.CompareVersions(GameServerStandIn.Str(body, "appVersion"), minApp) < 0)
                || (user["save"] != null && GameServerStandIn.Long(user, "dataVersion") > dataVersion);
            if (tooOld)
            {
                return Reply.Json(new JsonObject { ["code"] = CODE_REFUSED, ["syncable"] = false });
            }
            user["save"] = save.DeepClone();
            user["dataVersion"] = dataVersion;
            user["syncTime"] = GameServerStandIn.Now();
            _host.SaveState(_name, _state);
            return Answer(CODE_OK);
        }
        #endregion

        #region Friends and visits
        /// <summary>
        /// A player as a friend record: {uid, fbId, name, avatarId, level, maxRoom, type}.
        /// </summary>
        private static JsonObject FriendRecord(string uid, JsonObject save, int type)
        {
            return new JsonObject
            {
                ["uid"] = uid,
                ["fbId"] = GameServerStandIn.Str(save, "fbId"),
                ["name"] = GameServerStandIn.Str(save, "fbName"),
                ["avatarId"] = GameServerStandIn.Long(save, "avataId"),
                ["level"] = GameServerStandIn.Long(save["levelStatus"], "level"),
                ["maxRoom"] = string.Empty,
                ["type"] = type
            };
        }

        /// <summary>
        /// The players with a save here whose Facebook id is among the user's Facebook friends (the
        /// list last sent as fbFriends).
        /// </summary>
        private Reply GetFriendList(string uid, JsonObject user, JsonObject data)
        {
            if (data["fbFriends"] is JsonArray sent)
            {
                user["fbFriends"] = sent.DeepClone();
                _host.SaveState(_name, _state);
            }
            JsonArray fbFriends = user["fbFriends"] as JsonArray ?? new JsonArray();
            var friends = new JsonArray();
            foreach (KeyValuePair<string, JsonNode> pair in Users)
            {
                JsonObject save = pair.Value?["save"] as JsonObject;
                string fbId = GameServerStandIn.Str(save, "fbId");
                if (pair.Key != uid && save != null && fbId.Length > 0 && GameServerStandIn.Contains(fbFriends, fbId))
                {
                    friends.Add(FriendRecord(pair.Key, save, 2));
                }
            }
            return Answer(CODE_OK, "friends", friends);
        }

        /// <summary>
        /// The game's own friends from friends.json and the other players who synced here last.
        /// </summary>
        private Reply GetFavoriteFriend(string uid)
        {
            var friends = new JsonArray();
            JsonObject data = _host.ReadData("friends.json");
            if (data != null && data["friends"] is JsonArray rows)
            {
                foreach (JsonNode row in rows)
                {
                    JsonObject friend = (JsonObject)row.DeepClone();
                    friend.Remove("save");
                    friends.Add(friend);
                }
            }
            var others = new List<KeyValuePair<long, string>>();
            foreach (KeyValuePair<string, JsonNode> pair in Users)
            {
                if (pair.Key != uid && pair.Value?["save"] is JsonObject)
                {
                    others.Add(new KeyValuePair<long, string>(GameServerStandIn.Long(pair.Value, "syncTime"), pair.Key));
                }
            }
            others.Sort((a, b) => b.Key.CompareTo(a.Key));
            int max = data != null ? (int)GameServerStandIn.Long(data, "maxPlayers", 3) : 3;
            for (int i = 0; i < others.Count && i < max; i++)
            {
                friends.Add(FriendRecord(others[i].Value, (JsonObject)Users[others[i].Value]["save"], 1));
            }
            return Answer(CODE_OK, "friends", friends);
        }

        /// <summary>
        /// The game's own friend of that uid in friends.json, whose house is its "save"; null if none.
        /// </summary>
        private JsonObject GameFriend(string uid)
        {
            foreach (JsonObject row in Rows("friends.json", "friends"))
            {
                if (GameServerStandIn.Str(row, "uid") == uid)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// The save of the player to visit (any other player with a save when vid is empty; a game's
        /// own friend's from friends.json), with vid, dataVersion, vfbId and vfbName; an empty object
        /// when there is none. The visit taps the visited player's wishing tree of that name.
        /// </summary>
        private Reply Visit(string uid, string vid, string tree)
        {
            if (string.IsNullOrEmpty(vid))
            {
                var candidates = new List<string>();
                foreach (KeyValuePair<string, JsonNode> pair in Users)
                {
                    if (pair.Key != uid && pair.Value?["save"] is JsonObject)
                    {
                        candidates.Add(pair.Key);
                    }
                }
                vid = candidates.Count > 0 ? candidates[_random.Next(candidates.Count)] : null;
            }
            JsonObject target = vid != null ? Users[vid] as JsonObject ?? GameFriend(vid) : null;
            JsonObject save = target?["save"] as JsonObject;
            if (save == null)
            {
                return Answer(CODE_OK, "visit", new JsonObject());
            }
            if (Users[vid] == target && !string.IsNullOrEmpty(tree))
            {
                JsonObject taps = GameServerStandIn.Obj(target, "wishingTree");
                taps[tree] = GameServerStandIn.Long(taps, tree) + 1;
                _host.SaveState(_name, _state);
            }
            JsonObject visit = (JsonObject)save.DeepClone();
            visit["vid"] = vid;
            visit["dataVersion"] = GameServerStandIn.Long(target, "dataVersion");
            visit["vfbId"] = GameServerStandIn.Str(save, "fbId");
            visit["vfbName"] = GameServerStandIn.Str(save, "fbName");
            return Answer(CODE_OK, "visit", visit);
        }
        #endregion

        #region Mails
        /// <summary>
        /// The mails of mails.json already sent (sendTime reached) and the friend mails waiting for
        /// the user, newer than lastTime (-1: all), that the user has not replied to.
        /// </summary>
        private Reply GetMailList(JsonObject user, long lastTime, long now)
        {
            JsonArray replied = GameServerStandIn.Arr(user, "repliedMails");
            var mails = new List<JsonObject>(Rows("mails.json", "mails"));
            foreach (JsonNode mail in GameServerStandIn.Arr(user, "friendMails"))
            {
                mails.Add((JsonObject)mail);
            }
            var list = new JsonArray();
            foreach (JsonObject mail in mails)
            {
                long sendTime = GameServerStandIn.Long(mail, "sendTime");
                if (sendTime <= now && sendTime > lastTime && !GameServerStandIn.Contains(replied, GameServerStandIn.Str(mail, "id")))
                {
                    JsonObject copy = (JsonObject)mail.DeepClone();
                    if (!(copy["urlList"] is JsonArray))
                    {
                        copy["urlList"] = new JsonArray();
                    }
                    list.Add(copy);
                }
            }
            return Answer(CODE_OK, "mailList", list);
        }

        /// <summary>
        /// A friend mail of data's type from the user to each of data's uids, waiting in their mail
        /// lists until they reply.
        /// </summary>
        private Reply SendMail(string uid, JsonObject user, JsonObject data, long now)
        {
            if (!(data["uids"] is JsonArray uids))
            {
                return Answer(CODE_BAD_REQUEST);
            }
            foreach (JsonNode to in uids)
            {
                if (to != null && to.ToString().Length > 0)
                {
                    Deliver(to.ToString(), uid, user, GameServerStandIn.Long(data, "type"), now);
                }
            }
            _host.SaveState(_name, _state);
            return Answer(CODE_OK);
        }

        /// <summary>
        /// Puts a friend mail from one player (named as in the save it synced) in another's list.
        /// </summary>
        private void Deliver(string to, string fromUid, JsonObject from, long type, long now)
        {
            JsonObject save = from["save"] as JsonObject;
            GameServerStandIn.Arr(GameServerStandIn.Obj(Users, to), "friendMails").Add(new JsonObject
            {
                ["id"] = "friend_" + Guid.NewGuid().ToString("N"),
                ["type"] = type,
                ["fromUid"] = fromUid,
                ["fromfbId"] = GameServerStandIn.Str(save, "fbId"),
                ["name"] = GameServerStandIn.Str(save, "fbName"),
                ["avatarId"] = GameServerStandIn.Long(save, "avataId"),
                ["sendTime"] = now,
                ["newContent"] = string.Empty,
                ["attachment"] = string.Empty,
                ["urlList"] = new JsonArray()
            });
        }

        /// <summary>
        /// A reply (accepted or refused) takes the mails out of the user's list. An accepted ask for
        /// a life sends the asker a life.
        /// </summary>
        private Reply ReplyMail(string uid, JsonObject user, JsonObject data, long now)
        {
            JsonArray replied = GameServerStandIn.Arr(user, "repliedMails");
            JsonArray friendMails = GameServerStandIn.Arr(user, "friendMails");
            if (data["ids"] is JsonArray ids)
            {
                foreach (JsonNode id in ids)
                {
                    string s = id != null ? id.ToString() : string.Empty;
                    JsonObject mail = Find(friendMails, s) ?? Find(Rows("mails.json", "mails"), s);
                    if (mail != null && GameServerStandIn.Long(data, "accept") == 1 && GameServerStandIn.Long(mail, "type") == MAIL_ASK_FOR_LIFE)
                    {
                        Deliver(GameServerStandIn.Str(mail, "fromUid"), uid, user, MAIL_RECEIVE_LIFE, now);
                    }
                    if (mail != null && friendMails.Contains(mail))
                    {
                        friendMails.Remove(mail);
                    }
                    else if (s.Length > 0 && !GameServerStandIn.Contains(replied, s))
                    {
                        replied.Add(s);
                    }
                }
            }
            _host.SaveState(_name, _state);
            return Answer(CODE_OK);
        }

        private static JsonObject Find(IEnumerable<JsonNode> mails, string id)
        {
            foreach (JsonNode mail in mails)
            {
                if (mail is JsonObject o && GameServerStandIn.Str(o, "id") == id)
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// The announcements of messages.json showing now (startAt..endAt when given) that the user
        /// has not claimed.
        /// </summary>
        private Reply GetImportantMsgList(JsonObject user, long now)
        {
            JsonArray claimed = GameServerStandIn.Arr(user, "claimedMessages");
            var list = new JsonArray();
            foreach (JsonObject msg in Rows("messages.json", "messages"))
            {
                long endAt = GameServerStandIn.Long(msg, "endAt");
                if (GameServerStandIn.Long(msg, "startAt") <= now && (endAt == 0 || now < endAt)
                    && !GameServerStandIn.Contains(claimed, GameServerStandIn.Str(msg, "id")))
                {
                    list.Add(msg.DeepClone());
                }
            }
            return Answer(CODE_OK, "messages", list);
        }
        #endregion

        #region Activities, robots, stops, deep links
        /// <summary>
        /// The activity schedule of activities.json: each row repeats every cycleHours from epoch,
        /// open for openHours (with a preview of previewHours before); instance k has the id
        /// firstId + k. ids == null: the ids and types running now; else those activities' rows.
        /// </summary>
        private Reply GetActivities(JsonArray ids, long now)
        {
            var list = new JsonArray();
            foreach (JsonObject row in Rows("activities.json", "activities"))
            {
                long firstId = GameServerStandIn.Long(row, "firstId");
                long epoch = GameServerStandIn.Long(row, "epoch");
                long cycle = Math.Max(1, GameServerStandIn.Long(row, "cycleHours")) * 3600;
                long preview = GameServerStandIn.Long(row, "previewHours") * 3600;
                if (ids == null)
                {
                    long k = (long)Math.Floor((now + preview - epoch) / (double)cycle);
                    long startAt = epoch + k * cycle;
                    if (k >= 0 && now < startAt + GameServerStandIn.Long(row, "openHours") * 3600)
                    {
                        list.Add(new JsonObject { ["activityID"] = firstId + k, ["type"] = GameServerStandIn.Str(row, "type") });
                    }
                    continue;
                }
                foreach (JsonNode idNode in ids)
                {
                    long k = (idNode != null && long.TryParse(idNode.ToString(), out long id) ? id : -1) - firstId;
                    if (k < 0 || k >= GameServerStandIn.Long(row, "idRange", 100000))
                    {
                        continue;
                    }
                    long startAt = epoch + k * cycle;
                    JsonObject info = row["config"] is JsonObject config ? (JsonObject)config.DeepClone() : new JsonObject();
                    info["activityID"] = firstId + k;
                    info["type"] = GameServerStandIn.Str(row, "type");
                    info["startAt"] = startAt;
                    info["previewStartAt"] = preview > 0 ? startAt - preview : 0;
                    info["endAt"] = startAt + GameServerStandIn.Long(row, "openHours") * 3600;
                    list.Add(info);
                }
            }
            return Reply.Json(new JsonObject { ["code"] = CODE_OK, ["activities"] = list, ["serverTime"] = now });
        }

        /// <summary>
        /// count different robot players ({fbId, name}) picked at random from robots.json.
        /// </summary>
        private Reply GetRobots(int count)
        {
            var pool = new List<JsonObject>(Rows("robots.json", "robots"));
            var robots = new JsonArray();
            while (robots.Count < count && pool.Count > 0)
            {
                int i = _random.Next(pool.Count);
                robots.Add(pool[i].DeepClone());
                pool.RemoveAt(i);
            }
            return Answer(CODE_OK, "robots", robots);
        }

        /// <summary>
        /// The stop of game.json's "emergencyStops" whose from..to holds now: its state and info
        /// (text, stopVersions, task, hasNewVersion); state 0 when none.
        /// </summary>
        private Reply GetEmergencyStop(JsonObject settings, long now)
        {
            if (settings["emergencyStops"] is JsonArray stops)
            {
                foreach (JsonNode node in stops)
                {
                    if (node is JsonObject stop && GameServerStandIn.Long(stop, "from") <= now && now < GameServerStandIn.Long(stop, "to", long.MaxValue))
                    {
                        return Reply.Json(new JsonObject
                        {
                            ["code"] = CODE_OK,
                            ["state"] = GameServerStandIn.Long(stop, "state", 1),
                            ["info"] = (stop["info"] ?? new JsonObject()).DeepClone()
                        });
                    }
                }
            }
            return Reply.Json(new JsonObject { ["code"] = CODE_OK, ["state"] = 0, ["info"] = new JsonObject() });
        }

        /// <summary>
        /// The awards behind a link key of deeplinks.json, once per user and until the link's endAt.
        /// </summary>
        private Reply GetDeepLinkAward(JsonObject user, string key, long now)
        {
            JsonObject links = _host.ReadData("deeplinks.json");
            JsonObject link = links?["links"]?[key] as JsonObject;
            int status = LINK_GIVEN;
            JsonArray claimed = GameServerStandIn.Arr(user, "claimedLinks");
            if (link == null)
            {
                status = LINK_UNKNOWN;
            }
            else if (GameServerStandIn.Long(link, "endAt") != 0 && now >= GameServerStandIn.Long(link, "endAt"))
            {
                status = LINK_EXPIRED;
            }
            else if (GameServerStandIn.Contains(claimed, key))
            {
                status = LINK_CLAIMED;
            }
            var awards = new JsonArray();
            if (status == LINK_GIVEN)
            {
                claimed.Add(key);
                _host.SaveState(_name, _state);
                awards = (JsonArray)(link["awards"] ?? new JsonArray()).DeepClone();
            }
            return Reply.Json(new JsonObject { ["code"] = CODE_OK, ["status"] = status, ["awards"] = awards });
        }
        #endregion

        private IEnumerable<JsonObject> Rows(string file, string key)
        {
            JsonObject data = _host.ReadData(file);
            if (data != null && data[key] is JsonArray rows)
            {
                foreach (JsonNode row in rows)
                {
                    if (row is JsonObject o) yield return o;
                }
            }
        }
    }
}
