/*
 * Map button for the clock combination sale. It counts down either to the start while the activity
 * is pre-started or to the gift's end while it runs. State-change events, resuming from pause and
 * clicks all go through OnStateChanged, which shows or hides the button and builds its prefab
 * content once. A click after the start opens the sale's main UI, and CompareTo sets its place
 * among the other map buttons.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CombinationClockSaleEntry : MapButtonEntry
{
    
    private Text _textTime;
    /// <summary>
    /// Local countdown in seconds. At zero or below, Update reads a fresh value from the promotion,
    /// and OnStateChanged sets it to -1 to force that read.
    /// </summary>
    private float _leftTime = -1;
    /// <summary>
    /// Last value shown, so the text is rewritten only on change.
    /// </summary>
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        OnStateChanged();
        EventManager.RegisterEvent(PromotionCombinationClockSale.EVENT_STATE_CHANGED, OnStateChanged);
    }   

    protected override void Update()
    {
        base.Update();
        if (state == State.Hide) {
            return;
        }
        
        int leftTime = -1;
        // The promotion is queried only after the local countdown has expired. Between queries the
        // countdown runs on unscaled time and rounds up, so 12.3 seconds left shows as 13. A fresh
        // value of zero or less hides the button.
        if (_leftTime <= 0) {
            // 进入现在判断状态，避免因跨日PromotionCombinationClockSale没有及时更新，再判断IsPreOpen
            if (PromotionCombinationClockSale.Instance.IsPreOpen) {
                leftTime = PromotionCombinationClockSale.Instance.GetPreOpenLeftTime();
            } else {
                leftTime = PromotionCombinationClockSale.Instance.GetCurrentGiftLeftTime();
            }
            if (leftTime <= 0) {
                Hide(false);
                return;
            }
            _leftTime = leftTime;
        } else {
            _leftTime -= Time.unscaledDeltaTime;
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }
        if (leftTime != _lastLeftTime) {
            _lastLeftTime = leftTime;

            _textTime.text = UserInfo.FormatUnlimitedTime (leftTime);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // On resume the state is checked again, which also resets the countdown so time spent
        // paused is picked up.
        if (!pause) {
            OnStateChanged();
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(PromotionCombinationClockSale.EVENT_STATE_CHANGED, OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();
        // The state is refreshed first, so a click after the sale has ended hides the button
        // instead of opening a popup; clicks during pre-start do nothing.
        OnStateChanged();
        if (state != State.Hide) {
            DiamondPayItem giftItem = null;
            if (PromotionCombinationClockSale.Instance.IsPreOpen) {
                return;
            }
            giftItem = PromotionCombinationClockSale.Instance.Gift;
            PopupPanelManager.Current.ShowCombination_Clock_SaleMainUI(giftItem,"ClickBtn");
        }
    }

    /// <summary>
    /// A negative result puts this button first. Hidden buttons go last, a FindDucksGiftEntry goes
    /// after this one, and a pre-started sale goes after any other visible button. Against other
    /// combination sale entries the result is their start time minus this sale's start time. For
    /// example, a package start of 1000 and a clock start of 1200 gives -200, so the later-started
    /// sale goes first. Other types are ordered by PromotionManager, and unknown types go after
    /// this one.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
        if ( comparePart == null ) {
            return -1;
        }
        if ( this == comparePart || (state == State.Hide && comparePart.state == State.Hide) ) {
            return 0;
        }
        if ( state == State.Hide ) {
            return 1;
        }
        if ( comparePart.state == State.Hide ) {
            return -1;
        }
        if ( comparePart is FindDucksGiftEntry ) {
            return -1;
        }
        if (PromotionCombinationClockSale.Instance.IsPreOpen) {
            return 1;
        }
        if (comparePart is CombinationPackageSaleEntry) {
            return (int)(ActivityManager.Instance.GetStartTime(ActivityType.Combination_Package_Sale) - ActivityManager.Instance.GetStartTime(ActivityType.Combination_Clock_Sale));
        }
        if (comparePart is CombinationTeaSaleEntry) {
            return (int)(ActivityManager.Instance.GetStartTime(ActivityType.Combination_Tea_Sale) - ActivityManager.Instance.GetStartTime(ActivityType.Combination_Clock_Sale));
        }
        if (comparePart is CombinationSofaSaleEntry) {
            return (int)(ActivityManager.Instance.GetStartTime(ActivityType.Combination_Sofa_Sale) - ActivityManager.Instance.GetStartTime(ActivityType.Combination_Clock_Sale));
        }
        
        int order = PromotionManager.Instance.GetPromotionOrder(PromotionCombinationClockSale.Instance);
        int mbtOrder = PromotionManager.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (mbtOrder != -1) {
            return order < mbtOrder ? -1 : 1;
        }
        return -1;
    }

    void OnStateChanged()
    {
        // CanShow is also true during pre-start, so the button appears with a countdown to the
        // start.
        if (PromotionCombinationClockSale.Instance != null && PromotionCombinationClockSale.Instance.CanShow) {
            _leftTime = -1;
            Show();
            UpdateIcon();
        } else {
            this.Hide(false);
        }
    }

    void UpdateIcon()
    {
        // The prefab is built only once. Any existing children of the content transform are
        // removed first, and the "Text" child becomes the countdown label.
        if (_textTime == null) {
            // 动态加载挂件
            Transform content = this.GetContent();
            if (content.childCount > 0) {
                TransformUtil.RemoveAllChildren(content);
            }
            Transform entryRoot = UnityEngine.Object.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(CombinationClockSaleActivityController.ENTRY_PREFAB_PATH));
            entryRoot.SetParent(content, false);
            _textTime = entryRoot.Find("Text").GetComponent<Text>();
        }
    }
}
