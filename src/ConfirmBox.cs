/*
 * Confirmation popup that, on top of the base Alert display, shows an optional count-and-icon row
 * taken from the ConfirmBoxInfo passed as popup data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Google2u;
using QuabeRex;

/// <summary>
/// 确定弹出框
/// </summary>
public class ConfirmBox : Alert
{
    #region variable
    [SerializeField]
    private Text _num;
    [SerializeField]
    private Image _icon;

    /// <summary>
    /// 弹出框信息
    /// </summary>
    ConfirmBoxInfo _confirmBoxInfo = new ConfirmBoxInfo();
    #endregion

    protected override void OnShowEffectStart()
    {
        // Replaces the default instance with the popup data; data of any other type gives null
        // here.
        _confirmBoxInfo = this._popupPanelAnimInfo.data as ConfirmBoxInfo;
        base.OnShowEffectStart();
        // The row (the parent of _num) is shown only when num is above zero and an icon is set;
        // otherwise it is hidden.
        if (_confirmBoxInfo.num > 0 && _confirmBoxInfo.icon != null)
        {
            _num.text = _confirmBoxInfo.num.ToString();
            _icon.sprite = _confirmBoxInfo.icon;
            _num.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _num.transform.parent.gameObject.SetActive(false);
        }
    }
    
}
