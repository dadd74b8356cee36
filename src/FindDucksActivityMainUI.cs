/*
 * Reads the ducks event's saved progress when the show effect starts and fills in the reward
 * progress, the daily count and the reward icon once. After that it polls the remaining time every
 * frame. The panel closes through ClosePanel when the model is missing, the time reaches zero,
 * this event's close signal arrives, or escape is pressed. The close listener is added on show and
 * removed on hide.
 */
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Main panel of the find-ducks event: ducks found toward the next energy reward (one reward per
/// five ducks), ducks found today out of the daily cap, and the countdown. Closes itself when the
/// event ends or its time runs out.
/// </summary>
public class FindDucksActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public Text rewardProgressLabel;
    public ProgressBar rewardProgressBar;
    public Text todayCountLabel;
    public SystemAwardItemView awardView;

    private FindDucksActivityUserModel _userModel;
    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks);
        // Without a model no listener is registered, and Update closes the panel on its next
        // frame.
        if (_userModel == null)
        {
            return;
        }
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);

        // The remainder is the progress toward the next reward. If REWARD_DUCK_COUNT is 5 and 12
        // ducks are found, 12 % 5 = 2 shows 2/5 and a bar at 0.4.
        int ducksToReward = _userModel.ducksCount % FindDucksActivityController.REWARD_DUCK_COUNT;
        rewardProgressLabel.text = ducksToReward + "/" + FindDucksActivityController.REWARD_DUCK_COUNT;
        rewardProgressBar.SetValueImmedia((float)ducksToReward / FindDucksActivityController.REWARD_DUCK_COUNT);
        todayCountLabel.text = _userModel.ducksCountOneDay + "/" + FindDucksActivityController.MAX_DUCK_COUNT_ONE_DAY;
        awardView.UpdateView(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, FindDucksActivityController.ENEGY_TIME));
    }

    private void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        // _lastTimeLeft starts at -1, so the first frame always writes the label. Later frames
        // rewrite it only when the time has changed.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
            if (_lastTimeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.DailyEvent_Ducks && gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideFindDucksActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
