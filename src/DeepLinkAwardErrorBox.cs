/*
 * Error popup for a failed link reward; the string passed as data becomes the tail of the
 * message's language key, and Escape closes it.
 */
using QuabeRex;
using UnityEngine;

/// <summary>
/// Dynamic Link 奖励领取失败界面
/// </summary>
public class DeepLinkAwardErrorBox : PopupPanel
{
    public UITextLanguage textLangMsg;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        
        textLangMsg.langKeyTail = _popupPanelAnimInfo.data as string;
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideDeepLinkAwardErrorBox(this);
    }
}
