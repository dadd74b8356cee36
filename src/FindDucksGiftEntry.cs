/*
 * Map button for the find-ducks gift. It counts down the current gift's remaining time, opens the
 * gift box on click, and rebuilds its icon prefab when the current gift's icon name changes. Open
 * state arrives through PromotionFindDucks' bool state event and is read again on Awake, on resume
 * and on each click.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class FindDucksGiftEntry : MapButtonEntry
{
    private string _iconName;
    private Text _textTime;
    private float _leftTime = -1;
    private int _lastLeftTime = -1;

    protected override void Awake()
    {
        base.Awake();
        this.OnStateChanged(PromotionFindDucks.Instance.IsOpen);
        EventManager.RegisterEvent<bool>(PromotionFindDucks.EVENT_STATE_CHANGED, OnStateChanged);
    }
    void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(PromotionFindDucks.EVENT_STATE_CHANGED, OnStateChanged);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) {
            this.OnStateChanged(PromotionFindDucks.Instance.IsOpen);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (state == State.Hide) {
            return;
        }

        int leftTime = -1;
        // The promotion is queried only after the local countdown expires; otherwise time is
        // subtracted using unscaled time and rounded up. While no icon prefab has set _textTime,
        // the text write is skipped.
        if (_leftTime <= 0) {
            leftTime = PromotionFindDucks.Instance.GetCurrentGiftLeftTime();
            if (leftTime <= 0) {
                Hide(false);
                return;
            }
            _leftTime = leftTime;
        } else {
            _leftTime -= Time.unscaledDeltaTime;
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }
        if (leftTime != _lastLeftTime && _textTime != null) {
            _lastLeftTime = leftTime;

            _textTime.text = UserInfo.FormatUnlimitedTime (leftTime);
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        // Checking the state first means a closed promotion hides the button instead of opening
        // the box.
        this.OnStateChanged(PromotionFindDucks.Instance.IsOpen);
        if (state != State.Hide) {
            var giftItem = PromotionFindDucks.Instance.CurrentGift;
            PopupPanelManager.Current.ShowFindDucksGiftBox(giftItem,"ClickBtn");
        }
    }

    /// <summary>
    /// Hidden buttons sort last. A NewYearGiftEntry goes ahead of this button. Other types follow
    /// PromotionManager's order, and types it does not know go after this button.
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
        if ( comparePart is NewYearGiftEntry ) {
            return 1;
        }
     
        int order = PromotionManager.Instance.GetPromotionOrder(PromotionFindDucks.Instance);
        int mbtOrder = PromotionManager.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (mbtOrder != -1) {
            return order < mbtOrder ? -1 : 1;
        }
        return -1;
    }

    void OnStateChanged(bool isOpen)
    {
        // Showing needs both the event's open flag and the promotion's CanShow.
        if (isOpen && PromotionFindDucks.Instance.CanShow) {
            _leftTime = -1;
            Show();
            UpdateIcon();
        } else {
            Hide(false);
        }
    }

    void UpdateIcon()
    {
        // The prefab is rebuilt only when the icon name changes, and since _iconName starts null
        // the first call always builds it. "duck2" selects the mother icon; any other name selects
        // the baby icon.
        var icon = PromotionFindDucks.Instance.CurrentGift.icon;
        if (icon != _iconName) {
            _iconName = icon;
            Transform content = this.GetContent();
            if (content.childCount > 0) {
                TransformUtil.RemoveAllChildren(content);
            }
            Transform entryRoot = null;
            if (icon == "duck2") {
                entryRoot = UnityEngine.Object.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/DailyEventFindingDucks/DuckSaleEntryMotherIcon.prefab"));
            } else {
                entryRoot = UnityEngine.Object.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/DailyEventFindingDucks/DuckSaleEntryBabyIcon.prefab"));
            }
            entryRoot.SetParent(content, false);
            _textTime = entryRoot.Find("Text").GetComponent<Text>();
        }
    }
}
