/*
 * A tutorial popup for the snowball activity that shows a live countdown and offers Play or Close.
 * Awake looks up the activity controller and user model. The panel closes itself when the model is
 * missing, when its timeLeft reaches zero, or when the SnowballEvent close event arrives. The
 * source string from the show animation data is sent with each close or play tracking call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityTutoUI : PopupPanel
{
    public static SnowBallActivityTutoUI Instance { get; private set; }

    public Text timeLabel;
    public HighLightButton playBtn;
    public HighLightButton closeBtn;

    private SnowBallActivityController _controller;
    private SnowBallActivityUserModel _userModel;
    private string _source;

    private double _lastTimeLeft = -1;

    public void ClosePanel()
    {
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            // Tracks code "1" for a close, with the show source and the activity config id. It is
            // skipped when no controller was found.
            if (_controller != null)
                Tracker.Instance.TrackSnowBallPanel("1", _source, _controller.GetConfig().Id.ToString());

            PopupPanelManager.Current.HideSnowBallActivityTutoUI(this);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        _controller =
            QuabeRex.Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
        if (_controller != null)
            _userModel = _controller.GetUserModel<SnowBallActivityUserModel>();
    }

    private void Start()
    {
        playBtn.onClick.AddListener(
            () =>
            {
                // Tracks code "2" for play, then closes the panel and opens the start box for the
                // current map level. ClosePanel also tracks a "1" event along the way.
                Tracker.Instance.TrackSnowBallPanel("2", _source, _controller.GetConfig().Id.ToString());
                ClosePanel();
                PopupPanelManager.Current.ShowStartBox(
                    MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal,
                    ShowStartBoxReason.fromSnowBallActivity, null);
            }
        );

        closeBtn.onClick.AddListener(ClosePanel);
    }

    private void Update()
    {
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }

        // The label is rebuilt only when timeLeft changes; _lastTimeLeft starts at -1, so the
        // first frame sets it.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int) _userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        // _source stays null when the panel is shown without data.
        if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
        {
            _source = (string)_popupPanelAnimInfo.data;
        }

        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        ClosePanel();
        return true;
    }

    private void OnActivityClosed(ActivityType typeValue)
    {
        if (typeValue == ActivityType.SnowballEvent)
        {
            if (gameObject.activeInHierarchy && !IsHiding())
            {
                ClosePanel();
            }
        }
    }
}
