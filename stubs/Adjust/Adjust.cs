// Stand-in for the Adjust SDK (com.adjust.sdk): the Adjust component, which starts the SDK with
// its settings on Awake (unless started manually), and tracks events. Nothing is sent anywhere:
// every call is recorded in RecordedCalls, one line each ("start ...", "trackEvent TOKEN").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress,
    }

    /// <summary>The app secret the SDK signs its requests with.</summary>
    public class AdjustAppSecretInfo
    {
        public readonly long secretId;
        public readonly long info1;
        public readonly long info2;
        public readonly long info3;
        public readonly long info4;

        public AdjustAppSecretInfo(long secretId, long info1, long info2, long info3, long info4)
        {
            this.secretId = secretId;
            this.info1 = info1;
            this.info2 = info2;
            this.info3 = info3;
            this.info4 = info4;
        }
    }

    public class AdjustEvent
    {
        private readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public string EventToken
        {
            get { return eventToken; }
        }
    }

    public class Adjust : MonoBehaviour
    {
        private const string AdidKey = "adjust_stand_in_adid";

        /// <summary>Every call made to the SDK, in order.</summary>
        public static readonly List<string> RecordedCalls = new List<string>();

        private static bool s_Started;

        static Adjust()
        {
            EngineHost.Initializing += Reset;
        }

        // A new engine session starts with the SDK not started.
        private static void Reset()
        {
            RecordedCalls.Clear();
            s_Started = false;
        }

        public string appToken;
        public bool startManually;
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public AdjustAppSecretInfo adjustAppSecretInfo;

        public virtual void Awake()
        {
            if (startManually)
            {
                return;
            }
            DontDestroyOnLoad(transform.gameObject);
            RecordedCalls.Add(string.Format("start appToken={0} environment={1} logLevel={2} secretId={3}", appToken, environment, logLevel,
                adjustAppSecretInfo == null ? "none" : adjustAppSecretInfo.secretId.ToString()));
            s_Started = true;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                Debug.Log("[Adjust]: Missing event to track.");
                return;
            }
            RecordedCalls.Add("trackEvent " + adjustEvent.EventToken);
        }

        /// <summary>The device's Adjust id: none before the SDK started, then one id kept for the
        /// install.</summary>
        public static string getAdid()
        {
            RecordedCalls.Add("getAdid");
            if (!s_Started)
            {
                return null;
            }
            string adid = PlayerPrefs.GetString(AdidKey, string.Empty);
            if (adid.Length == 0)
            {
                adid = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(AdidKey, adid);
            }
            return adid;
        }
    }
}
