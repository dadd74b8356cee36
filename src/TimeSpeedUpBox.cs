/*
 * Shows how long a task's building has left and lets the player finish it at once, for free or for
 * coins, or close it. OnShowEffectStart reads the task ID from the popup's anim data, loads the
 * user's TaskInfo and the config TaskItem, and draws the view. Update then redraws every frame
 * while the task is still in Build. OnSpeedUp and OnClose record the close type through HidePanel,
 * and OnHideEffectDone plays the end-build cutscene only when that type is OK.
 */
using UnityEngine;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine.UI;

/// <summary>
/// Time speed up box.
/// </summary>
public class TimeSpeedUpBox : PopupPanel
{
    /// <summary>
    /// Building view.
    /// </summary>
    public GameObject buildingView;

    /// <summary>
    /// Finished view.
    /// </summary>
    public GameObject finishedView;

    public Text countDownText;

    public Text costText;

    public GameObject costTextFree;

    public CharacterUISpine charactorIcon;

    [SerializeField]
    private AdsButtonBuildSpeedUp _adsButton;

    /// <summary>
    /// The type of the close.
    /// </summary>
    private PopupPanelCloseType _closeType;

    /// <summary>
    /// The build cost.
    /// </summary>
    private int _buildCost;

    /// <summary>
    /// The task item.
    /// </summary>
    private TaskItem _taskItem;

    /// <summary>
    /// The task info.
    /// </summary>
    private TaskInfo _taskInfo;

    private long _leftTime;

    private bool _playHammerSound;

    public override bool CanEscape()
    {
        // Escape closes the box unless a tutorial is active; during a tutorial the escape is
        // refused.
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when the show effect starts.
    /// </summary>
    protected override void OnShowEffectStart()
    {
        var id = _popupPanelAnimInfo.data as string;
        // Reset on every show, so an OK from an earlier opening does not carry over.
        _closeType = PopupPanelCloseType.Close;
        _taskInfo = MapManager.Current.User.GetTaskInfo(id);
        _taskItem = TaskConfig.Current.GetItem(id);

        _adsButton.taskInfo = _taskInfo;
        _adsButton.CheckVisibleAndSetActive(true);

        string buildIcon = _taskItem.buildIcon;
        charactorIcon.UpdateView(buildIcon, "still", false);

        UpdateView();

        // Stored here and read later by PlayShowEffectSound.
        _playHammerSound = buildIcon.StartsWith("C5");

        base.OnShowEffectStart();
    }

    protected override void PlayShowEffectSound()
    {
        if (_playHammerSound)
        {
            QuabeRex.Sounds.SoundManager.Instance.Hammering();
        }
        else
        {
            base.PlayShowEffectSound();
        }
    }

    protected override void OnHideEffectDone()
    {
        if (_closeType == PopupPanelCloseType.OK)
        {
            // Only a finished build (OK) plays the end-build cutscene; Close and Goto skip it.
            CutsceneManager.Current.Play(_taskItem.GetEndBuildCutsceneIdPath(), CutsceneStartType.Task, true);
        }
        base.OnHideEffectDone();
    }

    /// <summary>
    /// Raises the speed up event.
    /// </summary>
    public void OnSpeedUp()
    {
        // Taps during the show or hide animation are ignored.
        if (IsShowingOrHiding())
        {
            return;
        }

        if (_taskInfo.Status == TaskStatus.Build)
        {
            var user = GameManager.Instance.User;
            // A free build finishes directly. Otherwise, too few coins opens the shop and closes
            // with Goto, and a positive cost is paid. A non-free cost of 0 does nothing.
            if (_taskItem.buildFree)
            {
                _taskInfo.SetStatus(TaskStatus.Finish, true);
                HidePanel(PopupPanelCloseType.OK);
            }
            else if (_buildCost > user.Cash)
            {
                PopupPanelManager.Current.ShowDiamondShopBox(
                    new DiamondShopBoxInfo(PaySourceVia.SpeedUp, _taskInfo.Id, typeof(TimeSpeedUpBox)), false);
                PopupPanelManager.Current.HideTimeSpeedUpBox(this, PopupPanelCloseType.Goto);
            }
            else if (_buildCost > 0)
            {
                user.ReduceCash(_buildCost, UseCashSourceType.BuildingSpeedUp, _taskInfo.Id);
                _taskInfo.SetStatus(TaskStatus.Finish, true);
                HidePanel(PopupPanelCloseType.OK);
            }
        }
        else
        {
            // Once the task has left Build, the button just closes the box.
            OnClose();
        }
    }

    /// <summary>
    /// Raises the close event.
    /// </summary>
    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        HidePanel(PopupPanelCloseType.Close);
    }

    private void HidePanel(PopupPanelCloseType type)
    {
        // Stored before hiding so OnHideEffectDone can read it.
        _closeType = type;
        PopupPanelManager.Current.HideTimeSpeedUpBox(this, _closeType);
    }

    private void UpdateView()
    {
        // Remaining time is start time plus build time minus now; start 1000, build 600 and now
        // 1300 give 300.
        _leftTime = _taskInfo.SBuildTime + _taskItem.buildTime - TimeUtil.GetUTCTimestamp(true);
        if (_leftTime > 0 || _taskItem.buildFree)
        {
            buildingView.SetActive(true);
            finishedView.SetActive(false);

            if (_taskItem.buildFree)
            {
                costTextFree.SetActive(true);
                costText.gameObject.SetActive(false);
                _adsButton.gameObject.SetActive(false);
            }
            else
            {
                costTextFree.SetActive(false);
                costText.gameObject.SetActive(true);
                // Recomputed on every refresh from the current remaining time.
                _buildCost = CommonConfig.GetBuildTimeCost(_leftTime);
                costText.text = _buildCost.ToString();
            }

            // Clamped at 0, so a free build past its time shows zero rather than a negative
            // countdown.
            countDownText.text = StringUtil.FormatTime(System.Math.Max(0, (int)_leftTime));
        }
        else
        {
            buildingView.SetActive(false);
            finishedView.SetActive(true);
            _adsButton.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Refreshing stops once the status leaves Build, for example after OnSpeedUp sets Finish.
        if (_taskInfo != null && _taskInfo.Status == TaskStatus.Build)
        {
            UpdateView();
        }
    }
}
