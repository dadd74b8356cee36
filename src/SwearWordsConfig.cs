using System;
using System.Collections.Generic;
using System.Text;
using QuabeRex.Utils;

/// <summary>
/// The swear word table (SwearWords): one column per language (KeySwearWordsEnum); the filters mask
/// the words of every language with '*'.
/// </summary>
public class SwearWordsConfig
{
    private static SwearWordsConfig _instance;
    public static SwearWordsConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SwearWordsConfig();
            }
            return _instance;
        }
    }

    // Lower-case words, longest first so that a longer word is masked before a word inside it.
    private List<string> _words = new List<string>();

    private SwearWordsConfig()
    {
    }

    public void Init()
    {
        HashSet<string> words = new HashSet<string>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic("SwearWords");
        if (rows == null)
        {
            MTDebug.LogError("SwearWordsConfig::Init: Config is null.");
        }
        else
        {
            foreach (MTJSONObject row in rows.Values)
            {
                foreach (string language in Enum.GetNames(typeof(KeySwearWordsEnum)))
                {
                    string word = row.GetString(language, string.Empty).Trim();
                    if (word.Length > 0)
                    {
                        words.Add(word.ToLowerInvariant());
                    }
                }
            }
        }
        _words = new List<string>(words);
        _words.Sort((a, b) => b.Length.CompareTo(a.Length));
    }

    /// <summary>
    /// Masks the whole words of the text that are swear words, ignoring case.
    /// </summary>
    public string SwearWordsFilter(string text)
    {
        if (string.IsNullOrEmpty(text) || _words.Count == 0)
        {
            return text;
        }
        StringBuilder result = new StringBuilder(text);
        int start = 0;
        while (start < text.Length)
        {
            if (!char.IsLetterOrDigit(text[start]))
            {
                start++;
                continue;
            }
            int end = start;
            while (end < text.Length && char.IsLetterOrDigit(text[end]))
            {
                end++;
            }
            if (_words.Contains(text.Substring(start, end - start).ToLowerInvariant()))
            {
                Mask(result, start, end - start);
            }
            start = end;
        }
        return result.ToString();
    }

    /// <summary>
    /// Masks every swear word found anywhere in the text, inside longer words too, ignoring case.
    /// </summary>
    public string SwearWordsFilter_beta(string text)
    {
        if (string.IsNullOrEmpty(text) || _words.Count == 0)
        {
            return text;
        }
        StringBuilder result = new StringBuilder(text);
        string lower = text.ToLowerInvariant();
        foreach (string word in _words)
        {
            int index = lower.IndexOf(word, StringComparison.Ordinal);
            while (index >= 0)
            {
                Mask(result, index, word.Length);
                index = lower.IndexOf(word, index + word.Length, StringComparison.Ordinal);
            }
        }
        return result.ToString();
    }

    private static void Mask(StringBuilder text, int start, int length)
    {
        for (int i = start; i < start + length && i < text.Length; i++)
        {
            text[i] = '*';
        }
    }
}
