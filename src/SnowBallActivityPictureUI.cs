/*
 * A picture popup that closes on a background tap, on Escape, or when the snowball activity
 * closes. The background button stays disabled until the show effect is done and the Update
 * countdown from _lastTime runs out; Awake sets that to 0, so the button turns on the frame after
 * the show effect ends. The activity-close handler is added when showing starts and removed when
 * hiding starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityPictureUI : PopupPanel
{
    public static SnowBallActivityPictureUI Instance { get; private set; }

    public Button bgBtn;
    private float _lastTime;
    private bool _isCanUpdate;

    /// <summary>
    /// The guard stops repeated taps or events during hiding from asking the manager to hide the
    /// panel twice.
    /// </summary>
    public void ClosePanel()
    {
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.HideSnowBallActivityPictureUI(this);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        _lastTime = 0;
        _isCanUpdate = false;
        if (bgBtn != null)
        {
            bgBtn.enabled = false;
        }
    }

    private void Start()
    {
        bgBtn.onClick.AddListener(
            () =>
            {
                ClosePanel();
            }
        );
    }

    private void Update()
    {
        if (_isCanUpdate)
        {
            _lastTime -= Time.deltaTime;
            if (_lastTime <= 0)
            {
                _isCanUpdate = false;
                bgBtn.enabled = true;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        bgBtn.enabled = false;
        base.OnShowEffectStart();
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        _isCanUpdate = true;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    /// <summary>
    /// When the base allows escape, closing starts here and true reports the key as handled.
    /// </summary>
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
