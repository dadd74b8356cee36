using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Puts the text of langKey (followed by langKeyTail) in the current language into this object's
/// Text, with _arg put in for "{0}". It redraws when the language changes. Arabic text is reshaped
/// and left-anchored text is anchored right.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextLanguage : MonoBehaviour
{
    public const string CHANGE_UI_LANG_CONTENT_EVENT = "UITextLanguage_CHANGE_UI_LANG_CONTENT_EVENT";

    public string langKey = string.Empty;

    /// <summary>
    /// Value put in for "{0}" of the text; null leaves the text as it is.
    /// </summary>
    [HideInInspector]
    public string _arg;

    protected Text _text;

    /// <summary>
    /// Sets _arg and redraws the text at once.
    /// </summary>
    public string arg
    {
        get { return _arg; }
        set
        {
            _arg = value;
            Refresh();
        }
    }

    private string _langKeyTail = string.Empty;

    public Text text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    public string textStr
    {
        get { return text.text; }
        set { text.text = value; }
    }

    /// <summary>
    /// Appended to langKey to make the key; setting it redraws the text at once.
    /// </summary>
    public string langKeyTail
    {
        get { return _langKeyTail; }
        set
        {
            _langKeyTail = value ?? string.Empty;
            Refresh();
        }
    }

    private string FullKey
    {
        get { return langKey + _langKeyTail; }
    }

    void Awake()
    {
        EventManager.RegisterEvent(CHANGE_UI_LANG_CONTENT_EVENT, OnLanguageChanged);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(CHANGE_UI_LANG_CONTENT_EVENT, OnLanguageChanged);
    }

    /// <summary>
    /// Draws the text once at start when its key is known; otherwise the prefab's text stays.
    /// </summary>
    protected virtual void Start()
    {
        if (LangConfig.Current != null && CheckHasAnyKeyMatch(LangConfig.Current))
        {
            Refresh();
        }
    }

    protected virtual bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return lang.HasLangByKey(FullKey);
    }

    private void OnLanguageChanged()
    {
        if (!string.IsNullOrEmpty(FullKey))
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        if (text == null)
        {
            return;
        }
        string content = LangConfig.Current.GetLangByKey(FullKey) ?? string.Empty;
        if (_arg != null && content.Contains("{0}"))
        {
            content = string.Format(content, _arg);
        }
        text.text = content;

        if (LangConfig.Current.IsArabic())
        {
            text.text = EasyAlphabetArabic.EasyArabicCore.CorrectWithLineWrapping(null, text);
            if (text.alignment == TextAnchor.LowerLeft)
            {
                text.alignment = TextAnchor.LowerRight;
            }
            else if (text.alignment == TextAnchor.MiddleLeft)
            {
                text.alignment = TextAnchor.MiddleRight;
            }
            else if (text.alignment == TextAnchor.UpperLeft)
            {
                text.alignment = TextAnchor.UpperRight;
            }
        }
    }
}
