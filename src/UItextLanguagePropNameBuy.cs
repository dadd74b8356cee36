/*
 * Buy button label. SetProp joins the translated "propBuy.button" text, a space and the translated
 * prop name, stores that finished string as langKey and then refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuy : UITextLanguagePropName
{
    protected override bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return true;
    }

    public override void SetProp(StartPropType type)
    {
        langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
        Refresh();
    }

    public override void SetProp(PropsType type)
    {
        langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
        Refresh();
    }
}
