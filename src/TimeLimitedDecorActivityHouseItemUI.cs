/*
 * A loop-list cell for one decoration house on the multi-house screen. BindData stores the house,
 * resolves the activity controller and user model, and decides whether this is the activity's
 * running house. It then refreshes the name, countdown, progress bar, image and marks, and may
 * start a progress animation. Binding enables Update, which ticks the countdown only for the
 * running house; any other cell disables itself on its first frame. The enter button opens an open
 * or completed house after checking its asset bundles, or shows a prompt under the image
 * otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using QuabeRex;
using System.Collections.Generic;

public class TimeLimitedDecorActivityHouseItemUI : LoopListItemBase{
    [SerializeField]
    private Text _textHouseName;

    [SerializeField]
    private RawImage _imageHouse;

    [SerializeField]
    private Image _imageProgress;

    [SerializeField]
    private GameObject _failureMark;

    [SerializeField]
    private GameObject _completeMark;

    [SerializeField]
    private TimeText _textActivityCountdown;

    [SerializeField]
    private GameObject _objActivityCountdownRoot;

    [SerializeField]
    private GameObject _newHouseMark;

    private bool _bindedData;

    private TimeLimitedDecorHouseInfo _houseInfo;

    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityUserModel _userModel;

    private bool _isGoingOnActivityHouse;

    public TimeLimitedDecorHouseInfo houseInfo
    {
        get { return _houseInfo; }
    }

    private TimeLimitedDecorHouseUserDataModel _houseDataModel;

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    public void BindData(TimeLimitedDecorHouseInfo houseInfo)
    {
        _bindedData = true;
        this.enabled = true;

        _houseInfo = houseInfo;
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        _userModel = _controller == null ? null : _controller.GetUserModel<TimeLimitedDecorActivityUserModel>();
        // True only when the user model exists and is not closed, the activity is in the Started
        // period, and the controller reports this house as one of its own.
        _isGoingOnActivityHouse = _userModel != null && !_userModel.isClosed && _controller != null && _controller.GetPeriod() == ActivityPeriod.Started && _controller.IsHouseOfActivity(houseInfo.config.houseId);

        RefreshHouseText();
        // Sets the bar to the current fraction. TryPlayProgressAnim, called last, may restart the
        // bar from the previously shown value.
        RefreshHouseProgress();
        RefreshHouseImage();
        RefreshFailureMark();
        RefreshNewHouseMark();
        TryPlayProgressAnim();
    }

    private void RefreshNewHouseMark()
    {
        // Shown for a house that is open but still has locked objects.
        _newHouseMark.SetActive(houseInfo.isOpen && !houseInfo.UnlockedAllObjs());
    }

    private void RefreshHouseText()
    {
        _textHouseName.text = LangConfig.Current.GetLangByKey(_houseInfo.config.houseNameKey);

        _objActivityCountdownRoot.SetActive(_isGoingOnActivityHouse);
        if (_isGoingOnActivityHouse)
        {
            _textActivityCountdown.SetTime(_userModel.timeLeftForDisplay);
        }
    }

    private void RefreshHouseProgress()
    {
        // Example: 3 of 10 objects unlocked fills 0.3 of the bar.
        _imageProgress.fillAmount = (float)_houseInfo.UnlockedObjCount() / (float)_houseInfo.TotalObjCount();
    }

    private void RefreshHouseImage()
    {
        var houseMoodImagePath = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png", _houseInfo.config.houseMoodImageName);
        var houseMoodImage = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(houseMoodImagePath);
        if (houseMoodImage != null)
        {
            _imageHouse.texture = houseMoodImage;
        }
        else
        {
            MTDebug.LogError(string.Format("#限时装饰# 加载房间气氛图失败，图片路径:{0}", houseMoodImagePath));
        }
    }

    private void RefreshFailureMark()
    {
        // A house that is neither the running activity house nor fully unlocked is shown as
        // failed, with its image greyed to half brightness.
        bool failure = !_isGoingOnActivityHouse && !_houseInfo.UnlockedAllObjs();
        _failureMark.SetActive(failure);
        _completeMark.SetActive(_houseInfo.UnlockedAllObjs());
        _imageHouse.color = failure ? new Color(0.5f, 0.5f, 0.5f, 1) : Color.white;
    }

    public override bool ItemWithData(object data)
    {
        // Matches by reference to the bound house info object.
        return data != null && _houseInfo == data;
    }

    public override void Clear()
    {
        _houseInfo = null;
        _controller = null;
        _bindedData = false;
        // Disabling stops Update until the next BindData.
        this.enabled = false;
    }

    public void OnButtonEnterClick()
    {
        // Progress is sent as a clamped whole percent: 7 of 9 objects gives (int)77.7 = 77.
        Tracker.Instance.TrackMedonMultiHouseUI(1, houseInfo.config.houseId, Mathf.Clamp((int)(100f * houseInfo.UnlockedObjCount() / houseInfo.TotalObjCount()), 0, 100), (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));
        if (houseInfo.isOpen || _houseInfo.UnlockedAllObjs())
        {
            // The house config parsed its id into a map type, ignoring case.
            var mapType = houseInfo.config.mapType;
            var names = AreaConfig.GetAllNeedRoomAbs(mapType);
            // When room bundles are missing, the house is not entered on this press. Instead the
            // download box is shown and those bundles are prioritized and downloaded.
            if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, names))
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
                QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, names);
                QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, names);
            }
            else
            {
                TimeLimitedDecorHouseUserDataModel.EnterHouseScene
                    (houseInfo, EnterTLDActivityHouseSource.MultiHouseUI);
            }
        }
        else
        {
             var root = QuabeRex.Singleton<UIManager>.Instance.transform;
             // Converts the image's world position into UIManager's local space, so the prompt can
             // sit 40 units below the image.
             var pos = root.InverseTransformPoint(this._imageHouse.transform.position);
             float yPos = pos.y - 40;

            PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey("Medon_MultiScene_EnterFeedback"), 1.5f, yPos);
        }
    }

    void Update()
    {
        // Cells that are unbound or not the running activity house turn Update off after one
        // frame.
        if (!_bindedData
            || !_isGoingOnActivityHouse)
        {
            this.enabled = false;
            return;
        }

        if (_isGoingOnActivityHouse && _userModel != null)
        {
            _textActivityCountdown.SetTime(_userModel.timeLeftForDisplay);
        }
    }

    private void TryPlayProgressAnim()
    {
        // Animates only the last visited house, and only when its unlocked count differs from the
        // count shown last time.
        if (houseInfo.config.houseId.Equals(houseDataModel.lastVisitedHouseId) && houseInfo.lastDisplayObjCount != houseInfo.UnlockedObjCount())
        {
            float from = (float)houseInfo.lastDisplayObjCount / (float)houseInfo.TotalObjCount();
            float to = (float)houseInfo.UnlockedObjCount() / (float)houseInfo.TotalObjCount();
            if (to > from)
            {
                StartCoroutine(PlayProgressAnimCoroutine(from, to));
            }
        }
        // Recorded on the shared house info on every bind, so the same increase animates only
        // once.
        houseInfo.lastDisplayObjCount = houseInfo.UnlockedObjCount();
    }

    private IEnumerator PlayProgressAnimCoroutine(float from, float to)
    {
        _imageProgress.fillAmount = from;
        yield return new WaitForSeconds(0.7f);

        // The fill takes 1.5 s per full bar: going from 0.2 to 0.6 takes 0.6 s, after the 0.7 s
        // pause. Mathf.Lerp clamps t, so the last frame, where t passes 1, sets the fill exactly
        // to the target.
        var duration = (to - from) * 1.5f;
        float t = 0;
        var startTimestamp = Time.time;
        while (t <= 1)
        {
            var elapse = Time.time - startTimestamp;
            t = elapse / duration;
            _imageProgress.fillAmount = Mathf.Lerp(from, to, t);
            yield return null;
        }
    }
}
