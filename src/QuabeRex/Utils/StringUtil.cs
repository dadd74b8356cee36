using System.Globalization;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Text for numbers and times shown in the UI, and JSON text to MTJSONObject.
    /// </summary>
    public static class StringUtil
    {
        private static readonly long[] _units = { 1000L, 1000000L, 1000000000L };
        private static readonly string[] _unitNames = { "K", "M", "B" };

        /// <summary>
        /// The parsed JSON, or null when the text is null, empty or not valid JSON.
        /// </summary>
        public static MTJSONObject DeserializeFromStringToMTJson(string text)
        {
            return MTJSON.Deserialize(text, true);
        }

        /// <summary>
        /// The number in full when it has at most maxDigits digits, otherwise in thousands (K),
        /// millions (M) or billions (B), the first unit whose count fits in maxDigits digits:
        /// FormatNum(1234567, 6) is "1234K".
        /// </summary>
        public static string FormatNum(long num, int maxDigits)
        {
            string text = num.ToString(CultureInfo.InvariantCulture);
            if (text.TrimStart('-').Length <= maxDigits)
            {
                return text;
            }
            for (int index = 0; index < _units.Length; index++)
            {
                long count = num / _units[index];
                if (count != 0 && count.ToString(CultureInfo.InvariantCulture).TrimStart('-').Length <= maxDigits)
                {
                    return count.ToString(CultureInfo.InvariantCulture) + _unitNames[index];
                }
            }
            return text;
        }

        /// <summary>
        /// A count as "x3".
        /// </summary>
        public static string FormatXNum(long num)
        {
            return "x" + num.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Seconds as "mm:ss", or "hh:mm:ss" from one hour on.
        /// </summary>
        public static string FormatTime(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            int hours = seconds / 3600;
            int minutes = seconds / 60 % 60;
            int secs = seconds % 60;
            if (hours > 0)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
            }
            return string.Format("{0:D2}:{1:D2}", minutes, secs);
        }
    }
}
