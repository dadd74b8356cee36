/*
 * Wraps the Adjust SDK component as a single scene instance. Awake picks log level and environment
 * from the cheat flag before handing off to the base component. The public methods turn game
 * milestones into Adjust event tokens and send them through SendEvent. Day-based login milestones
 * are sent once each, guarded by PlayerPrefs flags. GetIAPTrackInfo only builds a server-to-server
 * purchase payload for the caller to send; it combines the app token, the Adjust id and the
 * tracker's device id.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;
using System;
using QuabeRex.Utils;

public class AdjustHelper : Adjust
{
    private static AdjustHelper _adjustHelper = null;
    private int _lastLoginCheckTime;

    public override void Awake()
    {
        // A second instance destroys its own GameObject and returns before touching any settings,
        // so the first instance created stays the active helper.
        if (_adjustHelper != null && _adjustHelper != this)
        {
            Destroy(gameObject);
            return;
        }
        _adjustHelper = this;
        startManually = false;
        appToken = "YOUR_ADJUST_APP_TOKEN";
        adjustAppSecretInfo = new AdjustAppSecretInfo(0, 0, 0, 0, 0);

        // Cheat builds log verbosely to the sandbox, while all other builds log errors only to
        // production; GetIAPTrackInfo reports the same choice in its payload.
        if (QuabeRex.Singleton<GameManager>.Instance.IsCheat)
        {
            logLevel = AdjustLogLevel.Verbose;
            environment = AdjustEnvironment.Sandbox;
        }
        else
        {
            logLevel = AdjustLogLevel.Error;
            environment = AdjustEnvironment.Production;
        }
        // All settings above are assigned before base.Awake(), so they are in place when the base
        // component's Awake runs.
        base.Awake();
    }

    public void Login(int installUTCTime)
    {
        int nowUTC = (int)TimeUtil.GetUTCTimestamp();
        // The timestamp is in whole seconds, so repeated calls within the same second are ignored.
        if (_lastLoginCheckTime == nowUTC)
            return;
        _lastLoginCheckTime = nowUTC;
        DateTime installDate = TimeUtil.FromUTCTimestamp(installUTCTime);
        DateTime nowDate = TimeUtil.FromUTCTimestamp(nowUTC);
        // Both dates are cut to the start of their day, so the install day counts as day 1. An
        // install late one evening and a login early the next morning differ by one day, giving
        // days = 2.
        installDate = TimeUtil.GetDayStart(installDate);
        nowDate = TimeUtil.GetDayStart(nowDate);
        string token = string.Empty;
        TimeSpan ts = nowDate.Subtract(installDate);
        int days = 1 + ts.Days;
        if (days == 2)
        {
            // Each milestone fires at most once per PlayerPrefs store, and only on that exact day
            // number: a player who does not log in on day 7 never sends the day-7 event.
            if (PlayerPrefs.GetInt("AdjustHelper_Login_2", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY2";
                PlayerPrefs.SetInt("AdjustHelper_Login_2", 1);
            }
        }
        else if (days == 7)
        {
            if (PlayerPrefs.GetInt("AdjustHelper_Login_7", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY7";
                PlayerPrefs.SetInt("AdjustHelper_Login_7", 1);
            }
        }
        else if (days == 14)
        {
            if (PlayerPrefs.GetInt("AdjustHelper_Login_14", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY14";
                PlayerPrefs.SetInt("AdjustHelper_Login_14", 1);
            }
        }
        if (token.Length > 0)
        {
            SendEvent(token);
        }
    }
    public void FirstPassLevel(int level)
    {
        string token = string.Empty;
        if (level == 15)
        {
            token = "EVENT_TOKEN_PASS_LEVEL15";
        }
        else if (level == 20)
        {
            token = "EVENT_TOKEN_PASS_LEVEL20";
        }
        if (token.Length > 0)
        {
            SendEvent(token);
        }
    }
    public void PlayVideoAd()
    {
        string token = "EVENT_TOKEN_PLAY_VIDEO_AD";
        SendEvent(token);
    }
    public void FirstLoginFacebookEvent()
    {
        string token = "EVENT_TOKEN_FIRST_FACEBOOK_LOGIN";
        SendEvent(token);
    }
    public Dictionary<string, object> GetIAPTrackInfo(int num, string currency)
    {
        string token = "EVENT_TOKEN_IAP";

        // The payload is returned, not sent; the shared tracking fields are added first, then the
        // purchase fields.
        Dictionary<string, object> jObj = new Dictionary<string, object>();
        UpdateServerTrack(ref jObj);
        jObj.Add("event_token", token);
        // The amount arrives in hundredths, so num = 499 becomes a revenue of 4.99.
        jObj.Add("revenue", num / 100f);
        jObj.Add("currency", currency);
        if (environment == AdjustEnvironment.Production)
        {
            jObj.Add("environment", "production");
        }
        else
        {
            jObj.Add("environment", "sandbox");
        }
        return jObj;
    }

    private void UpdateServerTrack(ref Dictionary<string, object> jObject)
    {
        jObject.Add("app_token", appToken);
        jObject.Add("s2s", 1);
        jObject.Add("created_at", System.DateTime.Now.ToString("O"));
        jObject.Add("adid", Adjust.getAdid());
        string idKey;
        string id;
        GetIdInfo(out idKey, out id);
        jObject.Add(idKey, id);
    }

    /// <summary>
    /// Maps the tracker's device id type to its payload key; any type other than the three listed
    /// uses its enum name as the key.
    /// </summary>
    private void GetIdInfo(out string key, out string id)
    {
        QuabeRex.DeviceID trackId = Tracker.Instance.TrackId;
        id = trackId.id;
        switch (trackId.type)
        {
            case QuabeRex.DeviceIDType.IDFA:
                key = "idfa";
                return;
            case QuabeRex.DeviceIDType.IDFV:
                key = "idfv";
                return;
            case QuabeRex.DeviceIDType.AAID:
                key = "gps_adid";
                return;
        }
        key = trackId.type.ToString();
    }

    private void SendEvent(string token)
    {
        AdjustEvent e = new AdjustEvent(token);
        Adjust.trackEvent(e);
    }
}
