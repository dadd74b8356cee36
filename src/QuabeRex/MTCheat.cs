using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using QuabeRex.Utils;

namespace QuabeRex
{
    /// <summary>
    /// Cheat authorisation of this user. The authorisation server alone decides it: a token the server
    /// once granted is kept in a local file and handed back to the server, which answers whether the
    /// user is (still) authorised; the kept grant holds from the start until that answer. Listeners
    /// hear of every change.
    /// </summary>
    public class MTCheat : MonoBehaviour
    {
        private const string LOCAL_DATA_FILE = "mtcheat.dat";

        private static MTCheat _instance;
        public static MTCheat Instance
        {
            get { return _instance; }
        }

        public string baseUrl;
        public string appId;
        public string UserId;

        private bool _authorized = false;
        public bool Authorized
        {
            get { return _authorized; }
        }

        private List<MTCheatListener> _listeners = new List<MTCheatListener>();
        private bool _requesting = false;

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

        private string LocalDataPath
        {
            get { return Application.persistentDataPath + "/" + LOCAL_DATA_FILE; }
        }

        public void AddListener(MTCheatListener listener)
        {
            if (listener != null && !_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        /// <summary>
        /// Asks the server for this user's authorisation, handing it the token kept locally if any.
        /// </summary>
        public void TryLocalGetAuth()
        {
            if (_requesting || string.IsNullOrEmpty(baseUrl))
            {
                return;
            }
            string token = string.Empty;
            string localText = FileUtil.ReadAllText(LocalDataPath, null);
            if (!string.IsNullOrEmpty(localText))
            {
                MTJSONObject localData = StringUtil.DeserializeFromStringToMTJson(localText);
                if (localData != null && localData.GetString("userId", string.Empty) == UserId)
                {
                    token = localData.GetString("token", string.Empty);
                    // The authorisation the server granted holds from the start until it answers
                    // otherwise, so that only a change is heard.
                    _authorized = true;
                }
            }
            StartCoroutine(RequestAuth(token));
        }

        public void DeleteLocalDataFile()
        {
            if (File.Exists(LocalDataPath))
            {
                File.Delete(LocalDataPath);
            }
        }

        private IEnumerator RequestAuth(string token)
        {
            _requesting = true;
            MTJSONObject body = MTJSONObject.CreateDict();
            body.Add("appId", appId);
            body.Add("userId", UserId);
            body.Add("token", token);
            string jsonStr = body.ToString();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            headers["sign"] = MTSecurity.Md5Sum(jsonStr + appId);

            bool authorized = false;
            using (WWW www = new WWW(baseUrl + "/auth", FileUtil.utf8NoBOM.GetBytes(jsonStr), headers))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    MTJSONObject res = StringUtil.DeserializeFromStringToMTJson(www.text);
                    if (res != null && res.GetInt("code", -1) == 0 && res.GetBool("authorized", false))
                    {
                        authorized = true;
                        MTJSONObject localData = MTJSONObject.CreateDict();
                        localData.Add("userId", UserId);
                        localData.Add("token", res.GetString("token", string.Empty));
                        FileUtil.SafeWriteAllText(LocalDataPath, localData.ToString());
                    }
                    else
                    {
                        DeleteLocalDataFile();
                    }
                }
                else
                {
                    // Without an answer the authorisation stays as it is.
                    authorized = _authorized;
                }
            }
            _requesting = false;
            SetAuthorized(authorized);
        }

        private void SetAuthorized(bool authorized)
        {
            bool before = _authorized;
            _authorized = authorized;
            if (before != authorized)
            {
                foreach (MTCheatListener listener in _listeners.ToArray())
                {
                    listener.OnAuthorChanged(before, authorized);
                }
            }
        }
    }
}
