/*
 * Map button for the winter sale. It is shown while PromotionWinter.CanShow holds and re-checks on
 * EVENT_STATE_CHANGED, on resume and on click, loading its icon prefab once to get the countdown
 * label. Update reads the pre-open or sale time left once, counts it down locally with unscaled
 * time, reads again only after the local count is used up, and hides when the read gives no time.
 * A click opens the pre-open or main sale panel, and CompareTo places the button among the other
 * map buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class WinterSaleActivityEntry : MapButtonEntry
{
    private Text _textTime;

    /// <summary>
    /// Local countdown in seconds; -1 makes Update read the time from PromotionWinter on the next
    /// frame.
    /// </summary>
    private float _leftTime = -1;
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged();
        EventManager.RegisterEvent(PromotionWinter.EVENT_STATE_CHANGED, OnStateChanged);
    }

    protected override void Update()
    {
        base.Update();

        if (this.state == State.Hide)
        {
            return;
        }

        int seconds = -1;
        // The real time left is read only when the local count is used up.
        if (_leftTime <= 0)
        {
            if (PromotionWinter.Instance.IsPreOpen)
            {
                seconds = PromotionWinter.Instance.GetPreOpenLeftTime();
            }
            else
            {
                seconds = PromotionWinter.Instance.GetCurrentGiftLeftTime();
            }

            if (seconds <= 0)
            {
                Hide(false);
                return;
            }

            _leftTime = seconds;
        }
        else
        {
            // Unscaled time keeps counting regardless of the game's time scale; 10.3 seconds left
            // shows as 11.
            _leftTime -= Time.unscaledDeltaTime;
            seconds = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (seconds != _lastLeftTime)
        {
            _lastLeftTime = seconds;
            _textTime.text = UserInfo.FormatUnlimitedTime(seconds);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // On resume the state is checked again, and that resets _leftTime, so time spent
            // paused is read afresh.
            OnStateChanged();
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent(PromotionWinter.EVENT_STATE_CHANGED, OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();

        // The state is refreshed first, so a click on an expired offer hides the button instead of
        // opening a panel.
        OnStateChanged();
        if (this.state == State.Hide)
        {
            return;
        }

        DiamondPayItem payItem = null;
        if (PromotionWinter.Instance.IsPreOpen)
        {
            payItem = PromotionWinter.Instance.Gift;
            PopupPanelManager.Current.ShowWinterPreOpenUI(payItem, "ClickBtn");
        }
        else
        {
            payItem = PromotionWinter.Instance.Gift;
            PopupPanelManager.Current.ShowWinterSaleMainUI(payItem, "ClickBtn", false);
        }
    }

    /// <summary>
    /// A negative result sorts this entry first. Hidden entries go last; this entry goes before
    /// FindDucksGiftEntry, after everything else while in pre-open, and otherwise by the promotion
    /// manager's order, going first when the other button has no order (-1).
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
        // 按照优先级排序
        // 未显示自己的活动也排最后
        if (comparePart == null)
        {
            return -1;
        }

        if (this == comparePart || (this.state == State.Hide && comparePart.state == State.Hide))
        {
            return 0;
        }

        if (this.state == State.Hide)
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

        if (PromotionWinter.Instance.IsPreOpen)
        {
            return 1;
        }

        int promotionOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionWinter.Instance);
        int order = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (order != -1)
        {
            // Equal orders also give 1, which places this entry after the other.
            return (promotionOrder < order) ? -1 : 1;
        }
        else
        {
            return -1;
        }
    }

    private void OnStateChanged()
    {
        if(PromotionWinter.Instance != null && PromotionWinter.Instance.CanShow)
        {
            // Reset so that the next Update reads the fresh time left.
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
        // The prefab is loaded only once; any children already under the content are removed
        // before it is attached.
        if (_textTime == null)
        {
            Transform content = GetContent();
            if (content.childCount > 0)
            {
                QuabeRex.Utils.TransformUtil.RemoveAllChildren(content);
            }
            Transform trans = Instantiate(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/WinterSale/WinterSaleEntry.prefab"));
            trans.SetParent(content, false);
            _textTime = trans.Find("Text").GetComponent<Text>();
        }
    }

}
