/*
 * One row of the language popup. Setting its code localizes the label and swaps in a language-name
 * sprite when one exists. Clicking forwards the row to its container box.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettingBoxItem : MonoBehaviour
{
    [HideInInspector]
    public LanguageSettingBox containerBox;
    Button _button;
    [SerializeField]
    GameObject _langNameText;
    [SerializeField]
    Image _langNameImg;
    string _langKeyCode;
    public int index;

    public string langKeyCode
    {
        get
        {
            return _langKeyCode;
        }
        set
        {
            _langKeyCode = value;
            // Here name is the UITextLanguage field declared below, not the object's name.
            name.langKeyTail = _langKeyCode;

            // For a code such as "en" the path becomes "MultiLanguage/en/ui/LangName_en". When no
            // sprite is found there, the text label is shown instead.
            string resPath = string.Format("MultiLanguage/{0}/ui/LangName_{1}", _langKeyCode, _langKeyCode);
            Sprite langNameSprite = AssetUtility.CreateMultiLangSprite(resPath);
            if (langNameSprite != null)
            {
                _langNameImg.gameObject.SetActive(true);
                _langNameText.SetActive(false);

                _langNameImg.sprite = langNameSprite;
                QuabeRex.Utils.ImageUtil.SetSizeAsSpriteNativeSize(_langNameImg);
            }
            else
            {
                _langNameImg.gameObject.SetActive(false);
                _langNameText.SetActive(true);
            }
        }
    }
    public GameObject checkMarkObj;
    public UITextLanguage name;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    public void OnSelect()
    {
        checkMarkObj.SetActive(true);
        // The current language's row is made non-interactive, so it cannot be picked again.
        _button.interactable = false;
    }

    public void OnDeselect()
    {
        checkMarkObj.SetActive(false);
        _button.interactable = true;
    }

    public void OnClick()
    {
        containerBox.OnLangSelect(this);
    }
}
