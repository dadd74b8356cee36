/*
 * A map button for the sale promotion: it follows PromotionThanksGiving's CanShow to show or hide
 * itself, counts down the time left on its label, and opens the sale panel on click. The icon
 * prefab is loaded lazily on the first show, and its Spine animation switches to "strike" once the
 * first three tiers are bought. State is read again on EVENT_STATE_CHANGED, on resume and on each
 * click.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ThanksGivingSaleActivityEntry : MapButtonEntry
{
    private SkeletonGraphic _spine;
    private Text _textTime;
    /// <summary>
    /// _leftTime is a local float countdown between refreshes from the promotion; _lastLeftTime is
    /// the last whole second shown.
    /// </summary>
    private float _leftTime = -1;
    private int _lastLeftTime = -1;
    private List<DiamondPayItem> _payItems = new List<DiamondPayItem>();

    protected override void Awake()
    {
        _payItems.Clear();
        base.Awake();
        OnStateChanged();
        QuabeRex.EventManager.RegisterEvent(PromotionThanksGiving.EVENT_STATE_CHANGED, OnStateChanged);
    }

    protected override void Update()
    {
        base.Update();

        if (state == State.Hide)
            return;

        int leftTime = -1;
        // A value of 0 or less (the start value -1, a reset by OnStateChanged, or run out) fetches
        // fresh time and hides the button if none is left. Otherwise unscaled time is subtracted.
        // Example: 10.4 minus 0.5 gives 9.9, shown as 10.
        if (_leftTime <= 0)
        {
            leftTime = PromotionThanksGiving.Instance.GetGiftLeftTime();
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
            leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (leftTime != _lastLeftTime)
        {
            _lastLeftTime = leftTime;
            _textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    /// <summary>
    /// After resume, OnStateChanged resets the countdown so the next Update fetches fresh time.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            OnStateChanged();
        }
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent(PromotionThanksGiving.EVENT_STATE_CHANGED, OnStateChanged);
    }
    
    public override void OnClick()
    {
        base.OnClick();
        OnStateChanged();
        if (state != State.Hide)
        {
            // Builds the same list as the auto popup, from the promotion's cached items, but
            // passes 1 and false where the auto popup passes 0 and true.
            _payItems.Clear();
            if (PromotionThanksGiving.Instance != null && PromotionThanksGiving.Instance.CanShow)
            {
                if (PromotionThanksGiving.Instance.GetModel().firstGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionThanksGiving.Instance.GetInnerFirstPay());
                }
                if (PromotionThanksGiving.Instance.GetModel().secondGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionThanksGiving.Instance.GetInnerSecondPay());
                }
                if (PromotionThanksGiving.Instance.GetModel().thirdGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionThanksGiving.Instance.GetInnerThirdPay());
                }
                _payItems.Add(PromotionThanksGiving.Instance.GetInnerFourthPay());
                PopupPanelManager.Current.ShowThanksGivingSaleMainUI(_payItems,1,false);
            }
        }
    }

    /// <summary>
    /// Hidden buttons sort last, and visible ones follow PromotionManager's order. When the other
    /// button's type has no order (-1), this one comes first; equal orders return 1.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
        if (comparePart == null)
            return -1;
        
        if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide))
            return 0; //一样

        if (state == State.Hide)
            return 1;

        if (comparePart.state == State.Hide)
            return -1;

        int order = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionThanksGiving.Instance);
        int compareOrder =
            QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
        if (compareOrder != -1)
        {
            return order < compareOrder ? -1 : 1;
        }

        return -1;
    }

    void OnStateChanged()
    {
        if (PromotionThanksGiving.Instance != null && PromotionThanksGiving.Instance.CanShow)
        {
            _leftTime = -1;
            Show();
            UpdateIcon();
            // Selects the looping "strike" animation once the first three tiers are bought,
            // otherwise "still". DefaultMix 0 switches with no blend.
            if (PromotionThanksGiving.Instance.GetModel().firstGiftPurchaseState == 1 
                && PromotionThanksGiving.Instance.GetModel().secondGiftPurchaseState == 1 
                && PromotionThanksGiving.Instance.GetModel().thirdGiftPurchaseState == 1)
            {
                _spine.AnimationState.Data.DefaultMix = 0;
                _spine.AnimationState.SetAnimation(0,"strike",true);
            }
            else
            {
                _spine.AnimationState.Data.DefaultMix = 0;    
                _spine.AnimationState.SetAnimation(0,"still",true);
            }
        }
        else
        {
            Hide(false);
        }
    }

    void UpdateIcon()
    {
        // Builds the icon only once: old children of the content node are removed, the prefab is
        // instantiated there, and its SkeletonGraphic and "Text" child are cached.
        if (_textTime == null || _spine == null)
        {
            Transform parent = GetContent();
            if (parent.childCount > 0)
            {
                parent.RemoveAllChildren();
            }
            
            Transform iconTransform = Instantiate(
                QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>(
                    "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingSaleEntry.prefab", null));
            iconTransform.SetParent(parent, false);
            _spine = iconTransform.GetComponent<SkeletonGraphic>();
            _textTime = iconTransform.Find("Text").GetComponent<Text>();
        }
    }
}
