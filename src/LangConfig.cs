using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;
using Language;

/// <summary>
/// The text table (langConf): one row per text key, one column per language code. The current
/// language is the player's choice, else the device language.
/// </summary>
public class LangConfig
{
    private const string LANG_CODE_PREFS_KEY = "LangConfigLangCode";
    private const string RANDOM_USER_NAME_KEY_PREFIX = "randomUserName.";

    /// <summary>
    /// The language codes the player can choose, in the table's column order.
    /// </summary>
    public static readonly string[] ActiveLang = Enum.GetNames(typeof(KeylangConfEnum));

    private static LangConfig _instance;
    public static LangConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LangConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _langKeys = new Dictionary<string, MTJSONObject>();
    private List<string> _randomUserNameKeys = new List<string>();
    private string _curLangCode;

    private LangConfig()
    {
    }

    public Dictionary<string, MTJSONObject> LangKeys
    {
        get
        {
            return _langKeys;
        }
    }

    /// <summary>
    /// The chosen language is kept in PlayerPrefs; setting an unknown code is ignored.
    /// </summary>
    public string CurLangCode
    {
        get
        {
            if (_curLangCode == null)
            {
                string saved = PlayerPrefs.GetString(LANG_CODE_PREFS_KEY, string.Empty);
                _curLangCode = Array.IndexOf(ActiveLang, saved) != -1 ? saved : SystemLangCode.FromSystemLanguage(Application.systemLanguage);
            }
            return _curLangCode;
        }
        set
        {
            if (Array.IndexOf(ActiveLang, value) == -1)
            {
                MTDebug.LogError("LangConfig::CurLangCode: unknown language code " + value);
                return;
            }
            _curLangCode = value;
            PlayerPrefs.SetString(LANG_CODE_PREFS_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public void Init()
    {
        _langKeys = new Dictionary<string, MTJSONObject>();
        _randomUserNameKeys.Clear();
        string confName = LangConfEnumsFileEnum.langConf.ToString();
        Dictionary<string, MTJSONObject> langPart = GameConfig.Instance.GetConfigDic(confName);
        if (langPart == null)
        {
            MTDebug.LogError("LangConfig::Init: Config is null.");
            return;
        }
        _langKeys = langPart;
        foreach (string key in _langKeys.Keys)
        {
            if (key.StartsWith(RANDOM_USER_NAME_KEY_PREFIX, StringComparison.Ordinal))
            {
                _randomUserNameKeys.Add(key);
            }
        }
    }

    public bool HasLangByKey(string key)
    {
        return !string.IsNullOrEmpty(key) && _langKeys.ContainsKey(key);
    }

    /// <summary>
    /// The text in the current language; English when that cell is empty, the key itself when the
    /// table has no such row.
    /// </summary>
    public string GetLangByKey(string key)
    {
        MTJSONObject row;
        if (string.IsNullOrEmpty(key) || !_langKeys.TryGetValue(key, out row))
        {
            return key;
        }
        string text = row.GetString(CurLangCode, string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            text = row.GetString(SystemLangCode.DEFAULT_CODE, string.Empty);
        }
        return text;
    }

    /// <summary>
    /// The text of the key with {0}, {1} ... filled in from the arguments.
    /// </summary>
    public string GetLangByKey(string key, params object[] args)
    {
        return string.Format(GetLangByKey(key), args);
    }

    /// <summary>
    /// A name for a robot player, from the "randomUserName." rows of the table.
    /// </summary>
    public string GetRandomUserName()
    {
        if (_randomUserNameKeys.Count == 0)
        {
            return string.Empty;
        }
        return GetLangByKey(_randomUserNameKeys[UnityEngine.Random.Range(0, _randomUserNameKeys.Count)]);
    }

    public bool IsArabic()
    {
        return CurLangCode == KeylangConfEnum.ar.ToString();
    }

    public bool IsSimplifiedChinese()
    {
        return CurLangCode == KeylangConfEnum.cn.ToString();
    }
}
