using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Miscellaneous helpers.
/// </summary>
public static class MiscUtils
{
    /// <summary>
    /// Turns the escapes \uXXXX and \UXXXXXXXX typed into text into the characters they name.
    /// </summary>
    public static string DecodeUTF16(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return Regex.Replace(text, @"\\U([0-9A-Fa-f]{8})|\\u([0-9A-Fa-f]{4})", (Match match) =>
        {
            string hex = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
            int codePoint = int.Parse(hex, NumberStyles.HexNumber);
            if (codePoint > 0x10FFFF || (codePoint >= 0xD800 && codePoint <= 0xDFFF))
            {
                return match.Value;
            }
            return char.ConvertFromUtf32(codePoint);
        });
    }
}
