/*
 * Runs a prop purchase popup for a start prop or an in-game prop, filling its texts and icon from
 * the PropBuyInfo given as show data. Buying spends diamonds when the price is covered. Otherwise
 * it sends the player to the diamond shop with this panel's type as the return target. When the
 * panel finishes hiding with the Normal way type, the level controller is told.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具购买弹窗
/// </summary>
public class MorePropBuyPanel : PopupPanel
{
    public UITextLanguagePropNameBuyTry titleText;
    public UITextLanguagePropDes desText;
    public Text numText;
    public Text buttonText;
    public UITextLanguagePropNameBuy buyName;
    public Image icon;
    private PropBuyInfo _info;
    private PropItem _propPayItem;

    public void OnBuyItem()
    {
        UserModel user = GameManager.Instance.User;

        // A price above the balance opens the diamond shop and hides this panel with Recover. In
        // that case OnHideEffectDone does not notify the level controller.
        if (_propPayItem.price > user.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info, typeof(MorePropBuyPanel)), false);
            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
        }
        else
        {

            // The system ID built from type and ID tags the cash spend. The prop is then granted
            // as a start prop or a game prop, depending on its type.
            string id = UserModel.GetSystemId((SysteItemType)_propPayItem.type, _propPayItem.id);
            user.ReduceCash(_propPayItem.price, UseCashSourceType.PropBuy, id.ToString());
            if (_propPayItem.type == PropItem.TYPE_START_PROP)
            {
                user.AddStartProp((StartPropType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            else
            {
                user.AddProp((PropsType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            

            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    // Android平台返回键.
    public override bool CanEscape() 
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as PropBuyInfo;
        // The pay item looked up here supplies the count and price shown, and it is what OnBuyItem
        // later charges and grants.
        _propPayItem = PropConfig.Current.GetPropPayItem(_info.id, _info.type);
        numText.text = QuabeRex.Utils.StringUtil.FormatXNum(_propPayItem.num);
        
        LangConfig lang = LangConfig.Current;
        
        buttonText.text = QuabeRex.Utils.StringUtil.FormatNum(_propPayItem.price, 6);
        string tipText = string.Empty;
        if (_info.type == PropItem.TYPE_START_PROP)
        {
            StartPropType itemId = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(itemId);
            tipText = lang.GetLangByKey(string.Concat("startProp.name.", itemId));
            desText.SetProp(itemId);
            buyName.SetProp(itemId);
            titleText.SetProp(itemId);
        }
        else if (_info.type == PropItem.TYPE_GAME_PROP)
        {
            PropsType itemId = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(itemId);
            tipText = lang.GetLangByKey(string.Concat("gameProp.name.", itemId));
            desText.SetProp(itemId);
            buyName.SetProp(itemId);
            titleText.SetProp(itemId);
        }
        else
        {
            // An info type that is neither a start prop nor a game prop only logs an error, and
            // the icon and texts keep their previous values.
            MTDebug.LogError("[MorePropBuyBox] init info = " + _info.DebugLog());
        }

        QuabeRex.Utils.ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (_popupPanelAnimInfo.wayType == PopupPanelWayType.Normal)
        {
            LevelController.Current.OnMorePropBuyBoxHide();
        }
    }
}
