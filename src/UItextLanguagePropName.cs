/*
 * Localized prop name. SetProp builds a key such as "gameProp.name." plus the PropsType name and
 * refreshes, and Start is overridden to do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropName : UITextLanguage
{
    protected override void Start()
    {
    }

    protected override bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return true;
    }

    public virtual void SetProp(StartPropType type)
    {
        langKey = "startProp.name." + type;
        Refresh();
    }

    public virtual void SetProp(PropsType type)
    {
        langKey = "gameProp.name." + type;
        Refresh();
    }
}
