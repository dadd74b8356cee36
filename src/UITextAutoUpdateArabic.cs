using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reshapes the Arabic text of this object's Text for display, anchoring left-aligned text to the
/// right; at start and whenever the owner has set new text (UpdateForArabic). Other languages are
/// left as they are.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextAutoUpdateArabic : MonoBehaviour
{
    private Text _text;

    void Start()
    {
        UpdateForArabic();
    }

    public void UpdateForArabic()
    {
        if (LangConfig.Current == null || !LangConfig.Current.IsArabic())
        {
            return;
        }
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        _text.text = EasyAlphabetArabic.EasyArabicCore.CorrectWithLineWrapping(null, _text);
        if (_text.alignment == TextAnchor.LowerLeft)
        {
            _text.alignment = TextAnchor.LowerRight;
        }
        else if (_text.alignment == TextAnchor.MiddleLeft)
        {
            _text.alignment = TextAnchor.MiddleRight;
        }
        else if (_text.alignment == TextAnchor.UpperLeft)
        {
            _text.alignment = TextAnchor.UpperRight;
        }
    }
}
