/*
 * Prompt asking the player to allow notifications. NoticeBoxInfo carries a callback and its
 * parameter through the show data. NoticeBox keeps it on show and hands it back to the popup
 * manager when either button closes the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeBoxInfo
{
    public delegate bool OnExitEvent(object parameter);

    public object parameter;
    public OnExitEvent exitEvent;

    public NoticeBoxInfo(OnExitEvent eEvent, object parameter_)
    {
        this.parameter = parameter_;
        this.exitEvent = eEvent;
    }
}

public class NoticeBox : PopupPanel
{
    [SerializeField] private Text content;
    private NoticeBoxInfo _info;

    public void OnConfirm()
    {
        // Confirm tries to register local notifications, tracks "1" and closes with OK; not now
        // tracks "2" and closes with Close.
        QuabeRex.Singleton<NotificationManager>.Instance.TryRegisterLocalNotification();
        Tracker.Instance.TrackNotifySetting("1");
        PopupPanelManager.Current.HideNotiPromptBox(this, _info, PopupPanelCloseType.OK);
    }

    public void OnNotNow()
    {
        Tracker.Instance.TrackNotifySetting("2");
        PopupPanelManager.Current.HideNotiPromptBox(this, _info, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape counts as not now.
        OnNotNow();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Null when the show data is not a NoticeBoxInfo.
        _info = _popupPanelAnimInfo.data as NoticeBoxInfo;
        content.text =
            LangConfig.Current.GetLangByKey("notification_disallowed");
    }
}
