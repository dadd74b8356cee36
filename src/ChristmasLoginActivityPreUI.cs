/*
 * Shows the Christmas login pre-activity popup in one of two modes, chosen by the bool panel data.
 * One is a pre-open view with check marks for the level and task conditions; the other is a
 * tutorial view. Each mode closes itself when its own timer runs out, and each sends its own
 * tracking events on show, on close and on the go button.
 */
using UnityEngine;
using QuabeRex;
using DG.Tweening;
using UnityEngine.UI;

public class ChristmasLoginActivityPreUI : PopupPanel
{
    public GameObject preOpenObj;
    public GameObject levelCheckMark;
    public GameObject taskCheckMark;
    public GameObject startTotuObj;
    public Button closeBtn;
    public Button letsGoBtn;

    /// <summary>
    /// True for the pre-open view and false for the tutorial view. It is set again on each show.
    /// </summary>
    private bool isPreopen;
    /// <summary>
    /// Pre-open tracking status: "1" if the level condition passed, "2" if only the task condition
    /// passed, and "0" if neither passed or there is no controller or config.
    /// </summary>
    private string _status;
    private ChristmasLoginActivityController _controller;
    private ChristmasLoginActivityUserModel _userModel;

    public void ClosePanel()
    {
        if (IsHiding() || PopupPanelManager.Current == null)
        {
            return;
        }
        // Only pre-open mode tracks the close here. In tutorial mode, the close and go buttons
        // send their own event before calling this.
        if (isPreopen)
        {
            Tracker.Instance.TrackBeforeChristmas("2", _status);
        }
        PopupPanelManager.Current.HideChristmasLoginActivityPreUI(this);
    }

    protected override void Awake()
    {
        base.Awake();
        _controller = Singleton<ActivityManager>.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<ChristmasLoginActivityUserModel>();
        }
    }

    private void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            if (!isPreopen)
            {
                Tracker.Instance.TrackChristmasTotuPanel("1");
            }
            ClosePanel();
        });
        letsGoBtn.onClick.AddListener(() =>
        {
            if (PopupPanelManager.Current != null)
            {
                // Opens the start box for the current level before closing, in both modes.
                PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity, null);
            }
            if (!isPreopen)
            {
                Tracker.Instance.TrackChristmasTotuPanel("2");
            }
            ClosePanel();
        });
    }

    private void Update()
    {
        // Pre-open mode watches the time left before the start, and tutorial mode watches the
        // activity's remaining time. A missing user model closes the popup in either mode.
        if (isPreopen)
        {
            if (_userModel == null || _userModel.preStartTimeLeft <= 0d)
            {
                ClosePanel();
            }
        }
        else if (_userModel == null || _userModel.timeLeft <= 0d)
        {
            ClosePanel();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        isPreopen = (bool)_popupPanelAnimInfo.data;
        if (isPreopen)
        {
            ActivityConfig config = _controller != null ? _controller.GetConfig() : null;
            bool levelPassed = false;
            bool taskPassed = false;
            if (_controller != null && config != null)
            {
                levelPassed = _controller.GetIsLevelConditionPassed(config.Level, null);
                taskPassed = _controller.GetIsTaskConditionPassed(config.Tasks, null);
                // The level condition takes priority, so the status is "1" when both pass.
                if (levelPassed)
                {
                    _status = "1";
                }
                else if (taskPassed)
                {
                    _status = "2";
                }
                else
                {
                    _status = "0";
                }
            }
            else
            {
                _status = "0";
            }
            // Both marks stay off when there is no controller or config.
            levelCheckMark.SetActive(levelPassed);
            taskCheckMark.SetActive(taskPassed);
            Tracker.Instance.TrackBeforeChristmas("1", _status);
            startTotuObj.SetActive(false);
            preOpenObj.SetActive(true);
        }
        else
        {
            Tracker.Instance.TrackChristmasTotuPanel("0");
            startTotuObj.SetActive(true);
            preOpenObj.SetActive(false);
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
