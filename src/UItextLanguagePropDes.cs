/*
 * Localized prop description whose key is "startProp.des." or "gameProp.des." plus the type's
 * name. Start is overridden to do nothing, and SetProp sets the key and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropDes : UITextLanguage
{
    protected override void Start()
    {
    }

    protected override bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return true;
    }

    public void SetProp(StartPropType type)
    {
        // Fetches the Text on first use, since this Start does no setup.
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        langKey = "startProp.des." + type;
        Refresh();
    }

    public void SetProp(PropsType type)
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        langKey = "gameProp.des." + type;
        Refresh();
    }
}
