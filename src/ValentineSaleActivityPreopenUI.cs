/*
 * Pre-open popup for the Valentine sale: shows the level needed and a countdown to the start, and
 * closes itself when the button is pressed, when the countdown reaches zero or when the activity
 * period turns TimeUp. Values are read from PromotionValentine, and show and hide are tracked with
 * the IAP item resolved from the pay item passed as panel data.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class ValentineSaleActivityPreopenUI : PopupPanel {

    public Button confirmBtn;
    public Text textTimeLeft;

    private IAPItem _iapItem;
    private int _lastTimeLeft;

    public void Close() {
        PopupPanelManager.Current.HideValentineSalePreOpenUI(this, PopupPanelCloseType.Close);
        // Removes the handler that Awake registered.
        EventManager.UnregisterEvent("PromotionValentine.StateChanged", OnStateChanged);
    }

    protected override void Awake() {
        base.Awake();
        confirmBtn.onClick.AddListener(Close);

        // The description text is optional; when it is found, it gets the open level as its
        // argument.
        Transform trans = transform.Find("Content/Text/DesText");
        if (trans != null) {
            var text = trans.GetComponent<UITextLanguage>();
            if (text != null) {
                text.arg = PromotionValentine.Instance.OpenLevel.ToString();
            }
        }

        // -1 makes the first Update with positive time write the label.
        this._lastTimeLeft = -1;
        EventManager.RegisterEvent("PromotionValentine.StateChanged", OnStateChanged);
    }

    void Update() {
        int leftTime = PromotionValentine.Instance.GetPreOpenLeftTime();
        // Any non-positive time closes the panel.
        if (leftTime > 0) {
            if (_lastTimeLeft != leftTime) {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
                _lastTimeLeft = leftTime;
            }
        }
        else {
            Close();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        // The panel expects a DiamondPayItem as its data; its key is mapped to the IAP item used
        // by both track calls.
        DiamondPayItem payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(payItem.iapKey);

        // "0" marks the show here, and "1" marks the hide in OnHideEffectStart.
        Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapID);
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();

        Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapID);
    }

    private void OnStateChanged() {
        ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.ValentineSale);
        if (period == ActivityPeriod.TimeUp) {
            Close();
        }
    }
}
