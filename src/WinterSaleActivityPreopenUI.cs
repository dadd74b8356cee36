/*
 * Pre-open popup for the winter sale. It counts down to opening, refreshing the text only when the
 * seconds value changes, and closes itself when the countdown reaches zero or the activity reports
 * TimeUp. Showing and hiding each send a giftBoxPre event, using the item read from the panel's
 * data at show time.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinterSaleActivityPreopenUI : PopupPanel
{
    public Button confirmBtn;
    public Text textTimeLeft;

    private IAPItem _iapItem;
    private int _lastTimeLeft = -1;

    public void Close()
    {
        PopupPanelManager.Current.HideWinterSalePreOpenUI(this, PopupPanelCloseType.Close);
        // Closing also drops the state-change listener registered in Awake.
        QuabeRex.EventManager.UnregisterEvent("PromotionWinter.StateChanged", OnStateChanged);
    }

    protected override void Awake()
    {
        base.Awake();
        confirmBtn.onClick.AddListener(Close);
        Transform descTrans = base.transform.Find("Content/Text/DesText");
        if (descTrans != null)
        {
            var comp = descTrans.GetComponent<UITextLanguage>();
            if (comp != null)
            {
                // The description text gets the sale's opening level as its argument.
                comp.arg = PromotionWinter.Instance.OpenLevel.ToString();
            }
        }

        QuabeRex.EventManager.RegisterEvent("PromotionWinter.StateChanged", OnStateChanged);
    }

    private void Update()
    {
        int timeLeft = PromotionWinter.Instance.GetPreOpenLeftTime();
        if (timeLeft > 0)
        {
            if (_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The panel data must be a DiamondPayItem; the _iapItem set here is reused by the hide
        // tracking.
        DiamondPayItem goods = _popupPanelAnimInfo.data as DiamondPayItem;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(goods.iapKey);
        Tracker.Instance.Track("giftBoxPre", new string[] { "0", _iapItem.iapKey, _iapItem.iapID });
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.Track("giftBoxPre", new string[] { "1", _iapItem.iapKey, _iapItem.iapID });
    }

    private void OnStateChanged()
    {
        ActivityPeriod promotionPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Winter_Sale);
        if (promotionPeriod == ActivityPeriod.TimeUp)
        {
            Close();
        }
    }
}
