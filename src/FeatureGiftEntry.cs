/*
 * Map button for the feature promotion, with the same countdown and sorting rules as the Day of
 * the Dead entry but no pre-open phase. It listens for the promotion's boolean state-changed event
 * and re-checks on wake, resume and click. A click opens the coin-sale gift box with the current
 * gift.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class FeatureGiftEntry : MapButtonEntry
{
    Text _textTime;
    /// <summary>
    /// When _leftTime is at or below zero, the next Update reads the time again from the promotion.
    /// _lastLeftTime limits label writes to changes of whole seconds.
    /// </summary>
    float _leftTime = -1;
    int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged(PromotionFeature.Instance.IsOpen);
        EventManager.RegisterEvent<bool>(PromotionFeature.EVENT_STATE_CHANGED, OnStateChanged);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(PromotionFeature.EVENT_STATE_CHANGED, OnStateChanged);
    }

    /// <summary>
    /// On resume, open state and time are read again, because the local countdown did not run while
    /// paused.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            OnStateChanged(PromotionFeature.Instance.IsOpen);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
        {
            return;
        }

        // The first read sets the local timer, and later frames subtract unscaled delta time and
        // round up. For example, 12.4 shows 13 until it falls to 12. A read of 0 or less hides the
        // button.
        int leftTime = -1;
        if (_leftTime <= 0)
        {
            leftTime = PromotionFeature.Instance.GetCurrentGiftLeftTime();
            if (leftTime <= 0)
            {
                Hide();
                return;
            }
            _leftTime = leftTime;
        }
        else
        {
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

        // State is re-checked first, so a stale button hides instead of opening the box.
        OnStateChanged(PromotionFeature.Instance.IsOpen);
        if (state != State.Hide)
        {
            DiamondPayItem payItem = PromotionFeature.Instance.CurrentGift;
            PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(payItem, "ClickBtn");
        }
    }

    /// <summary>
    /// Hidden buttons sort last, and two hidden ones are equal. Between visible buttons the lower
    /// promotion order comes first, and equal orders give 1. An other button with no known order
    /// (-1) sorts after this one.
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

        int myOrder = Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionFeature.Instance);
        int compareOrder = Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (compareOrder != -1)
        {
            return myOrder < compareOrder ? -1 : 1;
        }

        return -1;
    }

    /// <summary>
    /// isOpen carries the flag value passed with the event. CanShow is still checked, and it also
    /// requires time left and ready assets.
    /// </summary>
    void OnStateChanged(bool isOpen)
    {
        if (isOpen && PromotionFeature.Instance.CanShow)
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
    /// Creates the prefab icon only once, replacing any children under the content node, and keeps
    /// its Text for the countdown.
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

            var icon = GameObject.Instantiate<Transform>(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/CommonFeature/FeatureGiftEntryIcon.prefab"));
            icon.SetParent(content, false);
            _textTime = icon.Find("Text").GetComponent<Text>();
        }
    }
}
