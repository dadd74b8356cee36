using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Facebook.Unity;
using QuabeRex;

/// <summary>
/// Facebook: login (the user's Facebook id and name go into the save, the friend list is refreshed
/// with the Facebook friends), friends, photo upload, purchase events and the players' pictures.
/// Pictures are downloaded a few at a time, kept on disk (up to localCachePicMaxCount) and in memory
/// (up to picTempMaxCount); each arrival is announced through the Picture property.
/// </summary>
public class FacebookHelper : MonoBehaviour
{
    private const string PICTURE_URL = "https://graph.facebook.com/{0}/picture?width=128&height=128";
    private const string PICTURE_FOLDER = "fbpics";
    private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

    private static FacebookHelper _instance;
    public static FacebookHelper Instance
    {
        get { return _instance; }
    }

    public bool active = false;
    public string appId;
    public string nameSpaceName;
    public string appUrlLink;

    public int localCachePicMaxCount = 20;
    public int picTempMaxCount = 25;
    public int picMaxDownloadCount = 15;

    private Dictionary<string, Sprite> _pictures = new Dictionary<string, Sprite>();
    private List<string> _pictureOrder = new List<string>();
    private List<string> _pictureQueue = new List<string>();
    private HashSet<string> _downloadingPictures = new HashSet<string>();

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        if (active && !FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
        }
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

    public bool IsLoggedIn
    {
        get { return active && FB.IsInitialized && FB.IsLoggedIn; }
    }

    private void OnInitComplete()
    {
        if (IsLoggedIn && User != null)
        {
            OnLoggedIn();
        }
    }

    /// <summary>
    /// At launch: a login kept by the Facebook SDK refreshes the user's Facebook info and friends.
    /// </summary>
    public void InitUserInfo()
    {
        if (IsLoggedIn)
        {
            OnLoggedIn();
        }
    }

    /// <summary>
    /// Logs in with Facebook; a login the player started tells of its failure.
    /// </summary>
    public void LogIn(SocialTrackSource source, bool autoLogin)
    {
        if (!active)
        {
            return;
        }
        if (!FB.IsInitialized)
        {
            FB.Init(() => LogIn(source, autoLogin));
            return;
        }
        FB.LogInWithReadPermissions(READ_PERMISSIONS, (ILoginResult result) =>
        {
            if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn)
            {
                if (!autoLogin && (result == null || !result.Cancelled))
                {
                    AlertInfo info = new AlertInfo();
                    info.content = LangConfig.Current.GetLangByKey("notice.fb.connectFailed");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_FBFailed, info, AlertType.Close);
                }
                ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), false);
                return;
            }
            OnLoggedIn();
        });
    }

    /// <summary>
    /// Reads the user's Facebook id and name into the save, then refreshes the friends.
    /// </summary>
    private void OnLoggedIn()
    {
        FB.API("/me?fields=id,name", HttpMethod.GET, (IGraphResult result) =>
        {
            UserModel user = User;
            if (user != null && string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null)
            {
                user.fbId = GetString(result.ResultDictionary, "id");
                user.FbName = GetString(result.ResultDictionary, "name");
                QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
                GameServerHelper.Instance.GetFriendList(true);
            }
            ModelBinder.OnPropChanged(ModelPropKey.FacebookLoginLogout.ToString(), true);
        });
    }

    /// <summary>
    /// The Facebook ids of the user's friends who play the game; null when they cannot be read.
    /// </summary>
    public void GetFacebookFriendIds(Action<List<string>> callback)
    {
        if (!IsLoggedIn)
        {
            callback(null);
            return;
        }
        FB.API("/me/friends?fields=id,name&limit=5000", HttpMethod.GET, (IGraphResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
            {
                callback(null);
                return;
            }
            List<string> ids = new List<string>();
            object data;
            if (result.ResultDictionary.TryGetValue("data", out data) && data is IList<object>)
            {
                foreach (object friend in (IList<object>)data)
                {
                    IDictionary<string, object> friendDict = friend as IDictionary<string, object>;
                    if (friendDict != null)
                    {
                        ids.Add(GetString(friendDict, "id"));
                    }
                }
            }
            callback(ids);
        });
    }

    private static string GetString(IDictionary<string, object> dict, string key)
    {
        object value;
        return dict.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Posts the picture to the user's photos with the title; the callback gets the photo's page,
    /// or null when it failed.
    /// </summary>
    public void UpLoadImage(byte[] image, SocialTrackSource source, string title, Action<string> callback)
    {
        if (!IsLoggedIn || image == null)
        {
            callback(null);
            return;
        }
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", image, "screenshot.png");
        form.AddField("caption", string.IsNullOrEmpty(appUrlLink) ? title : title + " " + appUrlLink);
        FB.API("/me/photos", HttpMethod.POST, (IGraphResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
            {
                callback(null);
                return;
            }
            string photoId = GetString(result.ResultDictionary, "id");
            callback(string.IsNullOrEmpty(photoId) ? null : "https://www.facebook.com/photo.php?fbid=" + photoId);
        }, form);
    }

    /// <summary>
    /// Reports a purchase to Facebook's analytics.
    /// </summary>
    public void TrackPay(float amount, string currency)
    {
        if (active && FB.IsInitialized)
        {
            FB.LogPurchase(amount, currency, null);
        }
    }

    #region Pictures
    /// <summary>
    /// The user's own picture, or the default avatar while there is none.
    /// </summary>
    public Sprite GetUserHeadPortrait()
    {
        UserModel user = User;
        Sprite picture = (user != null && !string.IsNullOrEmpty(user.fbId)) ? GetPicture(user.fbId, Tracker.GetFacebookPicLocation.None) : null;
        return picture != null ? picture : AssetUtility.CreateIconImage("Avata0", string.Empty);
    }

    /// <summary>
    /// The picture of the Facebook user, or null while it is being fetched (its arrival is
    /// announced through the Picture property with the id).
    /// </summary>
    public Sprite GetPicture(string fbId, Tracker.GetFacebookPicLocation location)
    {
        if (string.IsNullOrEmpty(fbId))
        {
            return null;
        }
        Sprite sprite;
        if (_pictures.TryGetValue(fbId, out sprite))
        {
            return sprite;
        }
        byte[] cached = null;
        if (File.Exists(PicturePath(fbId)))
        {
            cached = File.ReadAllBytes(PicturePath(fbId));
        }
        if (cached != null && (sprite = AddPicture(fbId, cached)) != null)
        {
            return sprite;
        }
        if (!_pictureQueue.Contains(fbId) && !_downloadingPictures.Contains(fbId))
        {
            _pictureQueue.Add(fbId);
        }
        return null;
    }

    private string PictureFolder
    {
        get { return Application.persistentDataPath + "/" + PICTURE_FOLDER; }
    }

    private string PicturePath(string fbId)
    {
        return PictureFolder + "/" + fbId + ".png";
    }

    private Sprite AddPicture(string fbId, byte[] data)
    {
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(data))
        {
            return null;
        }
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        _pictures[fbId] = sprite;
        _pictureOrder.Remove(fbId);
        _pictureOrder.Add(fbId);
        while (_pictureOrder.Count > picTempMaxCount)
        {
            _pictures.Remove(_pictureOrder[0]);
            _pictureOrder.RemoveAt(0);
        }
        return sprite;
    }

    private void Update()
    {
        while (_pictureQueue.Count > 0 && _downloadingPictures.Count < picMaxDownloadCount)
        {
            string fbId = _pictureQueue[0];
            _pictureQueue.RemoveAt(0);
            _downloadingPictures.Add(fbId);
            StartCoroutine(DownloadPicture(fbId));
        }
    }

    private IEnumerator DownloadPicture(string fbId)
    {
        using (WWW www = new WWW(string.Format(PICTURE_URL, fbId)))
        {
            yield return www;
            _downloadingPictures.Remove(fbId);
            if (string.IsNullOrEmpty(www.error) && www.bytes != null && AddPicture(fbId, www.bytes) != null)
            {
                SavePicture(fbId, www.bytes);
                ModelBinder.OnPropChanged(ModelPropKey.Picture.ToString(), fbId);
            }
        }
    }

    /// <summary>
    /// Keeps the picture on disk, dropping the oldest ones beyond localCachePicMaxCount.
    /// </summary>
    private void SavePicture(string fbId, byte[] data)
    {
        Directory.CreateDirectory(PictureFolder);
        File.WriteAllBytes(PicturePath(fbId), data);
        FileInfo[] files = new DirectoryInfo(PictureFolder).GetFiles("*.png");
        if (files.Length > localCachePicMaxCount)
        {
            Array.Sort(files, (FileInfo a, FileInfo b) => a.LastWriteTimeUtc.CompareTo(b.LastWriteTimeUtc));
            for (int i = 0; i < files.Length - localCachePicMaxCount; i++)
            {
                files[i].Delete();
            }
        }
    }
    #endregion
}
