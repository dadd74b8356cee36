using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces a prop that has just unlocked, with the free amount the player starts with: its
/// picture, name, what it does and the count. The free amount is counted in the player's props
/// already, so the claim button only closes the box.
/// </summary>
public class PropClaimBox : PopupPanel
{
    public Image icon;
    public UITextLanguagePropName propName;
    public UITextLanguagePropDes propDes;
    public Text countText;

    private PropClaimInfo _info;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as PropClaimInfo;
        int count;
        if (_info.type == (int)SysteItemType.StartProp)
        {
            StartPropType type = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(type);
            propName.SetProp(type);
            propDes.SetProp(type);
            count = PropConfig.Current.GetPropInitNum(type);
        }
        else
        {
            PropsType type = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(type);
            propName.SetProp(type);
            propDes.SetProp(type);
            count = PropConfig.Current.GetPropInitNum(type);
        }
        countText.text = "x" + count;
    }

    public void OnClaim()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HidePropClaimBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HidePropClaimBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
