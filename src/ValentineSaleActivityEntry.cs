/*
 * Map button for the Valentine sale. It is visible while the promotion can show, counts down to
 * the sale start (pre-open) or end, and opens the pre-open or main sale panel on click. State is
 * re-read on the promotion's state event, on app resume and on click. Update asks the promotion
 * for seconds left only when the local countdown has run out, and otherwise counts down locally in
 * unscaled time.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ValentineSaleActivityEntry : MapButtonEntry
{
    private Text _textTime;
    /// <summary>
    /// Local countdown in seconds; any value at or below zero, such as the -1 OnStateChanged sets,
    /// forces a fresh query on the next Update.
    /// </summary>
    private float _leftTime = -1f;
    /// <summary>
    /// Last whole second displayed, so the text is rebuilt only when it changes.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged();
        EventManager.RegisterEvent(PromotionValentine.EVENT_STATE_CHANGED, OnStateChanged);
    }

    protected override void Update()
    {
        base.Update();
        if (state == State.Hide) return;
        
        int leftTime = -1;

        // E.g. a query returning 120 sets _leftTime to 120; later frames subtract the frame time,
        // and once it reaches zero the promotion is queried again, hiding the button if nothing is
        // left.
        if (_leftTime <= 0f)
        {
            if (PromotionValentine.Instance.IsPreOpen)
            {
                leftTime = PromotionValentine.Instance.GetPreOpenLeftTime();
            }
            else
            {
                leftTime = PromotionValentine.Instance.GetCurrentGiftLeftTime();
            }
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
            // Ceiling keeps a fraction like 0.4 s showing as 1 rather than 0.
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (leftTime != _lastLeftTime)
        {
            _lastLeftTime = leftTime;
            _textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // On resume, state is re-read and the countdown is reset to query fresh time.
            OnStateChanged();
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent(PromotionValentine.EVENT_STATE_CHANGED, OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();
        // State is refreshed first so a button that should already be hidden opens nothing.
        OnStateChanged();
        if (state != State.Hide)
        {
            DiamondPayItem definedPayItem = null;
            if (PromotionValentine.Instance.IsPreOpen)
            {
                definedPayItem = PromotionValentine.Instance.Gift;
                PopupPanelManager.Current.ShowValentineSalePreOpenUI(definedPayItem, "ClickBtn");
            }
            else
            {
                definedPayItem = PromotionValentine.Instance.Gift;
                PopupPanelManager.Current.ShowValentineSaleMainUI(definedPayItem, "ClickBtn", false);
            }
        }
    }

    /// <summary>
    /// Returning -1 puts this button first. Hidden buttons go last, and this one precedes
    /// FindDucksGiftEntry. While pre-open it goes after the others; otherwise PromotionManager
    /// order decides, and it precedes buttons without a promotion order.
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
        if (comparePart is FindDucksGiftEntry)
        {
            return -1;
        }
        if (PromotionValentine.Instance.IsPreOpen)
        {
            return 1;
        }

        int myOrder = Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionValentine.Instance);
        int partnerOrder = Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (partnerOrder != -1)
        {
            // Equal orders return 1, placing this button after its partner.
            return myOrder < partnerOrder ? -1 : 1;
        }
        return -1;
    }

    private void OnStateChanged()
    {
        if (PromotionValentine.Instance != null && PromotionValentine.Instance.CanShow)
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
        // The icon prefab is created once, after clearing any existing children of the content.
        if (_textTime == null)
        {
            Transform content = GetContent();
            if (content.childCount > 0)
            {
               TransformUtil.RemoveAllChildren(content);
            }
            string icon = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon1.prefab";
            Transform obj = Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(icon));
            obj.SetParent(content, false);
            _textTime = obj.Find("Text").GetComponent<Text>();
        }
    }
}
