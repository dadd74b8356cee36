/*
 * Shows the lucky streak main panel. Awake labels each streak slot with its number, and the show
 * effect picks the chat bubble text by streak count and moves the highlight onto the current slot.
 * The bubble scales in after the show effect ends. Update keeps the countdown current and closes
 * the panel when the model is missing or time runs out. An activity-close event registered on show
 * also closes it and is unregistered on hide.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class LuckyStreakActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public UITextLanguage chatBubbleLabel;
    public GameObject chatBubble;
    public Text[] streakLabels;
    public RectTransform[] streakGifts;
    public RectTransform highlight;
    private ActivityController _controller;
    private LuckyStreakActivityUserModel _userModel;
    private double _lastTimeLeft = -1;

    protected override void Awake()
    {
        base.Awake();
        _controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_LuckyStreak, false);
        if (_controller != null)
            _userModel = _controller.GetUserModel<LuckyStreakActivityUserModel>();
        // Slot i-1 gets number i and the last slot gets "+", so with seven labels the last reads
        // the prefix followed by "7+"; at least one label is required.
        for (int i = streakLabels.Length; i >= 1; i--)
        {
            streakLabels[i - 1].text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + i;
        }
        streakLabels[streakLabels.Length - 1].text += "+";
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        // Update Chatbubble Language
        if (_userModel.streakCount > 0)
        {
            if (_userModel.streakCount > 1)
            {
                chatBubbleLabel._arg = _userModel.streakCount.ToString();
                chatBubbleLabel.langKeyTail = "B_Plural";
            }                
            else
            {
                chatBubbleLabel._arg = _userModel.streakCount.ToString();
                chatBubbleLabel.langKeyTail = "B";
            }                            
        }            
        else
            chatBubbleLabel.langKeyTail = "A";

        // The bubble stays hidden at zero scale until OnShowEffectDone scales it up.
        chatBubble.transform.localScale = Vector3.zero;
        chatBubble.SetActive(false);
        // Update highlight
        if (highlight != null)
        {
            highlight.gameObject.SetActive(_userModel.streakCount > 0);
            if (_userModel.streakCount > 0)
            {
                // The slot index is clamped so long streaks stay on the last slot; if
                // MAX_STREAK_COUNT were 7, a streak of 9 would use index 6. streakGifts needs that
                // many entries.
                highlight.SetParent(streakGifts[Mathf.Min(_userModel.streakCount, LuckyStreakActivityController.MAX_STREAK_COUNT) - 1]);
                highlight.anchoredPosition = new Vector2(14, 0);
            }
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        chatBubble.SetActive(true);
        CurveTemplate curve = AssetUtility.CreateCurveTemplate("ChatBubble_Scale");
        curve.target = chatBubble.transform;
        curve.info.duration = 0.3f;
        curve.isExecute = true;
    }

    private void Update()
    {
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
        // The text is reformatted only when the value changes; _lastTimeLeft starts at -1, so the
        // first frame always writes it, and the cast drops any fraction of a second.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.DailyEvent_LuckyStreak && gameObject.activeInHierarchy && !IsHiding())
            ClosePanel();
    }

    public void ClosePanel()
    {
        // The IsHiding guard makes repeated calls harmless, since Update calls this every frame
        // once time has run out.
        if (!IsHiding())
        {
            if (_controller != null)
                Tracker.Instance.TrackLSPanel("1", (string)_popupPanelAnimInfo.data, _controller.GetConfig().Id.ToString());
            PopupPanelManager.Current.HideLuckyStreakActivityMainUI(this);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        ClosePanel();
        return true;
    }
}
