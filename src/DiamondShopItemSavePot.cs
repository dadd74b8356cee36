/*
 * Shows the piggy-bank entry of the diamond shop, driven by a SaveMoneyActivityController passed
 * to InitSavePot. InitSavePot picks the pig animation and speech text from the controller's states
 * and shows the saved amount and price. It must run before Update or OnBuy, since both use the
 * controller. Update counts down the remaining activity time each frame, and the activityIsOpen
 * property swaps between the active and gray buy buttons whenever the activity's started state
 * changes. Buying first breaks the pot through the controller and only then starts the store
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Utils;

/// <summary>
/// 钻石商店的存钱罐元素
/// </summary>
public class DiamondShopItemSavePot : DiamondShopItem
{
    public Text SpeakBubbleText;
    public Text TimeText;
    public string SpineName1;
    public string SpineName2;
    public string SpineName3;
    public string SpineName4;
    public string SpineName5;
    public string Context1;
    public string Context2;

    private SaveMoneyActivityController controller;
    public GameObject buyButton;
    public GameObject buyButtonGray;
    private SkeletonGraphic SpeakBubbleSpine;
    private bool _activityIsOpen;
    private int lastFrameLeftTime = -1;

    // 活动是否开启, 状态变化时切换购买按钮
    private bool activityIsOpen
    {
        // Reading this property has a side effect. The button swap happens only when the freshly
        // computed state differs from the cached one, which starts out false.
        get
        {
            bool isOpen = controller.GetPeriod() == ActivityPeriod.Started;
            if (_activityIsOpen != isOpen)
            {
                if (isOpen)
                {
                    buyButton.SetActive(true);
                    buyButtonGray.SetActive(false);
                }
                else
                {
                    buyButton.SetActive(false);
                    buyButtonGray.SetActive(true);
                }
                _activityIsOpen = isOpen;
            }
            return _activityIsOpen;
        }
    }

    public void InitSavePot(SaveMoneyActivityController saveMoneyActivityController)
    {
        controller = saveMoneyActivityController;
        string animationName = string.Empty;
        string contextKey = string.Empty;

        GameObject fullLabel = transform.Find("FullLabel").gameObject;
        fullLabel.SetActive(false);

        // Only state5 shows the full label. A state not listed here leaves the animation name
        // empty.
        switch (saveMoneyActivityController.GetSaveMoneyPigState())
        {
            case SaveMoneyPigState.state1:
                animationName = SpineName1;
                break;
            case SaveMoneyPigState.state2:
                animationName = SpineName2;
                break;
            case SaveMoneyPigState.state3:
                animationName = SpineName3;
                break;
            case SaveMoneyPigState.state4:
                animationName = SpineName4;
                break;
            case SaveMoneyPigState.state5:
                animationName = SpineName5;
                fullLabel.SetActive(true);
                break;
        }

        // NotReachMininum uses the first text key, and the other two listed states share the
        // second.
        switch (saveMoneyActivityController.GetSaveMoneyState())
        {
            case SaveMoneyState.NotReachMininum:
                contextKey = Context1;
                break;
            case SaveMoneyState.ReceiveMininumButNotFull:
            case SaveMoneyState.Full:
                contextKey = Context2;
                break;
        }

        // The pig spine object is created once and reused on later calls. It is attached under
        // PigSpineParent with unit scale, zero position and zero rotation.
        if (SpeakBubbleSpine == null)
        {
            GameObject spineObj = Instantiate<GameObject>(controller.GetPigSpinePrefab());
            SpeakBubbleSpine = spineObj.GetComponent<SkeletonGraphic>();
            SpeakBubbleSpine.transform.SetParent(transform.Find("PigSpineParent"));
            SpeakBubbleSpine.transform.localScale = Vector3.one;
            SpeakBubbleSpine.transform.localPosition = Vector3.zero;
            SpeakBubbleSpine.transform.localEulerAngles = Vector3.zero;
        }

        SpeakBubbleSpine.AnimationState.SetAnimation(0, animationName, false);
        SpeakBubbleText.text = LangConfig.Current.GetLangByKey(contextKey);

        Text numText = transform.Find("Num/NumText").GetComponent<Text>();
        numText.text = StringUtil.FormatNum(saveMoneyActivityController.GetMoney(), 6);

        // While the activity is open, the blue price content replaces the normal content until the
        // minimum is reached.
        if (activityIsOpen)
        {
            bool notReachMinimum = saveMoneyActivityController.GetSaveMoneyState() == SaveMoneyState.NotReachMininum;
            buyButton.transform.Find("Enable/Content").gameObject.SetActive(!notReachMinimum);
            buyButton.transform.Find("Enable/ContentBlue").gameObject.SetActive(notReachMinimum);
            if (notReachMinimum)
            {
                Text priceText = buyButton.transform.Find("Enable/ContentBlue/Text").GetComponent<Text>();
                priceText.text = QuabeRex.Purchase.MTPurchaseManager.Instance.PriceStringOfItem(_iapID);
            }
        }

        buyButtonGray.transform.Find("Enable/Content/Text").GetComponent<Text>().text = QuabeRex.Purchase.MTPurchaseManager.Instance.PriceStringOfItem(_iapID);
        icon.gameObject.SetActive(false);
        Text_name.langKeyTail = SaveMoneyActivityController.IAP_KEY;
    }

    void Update()
    {
        if (controller == null)
        {
            return;
        }

        if (!activityIsOpen)
        {
            return;
        }

        // The remaining time is read from the model each frame, reduced only by this frame's
        // delta, rounded up and clamped at zero. For example, 12.3 minus 0.016 gives 13. The label
        // is rewritten only when that whole-second value changes.
        float timeLeft = (float)controller.GetUserModel().timeLeft;
        timeLeft -= Time.deltaTime;
        int seconds = Mathf.CeilToInt(timeLeft);
        if (seconds < 0)
        {
            seconds = 0;
        }

        if (seconds != lastFrameLeftTime)
        {
            TimeText.text = UserInfo.FormatUnlimitedTime(seconds);
            lastFrameLeftTime = seconds;
        }
    }

    /// <summary>
    /// Unlike the base, this override skips the shop-box animation check. DiamondShopBox.IsBuying
    /// is raised for the whole flow. The first callback starts the purchase with this entry as
    /// listener, and the next two clear the flag.
    /// </summary>
    public override void OnBuy()
    {
        Tracker.Instance.Track("shop", new[] { "BuyItem", _paySourceVia.ToString(), _iapID, _iapKey });
        DiamondShopBox.IsBuying = true;
        controller.BreakSavePot(0,
            () =>
            {
                QuabeRex.Purchase.MTPurchaseManager.Instance.PurchaseItem(_iapID, _paySourceVia.ToString(), this, QuabeRex.Purchase.MTPurchaseResult.None);
            },
            () =>
            {
                DiamondShopBox.IsBuying = false;
            },
            () =>
            {
                DiamondShopBox.IsBuying = false;
            },
            null);
    }
}
