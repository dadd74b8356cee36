/*
 * Runs the prop purchase popup, showing a start prop or an in-game prop from the PropBuyInfo
 * passed as show data and buying it with diamonds. A price above the balance opens the diamond
 * shop and hides this box with Recover. When the box was opened from the level start screen, both
 * a completed purchase and closing show the start box again before this box hides.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具购买弹窗
/// </summary>
public class PropBuyBox : PopupPanel
{
    public UITextLanguagePropName titleText;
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

        // The comparison is strict, so a balance equal to the price is enough to buy.
        if (_propPayItem.price > user.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info, typeof(PropBuyBox)), false);
            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
        }
        else
        {
            // The spend is tagged with the system ID of the prop type and ID. The prop count is
            // then granted as a start prop or a game prop, depending on its type.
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

            if (_info.backType == typeof(LevelStartBase))
            {
                PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover);
            }

            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }

    public void OnClose()
    {
        if (_info.backType == typeof(LevelStartBase))
        {
            PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover);
        }
        PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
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
        // _info and _propPayItem are set here, so OnBuyItem and OnClose depend on the show effect
        // having started.
        _propPayItem = PropConfig.Current.GetPropPayItem(_info.id, _info.type);
        numText.text = QuabeRex.Utils.StringUtil.FormatXNum(_propPayItem.num);

        LangConfig lang = LangConfig.Current;

        buttonText.text = QuabeRex.Utils.StringUtil.FormatNum(_propPayItem.price, 6);
        if (_info.type == PropItem.TYPE_START_PROP)
        {
            StartPropType itemId = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(itemId);
            desText.SetProp(itemId);
            titleText.SetProp(itemId);
            buyName.SetProp(itemId);
        }
        else if (_info.type == PropItem.TYPE_GAME_PROP)
        {
            PropsType itemId = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(itemId);
            desText.SetProp(itemId);
            titleText.SetProp(itemId);
            buyName.SetProp(itemId);
        }
        else
        {
            // An unknown info type only logs, and the icon and texts keep their previous values.
            MTDebug.LogError("[PropBuyBox] init info = " + _info.DebugLog());
        }

        QuabeRex.Utils.ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }
}
