/*
 * Shows one purchasable diamond-shop entry and starts its in-app purchase. One of the
 * UpdateDiamondPayItem overloads must run before OnBuy, because it stores the owning shop box,
 * purchase ID, key and pay source that OnBuy sends to tracking and to the purchase manager. The
 * item registers itself as the purchase listener. The manager's start and finish callbacks
 * therefore come back here, are forwarded to the shop box, and end with a result prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

/// <summary>
/// 钻石商店的元素
/// </summary>
public class DiamondShopItem : MonoBehaviour,QuabeRex.Purchase.MTPurchaseManagerPurchaseListener {
    public GameObject hotIcon;
    public GameObject bestValueIcon;
    public GameObject limitedIcon;
    public Image icon;
    public UITextLanguage Text_name;
    public Text price;
    public GameObject [] InfoList;

    protected DiamondShopBox diamondShopBox;
    protected PaySourceVia _paySourceVia;
    protected string _iapID;
    protected string _iapKey;

    /// <summary>
    /// Base setup shared by both overloads. It caches the identifiers OnBuy needs, makes the entry
    /// visible and asks the purchase manager for the display price of the stored ID.
    /// </summary>
    public void UpdateDiamondPayItem(DiamondShopBox _diamondShopBox, string iapId, string iapKey, PaySourceVia paySourceVia)
    {
        diamondShopBox = _diamondShopBox;
        _paySourceVia = paySourceVia;
        _iapKey = iapKey;
        _iapID = iapId;

        gameObject.SetActive(true);
        price.text = QuabeRex.Purchase.MTPurchaseManager.Instance.PriceStringOfItem(_iapID);
    }

    // 更新
    virtual public void UpdateDiamondPayItem(DiamondShopBox _diamondShopBox, DiamondPayItem item, PaySourceVia paySourceVia)
	{
        UpdateDiamondPayItem(_diamondShopBox, item.iapId, item.iapKey, paySourceVia);
        // The special value picks at most one badge: 1 is hot, 2 is best value and 3 is limited,
        // while any other value hides all three. The limited badge is optional in the prefab,
        // which is why it is null-checked.
        hotIcon.SetActive(item.special == 1);
        bestValueIcon.SetActive(item.special == 2);
        if (limitedIcon != null)
        {
            limitedIcon.SetActive(item.special == 3);
        }
        
        ImageUtil.SetImageWithSpriteNativeSize(icon, AssetUtility.CreateIconImage(item.icon, "IAPDefault"));

        // The award-slot layout is used only when exactly three info objects are assigned.
        // Otherwise the single text under Num/NumText shows item.num.
        if( InfoList != null && InfoList.Length == 3 )
        {
            // An award count above three matches no case, so the slots keep whatever active state
            // they already had.
            switch( item.awardItems.Count )
            {
                case 0:
                    InfoList[0].SetActive(false);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
                case 1:
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
				// Two awards use slots 1 and 2 and leave slot 0 hidden.
				case 2:
					InfoList[0].SetActive(false);
					InfoList[1].SetActive(true);
					InfoList[2].SetActive(true);
					break;
                case 3:  
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(true);
                    InfoList[2].SetActive(true);
                    break;
            }

            // index advances only for active slots, so award items map in order onto the visible
            // slots. For example, with two awards slot 1 gets award 0 and slot 2 gets award 1.
            int index = 0;
            for( int i = 0; i < InfoList.Length; ++i )
            {
                GameObject infoObj = InfoList[i];
                if ( infoObj.activeSelf == false )
                {
                    continue;
                }

                Image iconImage = infoObj.transform.Find( "IconGold" ).GetComponent<Image>();
                Text numText = infoObj.transform.Find( "NumText" ).GetComponent<Text>();

                SystemAwardItem awardItem = item.awardItems[ index ];
                ++index;

                iconImage.sprite = AssetUtility.CreateSystemItem( awardItem.type , awardItem.subType );
                numText.resizeTextForBestFit = true;

                // Unlimited energy is shown through the award's own string form instead of a
                // formatted number.
                if( awardItem.type == SysteItemType.UnlimitEnergy )
                {
                    numText.text = awardItem.numToString();
                }
                else
                {
                    numText.text = StringUtil.FormatNum(awardItem.num, 6);
                }
            }
        }
        else
        {
            Text numText = transform.Find("Num/NumText").GetComponent<Text>();
            numText.text = StringUtil.FormatNum(item.num, 6);
        }

        Text_name.langKeyTail = item.iapKey;
	}

	virtual public void OnBuy()
    {
        // Taps are ignored until a shop box is bound, and also while that box is animating in or
        // out.
        if (diamondShopBox == null || diamondShopBox.IsShowingOrHiding())
        {
            return;
        }
        
        Tracker.Instance.Track("shop", new[] { "BuyItem", _paySourceVia.ToString(), _iapID, _iapKey });
        
        QuabeRex.Purchase.MTPurchaseManager.Instance.PurchaseItem(_iapID, _paySourceVia.ToString(), this, QuabeRex.Purchase.MTPurchaseResult.None);
    }

    // 实现购买回调
    public void OnPurchaseStarted(string key)
    {
        if (diamondShopBox != null)
        {
            diamondShopBox.StartBuy(this);
        }
    }

    // 实现购买回调
    public void OnPurchaseFinished(string key, QuabeRex.Purchase.MTPurchaseResult result)
    {
        if (diamondShopBox != null)
        {
            diamondShopBox.FinishedBuy();
        }

        // The result prompt is shown even when no shop box is bound.
        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapID));
    }
}
