using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Ranking panel of the snowball event. The panel data is the show type: 0 the player rose in the
/// ranking, 1 reached a new score grade, 2 both, 3 opened from the entry, 4 the event is over and
/// its rewards wait (the collect button hands them out). The pending grade and rank-up are cleared
/// once shown.
/// </summary>
public class SnowBallActivityMainUI : PopupPanel
{
    public const int SHOW_RANK_UP = 0;
    public const int SHOW_GRADE = 1;
    public const int SHOW_GRADE_AND_RANK_UP = 2;
    public const int SHOW_FROM_ENTRY = 3;
    public const int SHOW_OVER_AWARDS = 4;

    public Text timeLabel;
    public Text scoreLabel;
    public Text rankLabel;
    public GameObject rankUpTip;
    public GameObject gradeTip;
    public Text gradeLabel;
    public GameObject collectButton;
    public ActivityMagicRankList rankList;

    private SnowBallActivityController _controller;
    private SnowBallActivityUserModel _userModel;
    private int _showType;
    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _controller = Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
        _userModel = _controller != null ? _controller.GetUserModel<SnowBallActivityUserModel>() : null;
        if (_userModel == null)
        {
            return;
        }
        _showType = _popupPanelAnimInfo.data is int ? (int)_popupPanelAnimInfo.data : SHOW_FROM_ENTRY;

        _userModel.RefreshRankList();
        rankList.SetDatas(_userModel.rankList);
        scoreLabel.text = _userModel.playerScore.ToString();
        rankLabel.text = _userModel.curRank.ToString();

        rankUpTip.SetActive(_showType == SHOW_RANK_UP || _showType == SHOW_GRADE_AND_RANK_UP);
        gradeTip.SetActive(_showType == SHOW_GRADE || _showType == SHOW_GRADE_AND_RANK_UP);
        gradeLabel.text = _userModel.scoreCurGrade.ToString();
        collectButton.SetActive(_showType == SHOW_OVER_AWARDS);

        if (_showType != SHOW_OVER_AWARDS)
        {
            _userModel.scoreCurGrade = 0;
            _userModel.isScoreRankUp = false;
        }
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
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)System.Math.Max(0, _userModel.timeLeft));
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    /// <summary>
    /// Hands out the rewards of the finished event and closes.
    /// </summary>
    public void OnCollect()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        if (_controller != null && !_userModel.hasGotOverAwards)
        {
            _controller.SendAwardsAndOpenGiftView();
        }
        PopupPanelManager.Current.HideSnowBallActivityMainUI(this);
    }

    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        if (_showType == SHOW_OVER_AWARDS && _userModel != null)
        {
            // The rewards of a finished event are not left behind by closing.
            OnCollect();
            return;
        }
        PopupPanelManager.Current.HideSnowBallActivityMainUI(this);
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
