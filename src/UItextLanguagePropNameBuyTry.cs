/*
 * Try button label. SetProp joins the translated "propBuy.try" text, a space and the translated
 * prop name, stores that finished string as langKey and then refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuyTry : UITextLanguagePropName
{
    protected override bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return true;
    }

    public override void SetProp(StartPropType type)
    {
        langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
        Refresh();
    }

    public override void SetProp(PropsType type)
    {
        langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
        Refresh();
    }
}
