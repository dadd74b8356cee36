/*
 * Holds per-language content on the component. GetLocalContent returns the content of the first
 * entry whose code equals the current language code, so with duplicate codes the earliest entry
 * wins, and returns an empty string when none matches.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UITextLocalLanguageInfo : UnityEngine.MonoBehaviour
{
    public string key;
    public LocalLanguageInfo[] infos;

    public string GetLocalContent()
    {
        string localCode = LangConfig.Current.CurLangCode;
        string result = string.Empty;
        foreach (LocalLanguageInfo i in infos)
        {
            if (localCode == i.code)
            {
                result = i.content;
                break;
            }
        }
        return result;
    }
}

[Serializable]
public class LocalLanguageInfo
{
    public string code;
    public string content;
}
