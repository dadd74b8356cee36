/*
 * Drives the map button for the Day of the Dead promotion. It shows or hides itself from the
 * promotion's CanShow on wake, on the promotion's state-changed event, on resume and on click. It
 * also counts down the remaining time on its label. The countdown asks the promotion once for the
 * pre-open or current-gift seconds, then runs locally on unscaled frame time. A click opens either
 * the pre-open box with the first gift or the gift box with the current gift, and CompareTo places
 * the button among other map buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayOfTheDeadGiftEntry : MapButtonEntry
{
    Text _textTime;
    /// <summary>
    /// When _leftTime is at or below zero, the next Update reads the time again from the promotion,
    /// and OnStateChanged sets it to -1 to force that. _lastLeftTime stops the label being
    /// rewritten every frame.
    /// </summary>
    float _leftTime = -1;
    int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged();
        QuabeRex.EventManager.RegisterEvent("PromotionDayOfTheDead.StateChanged", OnStateChanged);
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent("PromotionDayOfTheDead.StateChanged", OnStateChanged);
    }

    /// <summary>
    /// On resume, state and time are read again, because the local countdown did not advance while
    /// paused.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            OnStateChanged();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
        {
            return;
        }

        // For example, a fresh read of 90 sets _leftTime to 90 and shows 90. After a 0.3 s frame
        // it is 89.7, CeilToInt gives 90, and the label is unchanged until it reaches 89. A read
        // of 0 or less hides the button.
        int leftTime = -1;
        if (_leftTime <= 0)
        {
            if (PromotionDayOfTheDead.Instance.IsPreOpen)
            {
                leftTime = PromotionDayOfTheDead.Instance.GetPreOpenLeftTime();
            }
            else
            {
                leftTime = PromotionDayOfTheDead.Instance.GetCurrentGiftLeftTime();
            }
            if (leftTime <= 0)
            {
                Hide();
                return;
            }
            _leftTime = leftTime;
        }
        else
        {
            // Unscaled time keeps the countdown at real speed when Time.timeScale is changed.
            _leftTime -= Time.unscaledDeltaTime;
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (leftTime != _lastLeftTime)
        {
            _lastLeftTime = leftTime;
            _textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        // The state is checked again first, so a click after the promotion ends hides the button
        // instead of opening a box.
        OnStateChanged();
        if (state != State.Hide)
        {
            DiamondPayItem payItem = null;
            if (PromotionDayOfTheDead.Instance.IsPreOpen)
            {
                payItem = PromotionDayOfTheDead.Instance.FirstGift;
                PopupPanelManager.Current.ShowDayOfTheDeadGiftPreOpenBox(payItem, "ClickBtn");
            }
            else
            {
                payItem = PromotionDayOfTheDead.Instance.CurrentGift;
                PopupPanelManager.Current.ShowDayOfTheDeadGiftBox(payItem, "ClickBtn");
            }
        }
    }

    /// <summary>
    /// Hidden buttons sort after visible ones, and two hidden ones compare equal. While in
    /// pre-open, this button sorts after any visible other button. Otherwise promotion order
    /// decides, lowest first: orders 2 and 5 give -1, while equal orders give 1. An other button
    /// with no promotion order (-1) sorts after this one.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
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
        if (comparePart.state == State.Hide)
        {
            return -1;
        }

        if (PromotionDayOfTheDead.Instance.IsPreOpen)
        {
            return 1;
        }

        int myOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionDayOfTheDead.Instance);
        int compareOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (compareOrder != -1)
        {
            return myOrder < compareOrder ? -1 : 1;
        }

        return -1;
    }

    void OnStateChanged()
    {
        if (PromotionDayOfTheDead.Instance.CanShow)
        {
            _leftTime = -1;
            this.Show();
            UpdateIcon();
        }
        else
        {
            this.Hide();
        }
    }

    /// <summary>
    /// Builds the icon only once. It clears any children under the content node, instantiates the
    /// prefab from the asset bundle and keeps its Text for the countdown.
    /// </summary>
    void UpdateIcon()
    {
        if (_textTime == null)
        {
            var content = GetContent();
            if (content.childCount > 0)
            {
                QuabeRex.Utils.TransformUtil.RemoveAllChildren(content);
            }
            
            var icon = GameObject.Instantiate<Transform>(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDeadSale.prefab"));
            icon.SetParent(content, false);
            _textTime = icon.Find("Text").GetComponent<Text>();
        }
    }
}
