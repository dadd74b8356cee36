// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Nobody is logged in until a login call,
// which succeeds, a frame later, with a local test user (one id kept for the install, the name
// "Test User"; the user has no friends). The Graph API answers the logged-in test user's queries
// about itself and its friends, and takes photo uploads (recorded, each given a new id); logged
// purchases are recorded. Every call is recorded in RecordedCalls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public static class FB
    {
        public const string TestUserName = "Test User";
        private const string TestUserIdKey = "facebook_stand_in_test_user_id";

        /// <summary>Every call made to the SDK, in order.</summary>
        public static readonly List<string> RecordedCalls = new List<string>();

        private static readonly System.Random s_Random = new System.Random();

        static FB()
        {
            EngineHost.Initializing += Reset;
        }

        // A new engine session starts with the SDK not initialized and nobody logged in.
        private static void Reset()
        {
            RecordedCalls.Clear();
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            RecordedCalls.Add("Init");
            IsInitialized = true;
            if (onInitComplete != null)
            {
                StandInRunner.After(0f, () => onInitComplete());
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            RecordedCalls.Add("LogInWithReadPermissions " + (permissions == null ? string.Empty : string.Join(",", permissions)));
            StandInRunner.After(0f, () =>
            {
                if (!IsInitialized)
                {
                    Answer(callback, new LoginResult(null, "The SDK is not initialized."));
                    return;
                }
                AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), TestUserId());
                Answer(callback, new LoginResult(AccessToken.CurrentAccessToken, null));
            });
        }

        /// <summary>Answers, for the logged-in test user, GET "/me" and "/me/friends" (any "?fields=..."
        /// gives id and name) and POST "/me/photos"; any other query, or no login, answers an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
        {
            RecordedCalls.Add("API " + method + " " + query + (formData == null ? string.Empty : " (form)"));
            StandInRunner.After(0f, () =>
            {
                if (AccessToken.CurrentAccessToken == null)
                {
                    Answer(callback, new GraphResult(null, "An active access token must be used to query information about the current user."));
                    return;
                }
                string path = query ?? string.Empty;
                int queryStart = path.IndexOf('?');
                if (queryStart >= 0)
                {
                    path = path.Substring(0, queryStart);
                }
                path = "/" + path.Trim('/');
                string userId = AccessToken.CurrentAccessToken.UserId;
                Dictionary<string, object> answer = new Dictionary<string, object>();
                if (method == HttpMethod.GET && path == "/me")
                {
                    answer["id"] = userId;
                    answer["name"] = TestUserName;
                }
                else if (method == HttpMethod.GET && path == "/me/friends")
                {
                    answer["data"] = new List<object>();
                    answer["summary"] = new Dictionary<string, object> { { "total_count", 0 } };
                }
                else if (method == HttpMethod.POST && path == "/me/photos" && formData != null)
                {
                    string photoId = NewId();
                    answer["id"] = photoId;
                    answer["post_id"] = userId + "_" + photoId;
                }
                else
                {
                    Answer(callback, new GraphResult(null, "Unsupported request: " + method + " " + query));
                    return;
                }
                Answer(callback, new GraphResult(answer, null));
            });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            RecordedCalls.Add("LogPurchase " + logPurchase + " " + currency + (parameters == null ? string.Empty : " " + parameters.Count + " parameters"));
        }

        // The test user's id, made once for the install.
        private static string TestUserId()
        {
            string id = PlayerPrefs.GetString(TestUserIdKey, string.Empty);
            if (id.Length == 0)
            {
                id = NewId();
                PlayerPrefs.SetString(TestUserIdKey, id);
            }
            return id;
        }

        // A Graph object id: 15 digits.
        private static string NewId()
        {
            return "10" + s_Random.Next(100000000, 1000000000) + s_Random.Next(1000, 10000);
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
