using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Social HUD of the map: the number of friends and a button to visit one on the player's own map,
/// and the button back home while visiting. A cheat can fake the number of friends shown.
/// </summary>
public class MapUISocial : MapUIBase
{
    private static int _fakeFriendsCount = -1;
    private static MapUISocial _instance;

    public Text friendsCountText;
    public GameObject visitButton;
    public GameObject homeButton;

    /// <summary>
    /// A negative count shows the real number again.
    /// </summary>
    public static void SetFakeFriendsCount(int count)
    {
        _fakeFriendsCount = count;
        if (_instance != null)
        {
            _instance.UpdateView();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnFriendListChanged);
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnFriendListChanged);
        if (_instance == this)
        {
            _instance = null;
        }
        base.OnDestroy();
    }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        base.OnHopEnvStatusChanged(status);
        UpdateView();
    }

    private void OnFriendListChanged(UserModel user)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user == null)
        {
            return;
        }
        bool visiting = HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Visit;
        if (visitButton != null)
        {
            visitButton.SetActive(!visiting);
        }
        if (homeButton != null)
        {
            homeButton.SetActive(visiting);
        }
        if (friendsCountText != null)
        {
            friendsCountText.text = (_fakeFriendsCount >= 0 ? _fakeFriendsCount : user.GetFriendCount()).ToString();
        }
    }

    /// <summary>
    /// Visits a friend picked at random; with no friends a made-up neighbour is visited.
    /// </summary>
    public void OnVisitBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        List<FriendModel> friends = Singleton<GameManager>.Instance.User.GetFriendsByType(FriendActionType.None, FriendType.MM | FriendType.Facebook);
        string visitId = friends.Count > 0 ? friends[Random.Range(0, friends.Count)].uid : string.Empty;
        HopEnvController.Current.StartVisit(visitId);
    }

    public void OnHomeBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        HopEnvController.Current.FinishedVisit();
    }
}
