/*
 * Popup that lets the user pick an avatar by clicking one of the children of _avatars. The clicked
 * child's position among its siblings becomes the stored avatar id, and a selection indicator is
 * reparented under that child. Click handlers are added in Awake and removed in OnDestroy, and the
 * view refreshes each time the popup starts showing.
 */
using UnityEngine;
using Me.BnKie9l.UnityToolbag;
using QuabeRex;

/// <summary>
/// 选择用户头像界面
/// </summary>
public class ChooseAvatarBox : PopupPanel
{
    #region 变量      
    [SerializeField]
    Transform _selectedIndicator;
    [SerializeField]
    Transform _avatars;
    #endregion

    #region initialize
    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < _avatars.childCount; i++)
        {
            EventTriggerListener.Get(_avatars.GetChild(i).gameObject).onClick += OnAvatarSelected;
        }
    }

    protected override void OnDestroy()
    {
        for (int i = 0; i < _avatars.childCount; i++)
        {
            EventTriggerListener.Get(_avatars.GetChild(i).gameObject).onClick -= OnAvatarSelected;
        }
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        UpdateView();
    }

    #endregion

    #region demo
    public void OnAvatarSelected(GameObject target)
    {
        // Sibling index 0 maps to id 1, so ids run from 1 to the child count.
        Singleton<GameManager>.Instance.User.avataId = target.transform.GetSiblingIndex() + 1;
        UpdateView();
    }

    public void Close()
    {
        PopupPanelManager.Current.HideChooseAvatarBox(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        Close();
        return true;
    }

    private void UpdateView()
    {
        int avataId = Singleton<GameManager>.Instance.User.avataId;
        // Expects avataId between 1 and the number of avatar children; worldPositionStays false
        // keeps the indicator's local placement under its new parent.
        _selectedIndicator.SetParent(_avatars.GetChild(avataId - 1), false);
    }
    #endregion
}
