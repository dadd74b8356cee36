/*
 * Converts Unity's SystemLanguage into the code LangConfig.CurLangCode falls back to when no valid
 * choice is saved. The result is then the column key that GetLangByKey reads.
 */
using UnityEngine;

namespace Language
{
    /// <summary>
    /// Maps the device language to the column code of the text table (KeylangConfEnum).
    /// </summary>
    public static class SystemLangCode
    {
        /// <summary>
        /// Also the column GetLangByKey falls back to when the current language's cell is empty.
        /// </summary>
        public const string DEFAULT_CODE = "en";

        /// <summary>
        /// Traditional Chinese is "zh" and simplified Chinese "cn"; a language the table has no
        /// column for gives English.
        /// </summary>
        public static string FromSystemLanguage(SystemLanguage language)
        {
            // Each case returns an enum member's name. Renaming a KeylangConfEnum member therefore
            // changes the code looked up in the table and the one compared against saved choices.
            switch (language)
            {
                case SystemLanguage.French:
                    return KeylangConfEnum.fr.ToString();
                case SystemLanguage.Spanish:
                    return KeylangConfEnum.es.ToString();
                case SystemLanguage.Japanese:
                    return KeylangConfEnum.ja.ToString();
                case SystemLanguage.Korean:
                    return KeylangConfEnum.ko.ToString();
                case SystemLanguage.Portuguese:
                    return KeylangConfEnum.pt.ToString();
                case SystemLanguage.Russian:
                    return KeylangConfEnum.ru.ToString();
                case SystemLanguage.German:
                    return KeylangConfEnum.de.ToString();
                case SystemLanguage.Italian:
                    return KeylangConfEnum.it.ToString();
                case SystemLanguage.ChineseTraditional:
                    return KeylangConfEnum.zh.ToString();
                // Plain Chinese, which names no script, is grouped with simplified: Chinese gives
                // "cn", so LangConfig.IsSimplifiedChinese is then true.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return KeylangConfEnum.cn.ToString();
                case SystemLanguage.Arabic:
                    return KeylangConfEnum.ar.ToString();
                case SystemLanguage.Turkish:
                    return KeylangConfEnum.tr.ToString();
                // Dutch, for instance, lands here and reads the English column.
                default:
                    return DEFAULT_CODE;
            }
        }
    }
}
