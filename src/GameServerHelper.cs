using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The game server. Every command is posted as signed JSON to the server url (the test server
/// when the cheat server is chosen) and its JSON answer handed to the module that asked: the save
/// (pulled once at launch, then pushed whenever the game marks it for sync), friends and visits,
/// ads, mails, activities, event robots, emergency stop and deep-link awards. The time services
/// answer plain text and go to the general url.
/// </summary>
public class GameServerHelper : MonoBehaviour
{
    public const string VisitFinishedEvent = "GameServerHelper.VisitFinishedEvent";

    private const int RET_NO_ANSWER = -1;
    private const float PULL_RETRY_INTERVAL = 30f;

    private static GameServerHelper _instance;
    public static GameServerHelper Instance
    {
        get { return _instance; }
    }

    public string signKey;
    public int version;
    public string urlCommon;
    public string urlTestCommon;
    public string urlGeneral;

    private bool _userPulled = false;
    private bool _userPulling = false;
    private float _nextPullTime = 0f;
    private bool _userPushing = false;
    private bool _syncDisabled = false;
    private bool _friendListDelayed = false;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private static UserModel User
    {
        get { return QuabeRex.Singleton<GameManager>.Instance.User; }
    }

    public string GetUrl()
    {
        if (!string.IsNullOrEmpty(CheatPanel.diyGameServerURL))
        {
            return CheatPanel.diyGameServerURL;
        }
        return GameConfig.useCheatServer ? urlTestCommon : urlCommon;
    }

    #region Requests
    private void Request(GameServerRequestCmd cmd, MTJSONObject param, GameServerRequestItem.RequestCallback callback)
    {
        StartCoroutine(Send(new GameServerRequestItem(cmd, param ?? MTJSONObject.CreateDict(), callback)));
    }

    /// <summary>
    /// Posts the request with the user's ids; the callback gets the answer's code (RET_NO_ANSWER
    /// when there was none) and the answer.
    /// </summary>
    private IEnumerator Send(GameServerRequestItem request)
    {
        UserModel user = User;
        MTJSONObject body = MTJSONObject.CreateDict();
        body.Add("cmd", request.baseItem.cmd.ToString());
        body.Add("uid", user != null ? user.devId : string.Empty);
        body.Add("fbId", user != null ? user.fbId : string.Empty);
        body.Add("version", version);
        body.Add("appVersion", GameConfig.APP_VERSION);
        body.Add("time", TimeUtil.GetUTCTimestamp());
        body.Add("data", request.baseItem.param);
        string jsonStr = body.ToString();

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        headers["sign"] = MTSecurity.Md5Sum(jsonStr + signKey);

        int ret = RET_NO_ANSWER;
        MTJSONObject res = null;
        using (WWW www = new WWW(GetUrl() + "/" + request.baseItem.cmd, FileUtil.utf8NoBOM.GetBytes(jsonStr), headers))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                res = StringUtil.DeserializeFromStringToMTJson(www.text);
                if (res != null)
                {
                    ret = res.GetInt("code", RET_NO_ANSWER);
                }
            }
            else
            {
                MTDebug.LogError("[GameServerHelper]" + request.baseItem.cmd + ": " + www.error);
            }
        }
        if (request.callback != null)
        {
            request.callback(ret, request, res);
        }
    }

    private static List<MTJSONObject> GetList(MTJSONObject res, string key)
    {
        MTJSONObject json = res != null ? res.Get(key) : null;
        return (json != null && json.list != null) ? json.list : new List<MTJSONObject>();
    }
    #endregion

    #region User data
    private void Update()
    {
        GameManager gameManager = QuabeRex.Singleton<GameManager>.Instance;
        if (!_userPulled && !_userPulling && gameManager.isLaunched && gameManager.User != null
            && Time.realtimeSinceStartup >= _nextPullTime)
        {
            PullUserData();
        }
    }

    /// <summary>
    /// Fetches the server's copy of the save once per launch. When the server holds one, it is
    /// cached for the choice between it and the local save; pushes start only after the pull.
    /// </summary>
    private void PullUserData()
    {
        _userPulling = true;
        Request(GameServerRequestCmd.pullUser, null, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            _userPulling = false;
            if (ret != 0 || CheatPanel.pullUserFailed)
            {
                _nextPullTime = Time.realtimeSinceStartup + PULL_RETRY_INTERVAL;
                return;
            }
            _userPulled = true;
            MTJSONObject serverUser = res.Get("user");
            bool differs = serverUser != null && serverUser.count > 0 && !SameProgress(UserModel.Create(false, serverUser, UserDataDeserializeType.Full), User);
            // A copy that differs waits for the player's choice; nothing is pushed before it.
            UserSyncChooseBox.UpdateCacheServerJS(differs ? serverUser : null);
            if (!differs)
            {
                QuabeRex.Singleton<GameManager>.Instance.MarkSyncUserData();
            }
            // The taps other players' visits gave the player's wishing trees.
            MTJSONObject taps = res.Get("wishingTree");
            if (taps != null && taps.isDict && User != null)
            {
                foreach (KeyValuePair<string, MTJSONObject> tree in taps.dict)
                {
                    WishingTreeModel.WishTreeType type;
                    if (Enum.TryParse(tree.Key, out type))
                    {
                        User.GetDataModel<WishingTreeModel>().SetVisitsNum(type, tree.Value.i);
                    }
                }
            }
        });
    }

    /// <summary>
    /// The same level, stars and gold: a server copy that leaves nothing to choose.
    /// </summary>
    private static bool SameProgress(UserModel serverUser, UserModel localUser)
    {
        return serverUser.CurrMaxLevel == localUser.CurrMaxLevel && serverUser.StarInfo.Star == localUser.StarInfo.Star && serverUser.Cash == localUser.Cash;
    }

    /// <summary>
    /// Pushes the save to the server. False while it cannot be sent yet (not pulled yet, the
    /// server's copy waiting for the player's choice, or a push still running); the caller tries
    /// again later.
    /// </summary>
    public bool SyncCurrUserData()
    {
        if (_syncDisabled)
        {
            return true;
        }
        UserModel user = User;
        if (user == null || !_userPulled || UserSyncChooseBox.HasCacheServerJS || _userPushing)
        {
            return false;
        }
        _userPushing = true;
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("dataVersion", user.DataVersion);
        param.Add("user", user.SerializeToJson(UserDataSerializeType.ServerFull));
        Request(GameServerRequestCmd.syncUser, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            _userPushing = false;
            if (ret == 0)
            {
                user.SyncIsDirty = false;
            }
            else if (res != null && !res.GetBool("syncable", true))
            {
                // The server no longer takes saves from this client version.
                _syncDisabled = true;
                StartCoroutine(ShowVersionLow());
            }
            else
            {
                QuabeRex.Singleton<GameManager>.Instance.MarkSyncUserData();
            }
        });
        return true;
    }
    #endregion

    /// <summary>
    /// The alert to update waits until a box may show (not while the launch is on screen).
    /// </summary>
    private IEnumerator ShowVersionLow()
    {
        while (!QuabeRex.Singleton<GameManager>.Instance.ShowVersionLow())
        {
            yield return null;
        }
    }

    #region Friends and visits
    /// <summary>
    /// Asks for the friend list; with refreshFacebookFriends the Facebook friends are read first
    /// and handed to the server.
    /// </summary>
    public void GetFriendList(bool refreshFacebookFriends)
    {
        if (refreshFacebookFriends && FacebookHelper.Instance != null && FacebookHelper.Instance.IsLoggedIn)
        {
            FacebookHelper.Instance.GetFacebookFriendIds(RequestFriendList);
        }
        else
        {
            RequestFriendList(null);
        }
    }

    private void RequestFriendList(List<string> facebookFriendIds)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        if (facebookFriendIds != null)
        {
            MTJSONObject ids = MTJSONObject.CreateList();
            foreach (string id in facebookFriendIds)
            {
                ids.Add(id);
            }
            param.Add("fbFriends", ids);
        }
        Request(GameServerRequestCmd.getFriendList, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0 && User != null)
            {
                User.UpdateFriendModels(GetList(res, "friends"), true);
            }
        });
    }

    /// <summary>
    /// Asks for the friend list after delay seconds; further asks meanwhile join that one.
    /// </summary>
    public void GetFriendListDelay(float delay)
    {
        if (!_friendListDelayed)
        {
            _friendListDelayed = true;
            StartCoroutine(GetFriendListLater(delay));
        }
    }

    private IEnumerator GetFriendListLater(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        _friendListDelayed = false;
        GetFriendList(false);
    }

    /// <summary>
    /// Asks for the friends the server recommends (the game's own characters among them); they
    /// join the friend list.
    /// </summary>
    public void GetFavoriteFriend()
    {
        Request(GameServerRequestCmd.getFavoriteFriend, null, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0 && User != null)
            {
                User.UpdateFriendModels(GetList(res, "friends"), false);
            }
        });
    }

    /// <summary>
    /// Fetches the house to visit (a random player's when visitId is empty); VisitFinishedEvent
    /// carries its data, empty when the server had none, null when the request failed. The visit
    /// taps the visited player's wishing tree of the map the visitor is on.
    /// </summary>
    public void CurrUserVisit(string visitId)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("vid", visitId ?? string.Empty);
        param.Add("tree", WishingTreeModel.GetTreeType(User.CurrentMap).ToString());
        Request(GameServerRequestCmd.visit, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            MTJSONObject visit = null;
            if (ret == 0)
            {
                visit = res.Get("visit") ?? MTJSONObject.CreateDict();
            }
            EventManager.ExecuteEvent<MTJSONObject>(VisitFinishedEvent, visit);
        });
    }
    #endregion

    /// <summary>
    /// The ad network of each place; the interstitial is then loaded when one is to be played.
    /// </summary>
    public void GetAdsInfo()
    {
        Request(GameServerRequestCmd.getAdsInfo, null, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0 && User != null && res.Get("ads") != null)
            {
                User.UpdateAdsInfo(res.Get("ads"));
                HopVideoAds.instance.TryCacheInterstitial(User);
            }
        });
    }

    #region Mails
    /// <summary>
    /// Mails received after lastTime (-1: all of them).
    /// </summary>
    public void GetMailList(int lastTime)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("lastTime", lastTime);
        Request(GameServerRequestCmd.getMailList, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0 && res.Get("mailList") != null)
            {
                MailManager.current.RequestCallBack(ret, request, res);
            }
        });
    }

    /// <summary>
    /// A friend mail of the type (a life sent, or asked for) to each of the friends; the server puts
    /// it in their mail lists.
    /// </summary>
    public void SendMail(MailData.EMailType type, List<string> uids)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("type", (int)type);
        MTJSONObject uidList = MTJSONObject.CreateList();
        foreach (string uid in uids)
        {
            uidList.Add(uid);
        }
        param.Add("uids", uidList);
        Request(GameServerRequestCmd.sendMail, param, null);
    }

    public void ReplyMail(bool accept, params string[] ids)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("accept", accept);
        MTJSONObject idList = MTJSONObject.CreateList();
        foreach (string id in ids)
        {
            idList.Add(id);
        }
        param.Add("ids", idList);
        Request(GameServerRequestCmd.replyMail, param, null);
    }

    public void GetImportantMsgList()
    {
        Request(GameServerRequestCmd.getImportantMsgList, null, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0 && res.Get("messages") != null)
            {
                MailManager.current.RequestImportantMsgCallBack(ret, request, res);
            }
        });
    }

    public void ClaimImportantMsg(string id)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("id", id);
        Request(GameServerRequestCmd.claimImportantMsg, param, null);
    }
    #endregion

    #region Activities
    /// <summary>
    /// The ids of the activities running now, given the ones this client knows.
    /// </summary>
    public void GetVaildActivityIDs(MTJSONObject localActivityIDs)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("local", localActivityIDs ?? MTJSONObject.CreateList());
        Request(GameServerRequestCmd.getActivityIds, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0)
            {
                ActivityManager.Instance.OnResponseActivityIDs(GetList(res, "activities"), res.GetLong("serverTime", 0));
            }
            else
            {
                ActivityManager.Instance.OnResponseActivityIDsFailed();
            }
        });
    }

    public void GetActivityInfo(MTJSONObject activityIDs)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("ids", activityIDs);
        Request(GameServerRequestCmd.getActivityInfo, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0)
            {
                ActivityManager.Instance.OnResponseActivitiesInfo(GetList(res, "activities"), res.GetLong("serverTime", 0));
            }
            else
            {
                ActivityManager.Instance.OnResponseActivitiesInfoFailed();
            }
        });
    }

    /// <summary>
    /// Names and pictures of count robot players for the ranking events running now.
    /// </summary>
    public void GetEventCRobotsInfo(int count)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("count", count);
        Request(GameServerRequestCmd.getRobots, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret != 0)
            {
                return;
            }
            List<MTJSONObject> robots = GetList(res, "robots");
            BalloonActivityController balloon = ActivityManager.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A, false);
            if (balloon != null)
            {
                balloon.OnGetEventCRobotsInfoResult(robots);
            }
            SnowBallActivityController snowBall = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
            if (snowBall != null)
            {
                List<EvroRel> evroRels = new List<EvroRel>();
                foreach (MTJSONObject robot in robots)
                {
                    evroRels.Add(new EvroRel(robot.GetString("fbId", string.Empty), robot.GetString("name", string.Empty)));
                }
                snowBall.OnGetEventCRobotsInfoResult(evroRels);
            }
        });
    }
    #endregion

    /// <summary>
    /// The emergency stop state (0: none) and its info; a failed request answers 0 and no info.
    /// </summary>
    public void GetEmergencyStopInfo(Action<int, MTJSONObject> callback)
    {
        Request(GameServerRequestCmd.getEmergencyStop, null, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret == 0)
            {
                callback(res.GetInt("state", 0), res.Get("info") ?? MTJSONObject.CreateDict());
            }
            else
            {
                callback(0, MTJSONObject.CreateDict());
            }
        });
    }

    /// <summary>
    /// The awards behind a deep link's key and their status; -1 when the server did not answer.
    /// </summary>
    public void GetDeepLinkAward(string awardsKey, Action<int, List<SystemAwardItem>> callback)
    {
        MTJSONObject param = MTJSONObject.CreateDict();
        param.Add("key", awardsKey);
        Request(GameServerRequestCmd.getDeepLinkAward, param, (int ret, GameServerRequestItem request, MTJSONObject res) =>
        {
            if (ret != 0)
            {
                callback(-1, null);
                return;
            }
            List<SystemAwardItem> awards = new List<SystemAwardItem>();
            foreach (MTJSONObject award in GetList(res, "awards"))
            {
                awards.Add(new SystemAwardItem(award));
            }
            callback(res.GetInt("status", 0), awards);
        });
    }

    #region Time
    public void GetRealTime(Action<WWW> callback)
    {
        StartCoroutine(GetTime("/time/real", callback));
    }

    public void GetUserTime(Action<WWW> callback)
    {
        StartCoroutine(GetTime("/time/user", callback));
    }

    /// <summary>
    /// Sets this user's clock on the server to real time plus offset seconds.
    /// </summary>
    public void SetUserTimeOffset(long offset, Action<WWW> callback)
    {
        StartCoroutine(GetTime("/time/setOffset", callback, "&offset=" + offset));
    }

    public void ResetUserTime(Action<WWW> callback)
    {
        StartCoroutine(GetTime("/time/reset", callback));
    }

    /// <summary>
    /// The time services answer the seconds since the epoch as plain text.
    /// </summary>
    private IEnumerator GetTime(string path, Action<WWW> callback, string query = "")
    {
        UserModel user = User;
        string uid = user != null ? WWW.EscapeURL(user.devId ?? string.Empty) : string.Empty;
        using (WWW www = new WWW(urlGeneral + path + "?uid=" + uid + query))
        {
            yield return www;
            if (callback != null)
            {
                callback(www);
            }
        }
    }
    #endregion
}
