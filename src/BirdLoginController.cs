/*
 * Keeps a per-user countdown, a day counter and five per-day claim flags in a BirdLoginUserModel
 * that the game manager's user holds, and updates it through a persistent singleton. While
 * purchaseGift is set, Update takes whole seconds of unscaled time off timeLeft and catches up
 * with the UTC clock. Execute, run through IOrderAction, reconciles the day counter and the
 * remaining time once after each map entry and raises events for listeners. GetAssetState checks
 * for a fixed asset bundle and starts its download when the bundle is missing, announcing
 * completion through another event.
 */
using UnityEngine;
using System;
using QuabeRex;
using Utils = QuabeRex.Utils;

public class BirdLoginController : MonoBehaviour, IOrderAction
{
	static BirdLoginController _instance = null;

    /// <summary>
    /// Creates the controller on first access, on a new GameObject marked DontDestroyOnLoad so that
    /// it and its Update loop survive scene changes; later calls return the same component.
    /// </summary>
    public static BirdLoginController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObject = new GameObject("BirdLoginController");
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<BirdLoginController>();
            }
            return _instance;
        }
    }

	/// <summary>
	/// Looks the model up through the game manager on every call; nothing is cached in this class.
	/// </summary>
	public BirdLoginUserModel GetUserModel()
	{
		return GameManager.Instance.User.GetDataModel<BirdLoginUserModel>();
	}

    /// <summary>
    /// Matches the five claim flags in BirdLoginUserModel, whose HasRewardGot and SetAwardGet
    /// handle days 1 to 5.
    /// </summary>
    public const int BIRD_LOGIN_MAXDAY_COUNT = 5;
    public const string EVENT_STATE_CHANGED = "BirdLoginController.StateChanged";
    public const string EVENT_DAYCOUNT_CHANGED = "BirdLoginController.DayCountChanged";

    /// <summary>
    /// Works at most once per map entry: OnFinishedEnterMapScene clears _sceneCheckMark, this sets
    /// it, and nothing runs until the main map scene is active. It returns false on every path.
    /// </summary>
    public bool Execute()
    {
        if (GetUserModel().purchaseGift)
        {
            if (!_sceneCheckMark && GameManager.Instance.IsActiveMainMapScene())
            {
                int crossDayCount;
                long currTimestamp = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
                // Counts the day boundaries crossed since openDayRefreshTime at hour
                // TimeManager.HourOfCossDay. Two boundaries add 2 to openDay, and moving the
                // refresh time to now keeps those days from being counted again.
                if (TimeManager.IsCrossDay(currTimestamp, GetUserModel().openDayRefreshTime, TimeManager.HourOfCossDay, out crossDayCount))
                {
                    GetUserModel().openDay += crossDayCount;
                    GetUserModel().openDayRefreshTime = currTimestamp;
                    EventManager.ExecuteEvent(EVENT_DAYCOUNT_CHANGED);
                }
                // lastRefreshTime only moves forward here, so a device clock set earlier than the
                // saved value does not rewind it.
                GetUserModel().lastRefreshTime = Math.Max(GetUserModel().lastRefreshTime, currTimestamp);
                // Caps timeLeft by the span that has elapsed. With duration 3600, firstRecordTime
                // 1000 and lastRefreshTime 2000 the cap is 2600: a saved timeLeft of 3000 drops to
                // 2600, while 2000 stays.
                GetUserModel().timeLeft = Math.Min(GetUserModel().timeLeft, GetUserModel().duration - (GetUserModel().lastRefreshTime - GetUserModel().firstRecordTime));
                // Raised on every pass, whether or not a day was crossed, so listeners refresh
                // after each map entry.
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
                _sceneCheckMark = true;
            }
        }
        return false;
    }

    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ExplainPopup.prefab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon2.prefab";
    
    /// <summary>
    /// Returns 0 when purchaseGift is false, 2 when the bundle is already present, and 1 after
    /// starting its download; completion comes later as EVENT_ASSET_DOWNLOAD_COMPLETE.
    /// </summary>
    public int GetAssetState()
    {
		if (Instance.GetUserModel().purchaseGift)
		{
			bool isExist = !(AssetBundleManager.Instance.HasMissingAssets(true, new string[] { "valentinesale.ab" }));
			if (isExist)
			{
				return 2;
			}
			else
			{
				// Removes any earlier subscription before adding one, so repeated calls while the
				// bundle is missing do not add the handler again.
				EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
				EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
				// Raises the bundle's download priority before requesting it.
				AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, new string[] { "valentinesale.ab" });
				AssetBundleManager.Instance.DownloadMissingAssets(true, new string[] { "valentinesale.ab" });
				return 1;
			}
		}
        return 0;
    }

    public const string EVENT_ASSET_DOWNLOAD_COMPLETE = "BirdLoginController.AssetDownLoadComplete";
	
    /// <summary>
    /// Subscribes to map-entry completion, which re-arms Execute, and to cutscene completion, which
    /// can raise EVENT_STATE_CHANGED.
    /// </summary>
    private void Start()
    {
        _deltaBuff = 0;
		EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnFinishedEnterMapScene);
		EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
    }

    /// <summary>
    /// Set once Execute has reconciled. Each finished map-entry animation clears it, so the next
    /// Execute runs again.
    /// </summary>
    bool _sceneCheckMark = false;
    private void OnFinishedEnterMapScene(bool changeScene)
    {
        _sceneCheckMark = false;
    }

    private void OnCutsceneComplete(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        // Only whether the path matches counts here; the index itself is not used.
        if (GetIsBirdLoginCutscene(cutscene.path) != -1)
        {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    /// <summary>
    /// Maps a cutscene path to 1, 2 or 5, depending on which configured group of three paths it
    /// equals, or to -1 when none match. Equals is called on the argument, so the path must not be
    /// null.
    /// </summary>
    private int GetIsBirdLoginCutscene(string cutscenePathValue)
    {
        int cutsceneIndex = -1;
        if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_House)
              || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_Island)
              || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_Downtown))
        {
            cutsceneIndex = 1;
        }
        else if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_House)
            || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Island)
            || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Downtown))
        {
            cutsceneIndex = 2;
        }
        else if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_House)
            || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_Island)
            || cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_Downtown))
        {
            cutsceneIndex = 5;
        }
        return cutsceneIndex;
    }

    /// <summary>
    /// Called for every completed missing-asset download, not just this bundle's. It rechecks the
    /// bundle, does nothing while the bundle is still missing, and stays subscribed for later
    /// downloads.
    /// </summary>
    private void OnResDownloadComplete(AssetInfo assetInfo)
    {
        bool isExist = !(AssetBundleManager.Instance.HasMissingAssets(true, new string[] { "valentinesale.ab" }));
        if (isExist)
        {
            // If purchaseGift has been cleared in the meantime, it stops listening instead of
            // announcing the download.
            if (Instance.GetUserModel().purchaseGift)
			{
				EventManager.ExecuteEvent(EVENT_ASSET_DOWNLOAD_COMPLETE);
			}
			else
			{
				EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
			}
        }
    }

    /// <summary>
    /// Unscaled seconds not yet applied to the timers; only whole seconds are taken out, and the
    /// fraction carries over.
    /// </summary>
    float _deltaBuff = 0;
    private void Update()
    {
        // Counts down only while purchaseGift is set, using unscaled time so that Time.timeScale
        // does not slow it.
        if (GetUserModel().purchaseGift)
        {
            _deltaBuff += Time.unscaledDeltaTime;
            if (_deltaBuff < 1)
            {
                return;
            }
            int sec = (int)_deltaBuff;
            // For example, 1.3 accumulated gives sec 1 and leaves 0.3 for later frames.
            _deltaBuff -= sec;

            GetUserModel().lastRefreshTime += sec;
            long currTimestamp = Utils.TimeUtil.GetUTCTimestamp();
            // Compares the frame-advanced value with the UTC clock. A gap of a second or more,
            // such as after a stretch with no frames, is added to both timers: lastRefreshTime 100
            // becomes 101 from frames, now is 105, so the gap of 4 sets it to 105 and timeLeft
            // drops by 5 in all. A clock that is behind is not corrected for.
            long clockGap = currTimestamp - GetUserModel().lastRefreshTime;
            if (clockGap >= 1)
            {
                GetUserModel().lastRefreshTime += clockGap;
            }
            if (GetUserModel().timeLeft > 0)
            {
                GetUserModel().timeLeft -= sec;
                if (clockGap >= 1)
                {
                    GetUserModel().timeLeft -= clockGap;
                }
                // Stops this countdown at zero.
                if (GetUserModel().timeLeft <= 0)
                {
                    GetUserModel().timeLeft = 0;
                }
            }
        }
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ValentineBird;
    }
}

/// <summary>
/// Saved per-user state: the purchase flag, timestamps and seconds for the countdown, the day
/// counter, and one claim flag for each of days 1 to 5.
/// </summary>
public class BirdLoginUserModel : IDataModel
{
    public bool purchaseGift = false;
    public long firstRecordTime = 0;
    public long lastRefreshTime = 0;
    public long duration = 0;
    public double timeLeft = 0;
    public int openDay = 0;
    public long openDayRefreshTime = 0;

    public bool firstGet = false;
    public bool secondGet = false;
    public bool thirdGet = false;
    public bool fourthGet = false;
    public bool fifthGet = false;

    /// <summary>
    /// Counts the claimed days, from 0 to 5.
    /// </summary>
    public int HasGotNum()
    {
        int num = 0;
        if(firstGet)
            num ++;
        if (secondGet)
            num++;
        if (thirdGet)
            num ++;
        if (fourthGet)
            num++;
        if (fifthGet)
            num++;

        return num;
    }

    /// <summary>
    /// Set through SetUserModel. SerializeToJson reads it without a null check, so it must be set
    /// first; until then Reset does nothing.
    /// </summary>
    private UserModel _user;
    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    public Utils.MTJSONObject _data
    {
        get;
        set;
    }

    /// <summary>
    /// Returns null when the owning user is not the current one. Otherwise it writes every field
    /// into the stored _data object, creating that object on first use, and returns that same
    /// object.
    /// </summary>
    public Utils.MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (_user.CurrUser == false)
        {
            return null;
        }
        if (_data == null)
            _data = Utils.MTJSONObject.CreateDict();

        Utils.MTJSONObject jsonData = _data;
            
        jsonData.Add("purchaseGift", purchaseGift);
        jsonData.Add("firstRecordTime", firstRecordTime);
        jsonData.Add("lastRefreshTime", lastRefreshTime);
        jsonData.Add("duration", duration);
        jsonData.Add("timeLeft", timeLeft);
        jsonData.Add("openDay", openDay);
        jsonData.Add("openDayRefreshTime", openDayRefreshTime);

        jsonData.Add("firstGet", firstGet);
        jsonData.Add("secondGet", secondGet);
        jsonData.Add("thirdGet", thirdGet);
        jsonData.Add("fourthGet", fourthGet);
        jsonData.Add("fifthGet", fifthGet);

        return jsonData;
    }

    /// <summary>
    /// Fields load whenever jsonData is given, otherwise this falls back to Reset. A missing
    /// key takes the default shown.
    /// </summary>
    public void DeserializeFromJson(Utils.MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            // Keeps the loaded object as _data, so the next SerializeToJson writes into it.
            _data = jsonData;
            purchaseGift = jsonData.GetBool("purchaseGift", false);
            firstRecordTime = jsonData.GetLong("firstRecordTime", 0);
            lastRefreshTime = jsonData.GetLong("lastRefreshTime", 0);
            duration = jsonData.GetLong("duration", 0);
            timeLeft = jsonData.GetDouble("timeLeft", 0);
            openDay = jsonData.GetInt("openDay", 0);
            openDayRefreshTime = jsonData.GetLong("openDayRefreshTime", 0);

            firstGet = jsonData.GetBool("firstGet", false);
            secondGet = jsonData.GetBool("secondGet", false);
            thirdGet = jsonData.GetBool("thirdGet", false);
            fourthGet = jsonData.GetBool("fourthGet", false);
            fifthGet = jsonData.GetBool("fifthGet", false);
        }
        else
        {
            Reset();
        }
    }

    /// <summary>
    /// Clears every field and starts a fresh _data only when the owner is set and is the current
    /// user; otherwise the values stay as they were.
    /// </summary>
    public void Reset()
    {
        if (_user != null && _user.CurrUser)
        {
            _data = Utils.MTJSONObject.CreateDict();
            purchaseGift = false;
            firstRecordTime = 0;
            lastRefreshTime = 0;
            duration = 0;
            timeLeft = 0;
            openDay = 0;
            openDayRefreshTime = 0;

            firstGet = false;
            secondGet = false;
            thirdGet = false;
            fourthGet = false;
            fifthGet = false;
        }
    }

    public string GetMainKey()
    {
        return "BirdLoginData";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }

    /// <summary>
    /// Days 1 to 5 read their own flag; any other day returns true, so an out-of-range day counts
    /// as already claimed.
    /// </summary>
    public bool HasRewardGot(int day)
    {
        switch(day)
        {
            case 1:
            return firstGet;

            case 2:
            return secondGet;

            case 3:
            return thirdGet;

            case 4:
            return fourthGet;

            case 5:
            return fifthGet;

            default:
            return true;
        }
    }

    /// <summary>
    /// Sets the flag for days 1 to 5 and ignores any other day.
    /// </summary>
    public void SetAwardGet(int day)
    {
        switch(day)
        {
            case 1:
            firstGet = true;
            break;

            case 2:
            secondGet = true;
            break;

            case 3:
            thirdGet = true;
            break;

            case 4:
            fourthGet = true;
            break;

            case 5:
            fifthGet = true;
            break;
        }
    }
}
