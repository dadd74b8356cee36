using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

/// <summary>
/// The player's info bar (HUD): avatar, gold, lives and stars. Which parts show comes from a base
/// set given by the map's state (SetBase) and, on top of it, the sets of the boxes now open (Show /
/// Hide); the last box opened wins. Event maps may put their own lives or star counter in place of
/// the normal one.
/// </summary>
public class UserInfo : MonoBehaviour, UICacheInfo
{
    public GameObject avatarView;
    public GoldPropertyView goldPropertyView;
    public Transform goldIcon;
    public StarPropertyView starPropertyView;

    [SerializeField]
    private EnergyPropertyBaseView _energyPropertyView;

    private EnergyPropertyBaseView _currEnergyPropertyView;
    private CommonPropertyView<int> _currStarPropertyView;

    private UserInfoParams _baseParams;
    private List<UserInfoParams> _showParams = new List<UserInfoParams>();

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.HUD;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    public static UserInfo Current
    {
        get
        {
            return Singleton<UIManager>.Instance.GetCacheGameObject<UserInfo>();
        }
    }

    /// <summary>
    /// The lives counter shown now: an event's own counter while one is set, else the normal one.
    /// </summary>
    public EnergyPropertyBaseView energyPropertyView
    {
        get
        {
            return _currEnergyPropertyView != null ? _currEnergyPropertyView : _energyPropertyView;
        }
    }

    public CommonPropertyView<int> currShowingStarPropertyView
    {
        get
        {
            return _currStarPropertyView != null ? _currStarPropertyView : starPropertyView;
        }
    }

    void Awake()
    {
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<UserInfo>(this))
        {
            return;
        }
        UpdateView();
    }

    /// <summary>
    /// Seconds as "m:ss" style text: "05:09", "01:02:03" past an hour, "2d 01:02:03" past a day.
    /// </summary>
    public static string FormatUnlimitedTime(int seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        int days = seconds / 86400;
        int hours = seconds / 3600 % 24;
        int minutes = seconds / 60 % 60;
        int secs = seconds % 60;
        if (days > 0)
        {
            return string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", days, hours, minutes, secs);
        }
        if (hours > 0)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
        }
        return string.Format("{0:D2}:{1:D2}", minutes, secs);
    }

    /// <summary>
    /// The set used while no box asks for its own; null hides the whole bar.
    /// </summary>
    public void SetBase(UserInfoParams userInfoParams)
    {
        _baseParams = userInfoParams;
        UpdateView();
    }

    public void Show(UserInfoParams userInfoParams)
    {
        if (userInfoParams == null)
        {
            return;
        }
        _showParams.Remove(userInfoParams);
        _showParams.Add(userInfoParams);
        UpdateView();
    }

    public void Hide(UserInfoParams userInfoParams)
    {
        if (_showParams.Remove(userInfoParams))
        {
            UpdateView();
        }
    }

    /// <summary>
    /// Back to the start state before a scene change: no sets, no event counters, and nothing held
    /// back in the counters since the effects carrying it are gone.
    /// </summary>
    public void Reset()
    {
        _showParams.Clear();
        _baseParams = null;
        _currEnergyPropertyView = null;
        _currStarPropertyView = null;
        if (goldPropertyView != null)
        {
            goldPropertyView.ClearDelayValues();
        }
        if (_energyPropertyView != null)
        {
            _energyPropertyView.ClearDelayValues();
        }
        if (starPropertyView != null)
        {
            starPropertyView.ClearDelayValues();
        }
        UpdateView();
    }

    public void SetCurrEnergyPropertyView(EnergyPropertyBaseView view)
    {
        _currEnergyPropertyView = view;
        UpdateView();
    }

    public void SetCurrStarPropertyView(CommonPropertyView<int> view)
    {
        _currStarPropertyView = view;
        UpdateView();
    }

    public Vector3 GetGoldViewPos()
    {
        return goldPropertyView.GetPropFlyTargetPos();
    }

    /// <summary>
    /// World position of the star counter, or the position in space's local coordinates.
    /// </summary>
    public Vector3 GetStarViewPos(Transform space = null)
    {
        Vector3 position = currShowingStarPropertyView.GetPropFlyTargetPos();
        return space != null ? space.InverseTransformPoint(position) : position;
    }

    public void OnAvatarClick()
    {
        PopupPanelManager.Current.ShowChooseAvatarBox();
    }

    /// <summary>
    /// A counter stays up while amounts are still flying to it, so they have somewhere to land.
    /// </summary>
    private void UpdateView()
    {
        UserInfoParams current = _showParams.Count > 0 ? _showParams[_showParams.Count - 1] : _baseParams;
        bool show = current != null && current.show;
        if (avatarView != null)
        {
            avatarView.SetActive(show && current.showAvatar);
        }
        SetViewActive(goldPropertyView, show && current.showGold);
        SetViewActive(energyPropertyView, show && current.showEnergy);
        SetViewActive(currShowingStarPropertyView, show && current.showStar);
    }

    private static void SetViewActive(MonoBehaviour view, bool active)
    {
        if (view == null)
        {
            return;
        }
        ICommonPropertyView propertyView = view as ICommonPropertyView;
        view.gameObject.SetActive(active || (propertyView != null && propertyView.HasDelayInfo));
    }
}
