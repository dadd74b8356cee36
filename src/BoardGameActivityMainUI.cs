using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;

/// <summary>
/// Main panel of the board game event: the track of cells with the player's cheer piece, the
/// rolls left and the countdown. A roll (one of the rolls earned by logging in and winning levels)
/// throws the dice, then the piece walks that many cells, each cell reacting as it is passed and
/// the last one as the piece stops; a cell can grant another throw at once. Reaching the last cell
/// finishes the board.
/// </summary>
public class BoardGameActivityMainUI : PopupPanel
{
    public static BoardGameActivityMainUI Current { get; private set; }

    [Tooltip("棋盘格子，按行走顺序")]
    public BoardGameActivityCellBase[] cells;
    public BoardGameActivityCheer cheer;
    public Text rollCountLabel;
    public Button rollButton;
    public Text timeLabel;

    private BoardGameActivityUserModel _userModel;
    private bool _rolling = false;
    private bool _moving = false;
    private bool _rerollPending = false;
    private double _lastTimeLeft = -1;

    /// <summary>
    /// Nothing is being thrown or walked.
    /// </summary>
    public bool IsIdel
    {
        get { return !_rolling && !_moving && !_rerollPending; }
    }

    protected override void Awake()
    {
        base.Awake();
        Current = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Current == this)
        {
            Current = null;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<BoardGameActivityUserModel>(ActivityType.BoardGame);
        if (_userModel == null)
        {
            return;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        cheer.Init(user.fbId, 0);
        PlaceCheer(Mathf.Clamp(_userModel.Position, 0, cells.Length - 1));
        cheer.ShowAnim();
        UpdateRollView();
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        cheer.HideAnim();
    }

    private void PlaceCheer(int position)
    {
        if (position >= 0 && position < cells.Length)
        {
            cheer.transform.position = cells[position].StandPosition;
        }
    }

    private void UpdateRollView()
    {
        rollCountLabel.text = _userModel.RollCount.ToString();
        rollButton.interactable = IsIdel && _userModel.HasRoll && _userModel.Step != BoardStep.Done;
    }

    public void OnRoll()
    {
        if (_userModel == null || !IsIdel || !_userModel.HasRoll || _userModel.Step == BoardStep.Done)
        {
            return;
        }
        _userModel.RollCount--;
        Throw();
    }

    private void Throw()
    {
        _rolling = true;
        UpdateRollView();
        PopupPanelManager.Current.ShowBoardGameActivityRandomView();
    }

    /// <summary>
    /// The dice showed steps: the piece walks them, stopping at the last cell.
    /// </summary>
    public void OnRolled(int steps)
    {
        _rolling = false;
        if (_userModel == null)
        {
            return;
        }
        int from = Mathf.Clamp(_userModel.Position, 0, cells.Length - 1);
        int to = Mathf.Min(from + steps, cells.Length - 1);
        _userModel.Position = to;
        _moving = true;
        UpdateRollView();
        cells[from].OnLeft();
        WalkStep(from, to);
    }

    private void WalkStep(int current, int target)
    {
        if (current >= target)
        {
            float arrivedTime = cheer.MoveFinished();
            gameObject.RunActions(new MTDelayTime(arrivedTime), new MTCallFunc(OnWalkFinished));
            return;
        }
        int next = current + 1;
        float moveTime = cheer.Move(cells[current].sideType, cells[next].sideType);
        cheer.gameObject.RunActions(new MTMoveTo(moveTime, cells[next].StandPosition),
            new MTCallFunc(() =>
            {
                cells[next].OnArrived(next == target);
                WalkStep(next, target);
            }));
    }

    private void OnWalkFinished()
    {
        _moving = false;
        if (_userModel.Position >= cells.Length - 1)
        {
            _userModel.Step = BoardStep.Done;
            _rerollPending = false;
        }
        if (_rerollPending)
        {
            _rerollPending = false;
            Throw();
            return;
        }
        UpdateRollView();
    }

    /// <summary>
    /// The cell the piece stopped on grants another throw, made as soon as the piece has arrived.
    /// </summary>
    public void Rerool()
    {
        _rerollPending = true;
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

    public void OnIntroBtnClicked()
    {
        PopupPanelManager.Current.ShowBoardGameActivityIntroUI();
    }

    public void ClosePanel()
    {
        if (IsHiding() || !IsIdel)
        {
            return;
        }
        PopupPanelManager.Current.HideBoardGameActivityMainUI(this);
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
