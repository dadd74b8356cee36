/*
 * A popup mail that hands the player the key to the activity's house. When the show effect starts
 * during the Started period, it records the opening with the tracker, fills in the title, content
 * and key image, and listens for the activity-closed event. In any other period it closes itself
 * as soon as the show effect ends. Closing stores the key in the house data model and opens the
 * house brief view. The finished hide drops the listener, the controller cache and the texture.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public sealed class TimeLimitedDecorActivityOpenMailUI : PopupPanel
{
    [SerializeField]
    RawImage _imageMailKey;
    [SerializeField]
    Text _textMailContent;
    [SerializeField]
    Text _textMailTitle;
    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }

    public static void OpenView()
    {
        PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityOpenMailUI));
        if (info != null)
        {
            PopupPanelManager.Current.ShowBox(info);
        }
    }

    /// <summary>
    /// The key is stored and the brief view opened only when no hide is already running and anim
    /// info could be created. The brief view still opens when the controller or house info is
    /// missing.
    /// </summary>
    public void CloseView()
    {
        if (!IsHiding())
        {
            PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityOpenMailUI));
            if (info != null)
            {
                // 保存已解锁大门钥匙的标记到玩家数据
                if (controller != null)
                {
                    var houseInfo = controller.GetDefaultHouseInfo();
                    if (houseInfo != null)
                    {
                        var houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
                        houseDataModel.GotHouseKey(houseInfo);
                    }
                }
                HidePopupPanel(info);
                // 打开房间详情ui
                TimeLimitedDecorActivityHouseBriefUI.OpenView();
            }
        }
    }

    public void OnButtonGetKeyClick()
    {
        // 关闭界面
        CloseView();
    }

    private void RefreshView()
    {
        if (controller != null)
        {
            var houseInfo = controller.GetDefaultHouseInfo();
            if (houseInfo != null)
            {
                _textMailTitle.text = LangConfig.Current.GetLangByKey(houseInfo.config.houseUnlockEmailTitleKey);
                _textMailContent.text = LangConfig.Current.GetLangByKey(houseInfo.config.houseUnlockEmailContentKey);
                // The content rect is resized to the text's preferred height and its anchored
                // position reset to zero.
                _textMailContent.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _textMailContent.preferredHeight);
                _textMailContent.rectTransform.anchoredPosition = Vector2.zero;
                string assetPath = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png", houseInfo.config.mailKeyImageName);
                var assetTex = Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(assetPath);
                if (assetTex != null)
                {
                    _imageMailKey.texture = assetTex;
                }
                else
                {
                    MTDebug.LogError(string.Format("#限时装饰# 加载钥匙图片失败, 路径:{0}", assetPath));
                }
            }
        }
    }

    private void RegisterEvents()
    {
        // Unregistering first keeps repeated shows from registering the handler twice.
        UnregisterEvents();
        // 监听活动关闭事件
        EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void UnregisterEvents()
    {
        // 移除活动关闭监听事件
        EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    /// <summary>
    /// Closing goes through CloseView, so the key is still stored and the brief view still opens
    /// when the activity closes.
    /// </summary>
    private void OnActivityClosed()
    {
        CloseView();
    }

    private void ClearView()
    {
        UnregisterEvents();
        _controller = null;
        // The key texture reference is cleared along with the controller cache.
        _imageMailKey.texture = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Outside the Started period nothing is filled in and no listener is added;
        // OnShowEffectDone then closes the popup.
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            // 跟踪界面打开
            var houseInfo = controller.GetDefaultHouseInfo();
            if (houseInfo != null)
            {
                Tracker.Instance.TrackMedonOpenMailUI(controller.GetConfig().Id, houseInfo.config.houseId);
            }
            RefreshView();
            RegisterEvents();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            CloseView();
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
    }

    protected override void OnHideEffectDone()
    {
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        // Always returns false, so this class leaves the popup only through CloseView, from the
        // button or the closed event.
        return false;
    }
}
