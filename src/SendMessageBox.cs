using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Sends lives to friends or asks them for lives, as the data says, as friend mails through the game
/// server. It lists how many friends the action can go to today and goes to all of them at once;
/// each friend can then be sent to (or asked) again the next day. Without Facebook it offers to
/// connect first.
/// </summary>
public class SendMessageBox : PopupPanel
{
    public GameObject sendTitle;
    public GameObject askTitle;
    public Text friendCountText;
    public GameObject sendButton;
    public GameObject connectButton;

    private SendMessageInfo _info;
    private List<FriendModel> _friends = new List<FriendModel>();

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as SendMessageInfo;
        sendTitle.SetActive(_info.actionType == FriendActionType.Send);
        askTitle.SetActive(_info.actionType == FriendActionType.Ask);
        UpdateView();
    }

    private void UpdateView()
    {
        _friends = Singleton<GameManager>.Instance.User.GetFriendsByType(_info.actionType, FriendType.MM | FriendType.Facebook);
        bool loggedIn = FacebookHelper.Instance.IsLoggedIn;
        friendCountText.text = _friends.Count.ToString();
        sendButton.SetActive(loggedIn || _friends.Count > 0);
        connectButton.SetActive(!loggedIn && _friends.Count == 0);
    }

    public void OnConnect()
    {
        FacebookHelper.Instance.LogIn(_info.actionType == FriendActionType.Send ? SocialTrackSource.SendGiftPanel : SocialTrackSource.AskGiftPanel, false);
        PopupPanelManager.Current.HideSendMessageBox(this, _info, PopupPanelCloseType.Goto);
    }

    /// <summary>
    /// Mails every listed friend a life (or an ask for one) and marks them as sent to (or asked)
    /// now; the times go to the server with the player's data.
    /// </summary>
    public void OnSend()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        long now = TimeUtil.GetUTCTimestamp();
        List<string> uids = new List<string>();
        foreach (FriendModel friend in _friends)
        {
            uids.Add(friend.uid);
            if (_info.actionType == FriendActionType.Send)
            {
                friend.lastSendTime = now;
            }
            else
            {
                friend.lastAskTime = now;
            }
        }
        if (uids.Count > 0)
        {
            GameServerHelper.Instance.SendMail(_info.actionType == FriendActionType.Send ? MailData.EMailType.ReceiveLive : MailData.EMailType.AskForLive, uids);
        }
        Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
        Singleton<GameManager>.Instance.SaveData();
        GoBack();
        PopupPanelManager.Current.HideSendMessageBox(this, _info, PopupPanelCloseType.OK);
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        GoBack();
        PopupPanelManager.Current.HideSendMessageBox(this, _info, PopupPanelCloseType.Close);
    }

    /// <summary>
    /// Shows again the box this one was opened from.
    /// </summary>
    private void GoBack()
    {
        if (_info.backType == typeof(EnergyBox) && _info.data is EnergyBoxInfo)
        {
            PopupPanelManager.Current.ShowEnergyBox((EnergyBoxInfo)_info.data, PopupPanelWayType.Recover);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
