/*
 * Fills the whole view once when the show effect starts. It clamps the model's stage into range,
 * reads that stage's level count and awards from the config, then sets the stage, the progress
 * text, the bar and the reward views. Update then only keeps the countdown current and closes the
 * box when time runs out or no model was found. All closing, including the back key, goes through
 * ClosePanel, which is ignored while hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Progress box of the Halloween event: the current stage, its levels won out of all, the stage's
/// rewards (marked once got) and the time left. Closes itself when the event ends.
/// </summary>
public class HalloweenActivityStatusUI : PopupPanel
{
    public Text stageLabel;
    public Text progressLabel;
    public ProgressBar progressBar;
    public SystemAwardItemView[] awardViews;
    public GameObject awardsGotMark;
    public Text timeLabel;

    private HalloweenActivityUserModel _userModel;
    private double _lastTimeLeft = -1;

    public static HalloweenActivityStatusUI instance { get; private set; }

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
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        // Returning here leaves the labels as they were; the next Update closes the box.
        if (_userModel == null)
        {
            return;
        }
        // Keeps the index valid for the config: with PERIOD_AMOUNT 3, period 5 becomes 2 and -1
        // becomes 0.
        int period = Mathf.Clamp(_userModel.period, 0, HalloweenActivityController.PERIOD_AMOUNT - 1);
        int levelCount = HalloweenActivityConfig.Current.GetLevels(period).Count;
        stageLabel.text = (period + 1).ToString();
        // Caps the shown count, e.g. winCount 14 with 12 levels shows "12/12".
        progressLabel.text = Mathf.Min(_userModel.winCount, levelCount) + "/" + levelCount;
        // 3 wins of 12 levels give 0.25; a stage with no levels gives 0 instead of dividing by
        // zero.
        progressBar.SetValueImmedia(levelCount > 0 ? Mathf.Clamp01((float)_userModel.winCount / levelCount) : 0f);

        List<SystemAwardItem> awards = HalloweenActivityConfig.Current.GetAwards(period);
        for (int i = 0; i < awardViews.Length; i++)
        {
            // Views beyond the award count are hidden, and a null award list hides them all.
            awardViews[i].gameObject.SetActive(awards != null && i < awards.Count);
            if (awards != null && i < awards.Count)
            {
                awardViews[i].UpdateView(awards[i]);
            }
        }
        awardsGotMark.SetActive(_userModel.GetIsGotPeriodAwards(period));
    }

    private void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        // The close check sits inside the change test, so it runs only on frames where timeLeft
        // changed.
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

    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideHalloweenActivityStatusUI(this);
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
