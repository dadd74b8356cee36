/*
 * Drives a map button for the Christmas login activity: it shows or hides itself according to the
 * activity controller, counts down the remaining time each frame, and opens one of two popups on
 * click. OnStateChanged is where the button re-reads its state. It runs on Awake, on the
 * state-changed event, on resume from pause and before each click, and it resets the local
 * countdown so that Update next reads the time from the user model.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasLoginActivityEntry : MapButtonEntry
{
    private const string StateChangedEvent = "ChristmasLoginActivityController.StateChanged";
    private const string EntryPrefabPath = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginEntry.prefab";

    /// <summary>
    /// Created by UpdateIcon from the entry prefab, so it is null until the button is first shown.
    /// </summary>
    private Text _timeText;
    private ChristmasLoginActivityController _controller;
    /// <summary>
    /// Local countdown in seconds. Any value of 0 or less makes the next Update read the remaining
    /// time from the user model instead of decrementing.
    /// </summary>
    private float _leftTime = -1f;
    /// <summary>
    /// The whole-second value last written to the label, so the text is rebuilt only when the shown
    /// second changes.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        // Runs once before subscribing so the button starts in the right state even if the event
        // never fires.
        OnStateChanged();
        EventManager.RegisterEvent(StateChangedEvent, OnStateChanged);
    }

    protected override void Update()
    {
        base.Update();
        if (state == State.Hide || _controller == null)
        {
            return;
        }

        int leftSeconds;
        if (_leftTime <= 0f)
        {
            // The cast truncates, so 12.8 seconds becomes 12. A result of 0 or less hides the
            // button.
            leftSeconds = (int)_controller.GetUserModel().timeLeftForDisplay;
            if (leftSeconds <= 0)
            {
                Hide(false);
                return;
            }
            _leftTime = leftSeconds;
        }
        else
        {
            _leftTime -= Time.unscaledDeltaTime;
            // Rounding up means 11.2 seconds left shows as 12. Once _leftTime reaches 0, the next
            // frame reads the time from the model again.
            leftSeconds = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (leftSeconds != _lastLeftTime)
        {
            _lastLeftTime = leftSeconds;
            _timeText.text = UserInfo.FormatUnlimitedTime(leftSeconds);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            OnStateChanged();
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent(StateChangedEvent, OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();
        // Refreshes first, so the click acts on the current controller state rather than a stale
        // one.
        OnStateChanged();
        if (state == State.Hide || _controller == null)
        {
            return;
        }

        if (PopupPanelManager.Current == null)
        {
            return;
        }

        if (_controller.GetPeriod() == ActivityPeriod.PreStarted)
        {
            PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(true);
        }
        else
        {
            PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(false);
        }
    }

    public override int CompareTo(MapButtonEntry comparePart)
    {
        // A visible entry always returns -1, so it sorts first. A hidden entry returns 1 against a
        // visible one and 0 against another hidden entry or itself. Null returns -1, so this entry
        // sorts before it.
        if (comparePart == null)
        {
            return -1;
        }
        if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide))
        {
            return 0;
        }
        if (state == State.Hide)
        {
            return 1;
        }
        return -1;
    }

    private void OnStateChanged()
    {
        _controller = Singleton<ActivityManager>.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin, false);
        if (_controller != null && _controller.CanShow())
        {
            _leftTime = -1f;
            Show();
            UpdateIcon();
        }
        else
        {
            Hide(false);
        }
    }

    private void UpdateIcon()
    {
        // The prefab is instantiated only once, and later shows reuse the existing label.
        if (_timeText != null)
        {
            return;
        }

        Transform content = GetContent();
        // Clears any existing children so that only the instantiated entry sits under the content.
        if (content.childCount > 0)
        {
            TransformUtil.RemoveAllChildren(content);
        }
        Transform entry = Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(EntryPrefabPath, null));
        entry.SetParent(content, false);
        _timeText = entry.Find("Text").GetComponent<Text>();
    }
}
