/*
 * A popup shown when the time-limited decoration activity ends, displaying the house mood image.
 * The image is loaded when the show effect starts. The cached controller is dropped when the hide
 * effect ends, so the next show looks it up again. Confirming starts the hide and asks the house
 * scene to exit.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class TimeLimitedDecoActivityEndPromptUI : PopupPanel
{
    [SerializeField]
    RawImage _imageHouse;
    private TimeLimitedDecorActivityController _controller;

    /// <summary>
    /// Looked up on first use and cached until ClearView sets it back to null.
    /// </summary>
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
        PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecoActivityEndPromptUI));
        if (info != null)
        {
            PopupPanelManager.Current.ShowBox(info);
        }
    }

    /// <summary>
    /// The IsHiding check stops a second hide from starting while one is in progress.
    /// </summary>
    public void CloseView()
    {
        if (!IsHiding())
        {
            PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecoActivityEndPromptUI));
            if (info != null)
            {
                HidePopupPanel(info);
            }
        }
    }

    public void OnButtonConfirmClick()
    {
        // The hide is only started here; the scene exit below is requested right away, without
        // waiting for the animation.
        CloseView();
        // 退出房间场景
        TimeLimitedDecorHouseUserDataModel.ExitHouseScene();
    }

    private void RefreshView()
    {
        if (controller != null)
        {
            var houseInfo = controller.GetDefaultHouseInfo();
            if (houseInfo != null)
            {
                // The texture path is built from the default house's configured mood image name.
                string assetPath = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png", houseInfo.config.houseMoodImageName);
                var assetTex = Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(assetPath);
                if (assetTex != null)
                {
                    _imageHouse.texture = assetTex;
                    // The image shows in full colour once every object in the house is unlocked,
                    // and is dimmed to half brightness otherwise.
                    _imageHouse.color = houseInfo.UnlockedAllObjs() ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1);
                }
                else
                {
                    MTDebug.LogError(string.Format("#限时装饰# 加载房间气氛图失败，图片路径:{0}", assetPath));
                }
            }
        }
    }

    private void ClearView()
    {
        _controller = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        RefreshView();
    }

    protected override void OnHideEffectDone()
    {
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        return false;
    }
}
