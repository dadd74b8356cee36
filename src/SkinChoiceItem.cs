using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One style in the skin editor's list: its picture and marks for the style in use, owned, free for
/// the first pick and newly unlocked. Tapping it selects it in the editor, which also counts as
/// having seen a new style.
/// </summary>
public class SkinChoiceItem : MonoBehaviour
{
    public Image icon;
    public Button button;
    public GameObject selectedMark;
    public GameObject currentMark;
    public GameObject ownedMark;
    public GameObject freeMark;
    public GameObject newMark;

    private SkinCustomizePanel _panel;
    private SkinStatus _skinStatus;
    private SkinInfoItem _skinInfo;

    void Awake()
    {
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    public void UpdateItem(SkinCustomizePanel panel, SkinStatus skinStatus, SkinInfoItem skinInfo)
    {
        _panel = panel;
        _skinStatus = skinStatus;
        _skinInfo = skinInfo;

        SkinStatusType status = skinStatus.GetStatus(skinInfo.index);
        bool inUse = status == SkinStatusType.Current;
        SetActive(currentMark, inUse);
        SetActive(ownedMark, !inUse && status == SkinStatusType.Own);
        SetActive(freeMark, skinStatus.IsInitFree() && skinInfo.initFree);
        SetActive(newMark, skinStatus.IsNewUnlockSkin(skinInfo.index));
    }

    public void UpdateSelected(bool selected)
    {
        SetActive(selectedMark, selected);
        if (selected && _skinStatus != null && _skinStatus.IsNewUnlockSkin(_skinInfo.index))
        {
            _skinStatus.ReadNewUnlockSkin(_skinInfo.index);
            SetActive(newMark, false);
        }
    }

    public void OnClick()
    {
        if (_panel != null)
        {
            _panel.SelectItem(this);
        }
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }
}
