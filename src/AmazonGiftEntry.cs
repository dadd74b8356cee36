/*
 * Shows a map button with a countdown while the gift promotion is open, and opens the promotion's
 * gift box when tapped. Visibility follows the promotion's state-changed event, with an extra
 * check in Awake, on resume and on each click. Update asks the promotion for the remaining seconds
 * once, counts down locally with unscaled frame time, and rewrites the label only when the
 * whole-second value changes. The countdown label comes from a prefab that is built the first time
 * the button is shown.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class AmazonGiftEntry : MapButtonEntry
{
    private Text _textTime;
    
    /// <summary>
    /// Local countdown in seconds. Zero or less makes the next Update fetch a fresh value, and
    /// OnStateChanged sets it to -1 to force that fetch.
    /// </summary>
    private float _leftTime = -1;
    /// <summary>
    /// Whole-second value last written to the label, so the label text is only reformatted when the
    /// second changes.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged(PromotionAmazonGift.Instance.IsOpen);
        QuabeRex.EventManager.RegisterEvent<bool>(PromotionAmazonGift.EVENT_STATE_CHANGED, OnStateChanged);
    }

    private void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<bool>(PromotionAmazonGift.EVENT_STATE_CHANGED, OnStateChanged);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // The local countdown does not run during a pause, so on resume the state is read
            // again, and the countdown resets to a fresh fetch.
            OnStateChanged(PromotionAmazonGift.Instance.IsOpen);
        }
    }
    
    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
            return;
        
        int leftTime = -1;

        // Example: after a reset the next frame fetches, say, 3600 and shows it. Later frames
        // subtract frame time, and when the local value reaches zero the promotion is asked again.
        // A reply of zero or less hides the button.
        if (_leftTime <= 0)
        {
            leftTime = PromotionAmazonGift.Instance.GetCurrentGiftLeftTime();
            if (leftTime <= 0)
            {
                Hide(false);
                return;
            }
            _leftTime = leftTime;
        }
        else
        {
            _leftTime -= Time.unscaledDeltaTime;
            // Ceiling keeps the label on the second still in progress, so 12.3 seconds left shows
            // as 13. The clamp stops a negative value on the final frame.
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
        
        // Re-evaluates the state first, so a tap after the promotion expired hides the button
        // instead of opening the box.
        OnStateChanged(PromotionAmazonGift.Instance.IsOpen);
        if (state == State.Hide)
            return;

        DiamondPayItem match = PromotionAmazonGift.Instance.CurrentGift;

        PopupPanelManager.Current.ShowAmazonGiftBox(match, "ClickBtn", false);

    }

    /// <summary>
    /// Hidden entries sort after visible ones. Two visible entries are ordered by promotion order,
    /// and when the other entry's type has no promotion order (-1), this one goes first.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {

        if(comparePart==null)
            return -1;

        if (
            this==comparePart ||(this.state==State.Hide && comparePart.state==State.Hide))
        {
            return 0;
        }
        if(state==State.Hide)
            return 1;
        if(comparePart.state==State.Hide)
            return -1;

        int thisOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionAmazonGift.Instance);

        int otherOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());

        if (otherOrder != -1)
            return thisOrder < otherOrder ? -1 : 1;

        return -1;
    }

    private void OnStateChanged(bool isOpen)
    {
        if (isOpen && PromotionAmazonGift.Instance.CanShow)
        {
            _leftTime = -1;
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
        if (_textTime == null)
        {
            Transform content = GetContent();
            // Any existing children of the content are removed before the prefab instance is
            // added.
            if (content.childCount > 0)
                TransformUtil.RemoveAllChildren(content);

            Transform iconTrans = Instantiate<Transform>(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(
                                            "Assets/Art/AbResources/Activity/AmazonGift/AmazonGiftEntry.prefab", null));
            iconTrans.SetParent(content, false);
            _textTime = iconTrans.Find("Text").GetComponent<Text>();
        }
    }
}
