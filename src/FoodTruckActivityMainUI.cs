/*
 * Shows the food truck event's progress: on show it fetches the event's controller and user model,
 * closes at once if there is no model, and fills the count label, the bar and the rewards of the
 * next milestone. After that, Update keeps the countdown current and closes the panel when time
 * runs out. The handler for the activity-close event is registered on show and unregistered on
 * hide. Every close goes through ClosePanel, which does nothing while the panel is already hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Main panel of the ice cream truck event: the countdown, the ice creams served out of 30 on a
/// bar, and the rewards of the next milestone. Closes itself when the event ends or its time runs
/// out.
/// </summary>
public class FoodTruckActivityMainUI : PopupPanel
{
    /// <summary>
    /// Food counts that give a reward, as FoodTruckActivityController hands them out.
    /// </summary>
    private static readonly int[] AWARD_FOOD_COUNTS = { 2, 5, 9, FoodTruckActivityController.MID_FOOD_COUNT, 18, 23, FoodTruckActivityController.MAX_FOOD_COUNT };

    public Text timeLabel;
    public Text countLabel;
    public Text nextAwardCountLabel;
    public ProgressBar progressBar;
    public SystemAwardItemView[] nextAwardViews;

    private ActivityController _controller;
    private FoodTruckActivityUserModel _userModel;
    /// <summary>
    /// Starts at -1, which no positive time left can equal, so the first Update with time remaining
    /// always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_FoodTruck_B, false);
        _userModel = _controller != null ? _controller.GetUserModel<FoodTruckActivityUserModel>() : null;
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);

        countLabel.text = _userModel.foodCount + "/" + FoodTruckActivityController.MAX_FOOD_COUNT;
        // The float cast keeps the division from being integer division, so 9 of 30 fills 0.3 of
        // the bar instead of 0.
        progressBar.SetValueImmedia((float)_userModel.foodCount / FoodTruckActivityController.MAX_FOOD_COUNT);
        ShowNextAwards();
    }

    /// <summary>
    /// The rewards of the first milestone not reached yet; none once all are reached.
    /// </summary>
    private void ShowNextAwards()
    {
        // Takes the first array entry above the count, so with 3 food it picks 5. It stays -1 once
        // the last milestone is reached, which yields an empty reward list and hides the label.
        int nextCount = -1;
        foreach (int count in AWARD_FOOD_COUNTS)
        {
            if (count > _userModel.foodCount)
            {
                nextCount = count;
                break;
            }
        }
        List<SystemAwardItem> awards = nextCount > 0 ? _userModel.GetAwardsConfig(nextCount) : new List<SystemAwardItem>();
        if (nextAwardCountLabel != null)
        {
            nextAwardCountLabel.gameObject.SetActive(nextCount > 0);
            nextAwardCountLabel.text = nextCount.ToString();
        }
        for (int i = 0; i < nextAwardViews.Length; i++)
        {
            // Views beyond the number of rewards are hidden rather than left showing earlier
            // rewards.
            nextAwardViews[i].gameObject.SetActive(i < awards.Count);
            if (i < awards.Count)
            {
                nextAwardViews[i].UpdateView(awards[i]);
            }
        }
    }

    private void Update()
    {
        if (_userModel == null)
        {
            return;
        }
        if (_userModel.timeLeft <= 0)
        {
            // This runs again on every frame after time runs out, and the IsHiding guard in
            // ClosePanel keeps those later calls from doing anything.
            ClosePanel();
            return;
        }
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            // The label is written only when the value changes, and the int cast drops the
            // fractional seconds.
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);
    }

    private void OnActivityClosed(ActivityType type)
    {
        // Ignores other activity types, and skips the close if the panel is inactive or already
        // hiding.
        if (type == ActivityType.DailyEvent_FoodTruck_B && gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        if (!IsHiding())
        {
            PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
        }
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
