// Stand-in for the Easy Alphabet Arabic plug-in (EasyAlphabetArabic): it turns Arabic text into
// the joined letter forms, right to left and wrapped to a Text's width, that Unity's text renderer
// needs because it has no shaping of its own. Nothing is rendered here and the text is read as
// characters (the host prints it to a terminal, which shapes it), so the text is kept as it is, in
// reading order.
using UnityEngine.UI;

namespace EasyAlphabetArabic
{
    public static class EasyArabicCore
    {
        /// <summary>The text to show in the Text: input, or the Text's own text when input is null.</summary>
        public static string CorrectWithLineWrapping(string input, Text text)
        {
            if (input == null)
            {
                input = text == null ? string.Empty : text.text;
            }
            return input;
        }
    }
}
