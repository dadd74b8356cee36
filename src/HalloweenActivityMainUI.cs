/*
 * Caches the Halloween event's user model when the show effect starts, then checks it every frame.
 * When no model was found the popup closes at once. Otherwise the countdown label is rewritten
 * only when timeLeft changes, and the popup hides once that value reaches zero or below. OK,
 * ClosePanel and the back key all hide through the popup manager. The IsHiding guard stops a
 * second hide request while one is already running. The static instance is set in Awake and
 * cleared in OnDestroy.
 */
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Event splash popup of the Halloween event with its countdown; OK takes the player to the event
/// map. It closes itself when the event is gone or its time runs out.
/// </summary>
public class HalloweenActivityMainUI : PopupPanel
{
    public Text timeLabel;

    private ActivityUserModel _userModel = null;
    /// <summary>
    /// Starts at -1 so that the first frame with any other timeLeft fills the label.
    /// </summary>
    private double _lastTimeLeft = -1;

    public static HalloweenActivityMainUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.Halloween_Event_A);
    }

    private void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            // The cast truncates fractional seconds, e.g. 59.9 shows as 59.
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
            if (_lastTimeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    public void OnOkBtnClicked()
    {
        if (IsHiding())
        {
            return;
        }
        // Hides this popup first, then raises the event that leads to the event map.
        PopupPanelManager.Current.HideHalloweenActivityMainUI(this);
        EventManager.ExecuteEvent(HalloweenActivityController.ENTERY_ACTIVITY_MAP);
    }

    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideHalloweenActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Returning true after closing tells the caller the back key was handled here.
        ClosePanel();
        return true;
    }
}
