/*
 * Drives the package sale's map button: it shows or hides the button from
 * PromotionCombinationPackageSale.CanShow, and counts down the pre-open time or the gift time.
 * State is re-read in Awake, on the promotion's state-change event, when the app resumes and on
 * click. Each re-read shows the button and forces a fresh time fetch, or hides it. The time label
 * comes from a prefab instantiated the first time the button is shown. CompareTo places this
 * button among other map buttons using hidden state, pre-open state, activity start times and
 * promotion order.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
/// <summary> 礼包促销入口</summary>
public class CombinationPackageSaleEntry : MapButtonEntry
{
    /// <summary>
    /// Set only by UpdateIcon; Update uses it only while shown, after OnStateChanged has built the
    /// icon.
    /// </summary>
    private Text _textTime;

    /// <summary>
    /// A local float countdown; a value of zero or below makes Update fetch the time from the
    /// promotion again.
    /// </summary>
    private float _leftTime = -1;
    /// <summary>
    /// The last whole second written, so the label only changes when the second value changes.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged();
        QuabeRex.EventManager.RegisterEvent("PromotionCombinationPackageSale.StateChanged", OnStateChanged);
    }

    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
            return;

        var leftTime = -1;
        // Re-sync branch: it takes the authoritative time, which is the pre-open time before
        // opening and the gift time after, and hides the button if that time is zero or below.
        if (_leftTime <= 0)
        {
            if (PromotionCombinationPackageSale.Instance.IsPreOpen)
                leftTime = PromotionCombinationPackageSale.Instance.GetPreOpenLeftTime();
            else
                leftTime = PromotionCombinationPackageSale.Instance.GetCurrentGiftLeftTime();

            if (leftTime <= 0)
            {
                // 停留时间到了，自动关闭
                Hide();
                return;
            }
            _leftTime = leftTime;
        }
        else
        {
            // Unscaled time keeps the countdown independent of Time.timeScale. For example, a
            // fetched 10 becomes 9.98 and shows ceil 10; -0.01 shows 0, and the next frame fetches
            // again.
            _leftTime -= Time.unscaledDeltaTime;
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (leftTime != _lastLeftTime)
        {
            _lastLeftTime = leftTime;

            _textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // On resume the state is re-read and _leftTime is reset, so time spent paused is picked up
        // from the promotion.
        if (!pause)
        {
            OnStateChanged();
        }
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent("PromotionCombinationPackageSale.StateChanged", OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();

        // The state is refreshed first, so a click on a button that has expired only hides it.
        OnStateChanged();
        if (state != State.Hide)
        {
            DiamondPayItem item = null;
            // During pre-open the click opens nothing; after opening, the current gift opens the
            // main UI with "ClickBtn" as its source.
            if (!PromotionCombinationPackageSale.Instance.IsPreOpen)
            {
                item = PromotionCombinationPackageSale.Instance.Gift;
                PopupPanelManager.Current.ShowCombination_Package_SaleMainUI(item, "ClickBtn");
            }
        }
    }

    public override int CompareTo(MapButtonEntry comparePart)
    {
        // Negative values sort this button first: a null other, a shown versus a hidden button,
        // and any FindDucksGiftEntry all give -1.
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

        // While pre-open, this button sorts after every other shown button except
        // FindDucksGiftEntry.
        if (PromotionCombinationPackageSale.Instance.IsPreOpen)
        {
            return 1;
        }

        if (comparePart is CombinationSofaSaleEntry)
        {
            // The result is the other start time minus this one. If the other started later, the
            // value is positive and this button sorts after it, so the sale that started most
            // recently comes first.
            return (int)(QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Sofa_Sale) - QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Package_Sale));
        }
        else if (comparePart is CombinationTeaSaleEntry)
        {
            return (int)(QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Tea_Sale) - QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Package_Sale));
        }
        else if (comparePart is CombinationClockSaleEntry)
        {
            return (int)(QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Clock_Sale) - QuabeRex.Singleton<ActivityManager>.Instance.GetStartTime(ActivityType.Combination_Package_Sale));
        }

        // For the remaining types, the lower promotion order goes first. If the other button's
        // order is -1, this button sorts first.
        var myOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionCombinationPackageSale.Instance);
        var otherOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (otherOrder != -1)
        {
            return myOrder < otherOrder ? -1 : 1;
        }

        return -1;
    }

    private void OnStateChanged()
    {
        if (PromotionCombinationPackageSale.Instance != null && PromotionCombinationPackageSale.Instance.CanShow)
        {
            // Resetting to -1 makes the next Update fetch a fresh time.
            _leftTime = -1;
            Show();
            UpdateIcon();
        }
        else
        {
            Hide();
        }
    }

    private void UpdateIcon()
    {
        // The icon is built only once. Any existing children of the content are removed, the entry
        // prefab is instantiated, and the label is taken from its child named "Text".
        if (_textTime == null)
        {
            var container = GetContent();
            if (container.childCount > 0)
            {
                container.RemoveAllChildren();
            }
            var res = Object.Instantiate(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(CombinationPackageSaleActivityController.ENTRY_PREFAB_PATH)).transform;
            res.SetParent(container, false);
            _textTime = res.Find("Text").GetComponent<Text>();
        }
    }
}
