/*
 * Reads JSON with a small recursive-descent parser and writes it through MTJSONObject, then
 * re-indents it if asked. Deserialize creates one Parser whose single cursor is shared by every
 * parse method. Each method starts with the cursor on the first character of its token and leaves
 * it just past that token. ParseValue picks the method from that first character, so dicts and
 * lists recurse back through ParseValue. Serialize first produces compact text, and Indent then
 * re-formats that text character by character instead of walking the object tree.
 */
using System;
using System.Globalization;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// JSON text to MTJSONObject and C# values to JSON text.
    /// </summary>
    public static class MTJSON
    {
        /// <summary>
        /// Parses JSON text. Malformed text throws a FormatException, or, when silent, is logged and
        /// gives null. Null or blank text gives null.
        /// </summary>
        public static MTJSONObject Deserialize(string json, bool silent = false)
        {
            // Text made only of white space returns null here instead of reaching the parser,
            // where it would fail with an unexpected end.
            if (string.IsNullOrEmpty(json) || json.Trim().Length == 0)
            {
                return null;
            }
            try
            {
                Parser parser = new Parser(json);
                MTJSONObject result = parser.ParseValue();
                // The whole input must be one value: for "{} x" the parser stops at 2, skipping
                // white space moves it to 3, and the error reads "Invalid JSON at 3: unexpected
                // text after the value".
                parser.SkipWhitespace();
                if (!parser.AtEnd)
                {
                    throw parser.Error("unexpected text after the value");
                }
                return result;
            }
            catch (FormatException e)
            {
                // Only FormatException, the type of every error the parser raises itself, is
                // caught. With silent false it is rethrown unchanged; with silent true it is
                // logged and null is returned.
                if (!silent)
                {
                    throw;
                }
                MTDebug.LogError("[MTJSON] " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes a C# value (an MTJSONObject, dictionaries, lists, numbers, strings, bools, enums) as
        /// JSON. Compact text has no white space, otherwise it is indented; escapeUnicode writes
        /// every character past ASCII as \uXXXX.
        /// </summary>
        public static string Serialize(object value, bool compact, bool escapeUnicode)
        {
            StringBuilder builder = new StringBuilder();
            // Create hands an MTJSONObject back as it is, so writing one does not copy it. Write
            // emits text with no white space outside strings, which Indent relies on.
            MTJSONObject.Create(value).Write(builder, escapeUnicode);
            string text = builder.ToString();
            return compact ? text : Indent(text);
        }

        /// <summary>
        /// Puts four spaces per level, a line break after each opening bracket and comma and before
        /// each closing bracket, and ": " after keys. For {"a":[1,2]} it gives "{", then "a": [ at
        /// 4 spaces, 1 and 2 at 8 spaces, ] at 4 and } at 0. White space already outside strings
        /// would be copied as it is, so compact input is expected.
        /// </summary>
        private static string Indent(string json)
        {
            StringBuilder builder = new StringBuilder();
            int depth = 0;
            bool inString = false;
            for (int index = 0; index < json.Length; index++)
            {
                char c = json[index];
                if (inString)
                {
                    builder.Append(c);
                    // A backslash and the character after it are copied together, so an escaped
                    // quote does not end the string.
                    if (c == '\\')
                    {
                        builder.Append(json[++index]);
                    }
                    else if (c == '"')
                    {
                        inString = false;
                    }
                    continue;
                }
                switch (c)
                {
                    case '"':
                        inString = true;
                        builder.Append(c);
                        break;
                    case '{':
                    case '[':
                        builder.Append(c);
                        // An empty container stays on one line as {} or []. The next character is
                        // read without a bounds check, so an opening bracket must not be the last
                        // character.
                        if (json[index + 1] == '}' || json[index + 1] == ']')
                        {
                            builder.Append(json[++index]);
                        }
                        else
                        {
                            depth++;
                            builder.Append('\n').Append(' ', depth * 4);
                        }
                        break;
                    case '}':
                    case ']':
                        depth--;
                        builder.Append('\n').Append(' ', depth * 4).Append(c);
                        break;
                    case ',':
                        builder.Append(c).Append('\n').Append(' ', depth * 4);
                        break;
                    case ':':
                        builder.Append(": ");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Holds the text and one cursor, _index, that every parse method reads and advances.
        /// </summary>
        private class Parser
        {
            private readonly string _json;
            private int _index;

            public Parser(string json)
            {
                _json = json;
            }

            public bool AtEnd
            {
                get { return _index >= _json.Length; }
            }

            /// <summary>
            /// Returns the exception instead of throwing it, so callers write throw Error(...),
            /// which also ends their code path. The message carries the cursor position at the
            /// moment it is built.
            /// </summary>
            public FormatException Error(string message)
            {
                return new FormatException("Invalid JSON at " + _index + ": " + message);
            }

            public void SkipWhitespace()
            {
                while (_index < _json.Length && char.IsWhiteSpace(_json[_index]))
                {
                    _index++;
                }
            }

            /// <summary>
            /// Leading white space is skipped here, so callers need not do it. The letters t, f and
            /// n commit to true, false and null. Any other character besides a quote, a bracket, a
            /// minus or a digit is an error.
            /// </summary>
            public MTJSONObject ParseValue()
            {
                SkipWhitespace();
                if (AtEnd)
                {
                    throw Error("unexpected end");
                }
                char c = _json[_index];
                switch (c)
                {
                    case '{':
                        return ParseDict();
                    case '[':
                        return ParseList();
                    case '"':
                        return MTJSONObject.CreateString(ParseString());
                    case 't':
                        ExpectWord("true");
                        return MTJSONObject.CreateBool(true);
                    case 'f':
                        ExpectWord("false");
                        return MTJSONObject.CreateBool(false);
                    case 'n':
                        ExpectWord("null");
                        return MTJSONObject.CreateNull();
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        throw Error("unexpected character '" + c + "'");
                }
            }

            /// <summary>
            /// Entered with the cursor on '{'. A repeated key keeps its last value, since entries
            /// are assigned by key. After a comma a key is required, so a trailing comma as in
            /// {"a":1,} fails with "expected a key".
            /// </summary>
            private MTJSONObject ParseDict()
            {
                MTJSONObject dict = MTJSONObject.CreateDict();
                _index++;
                SkipWhitespace();
                if (!AtEnd && _json[_index] == '}')
                {
                    _index++;
                    return dict;
                }
                while (true)
                {
                    SkipWhitespace();
                    if (AtEnd || _json[_index] != '"')
                    {
                        throw Error("expected a key");
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    if (AtEnd || _json[_index] != ':')
                    {
                        throw Error("expected ':'");
                    }
                    _index++;
                    dict.dict[key] = ParseValue();
                    SkipWhitespace();
                    if (AtEnd)
                    {
                        throw Error("unexpected end");
                    }
                    char c = _json[_index++];
                    if (c == '}')
                    {
                        return dict;
                    }
                    if (c != ',')
                    {
                        throw Error("expected ',' or '}'");
                    }
                }
            }

            /// <summary>
            /// Entered with the cursor on '['. A trailing comma as in [1,] fails inside ParseValue
            /// with unexpected character ']'.
            /// </summary>
            private MTJSONObject ParseList()
            {
                MTJSONObject list = MTJSONObject.CreateList();
                _index++;
                SkipWhitespace();
                if (!AtEnd && _json[_index] == ']')
                {
                    _index++;
                    return list;
                }
                while (true)
                {
                    list.list.Add(ParseValue());
                    SkipWhitespace();
                    if (AtEnd)
                    {
                        throw Error("unexpected end");
                    }
                    char c = _json[_index++];
                    if (c == ']')
                    {
                        return list;
                    }
                    if (c != ',')
                    {
                        throw Error("expected ',' or ']'");
                    }
                }
            }

            /// <summary>
            /// Entered with the cursor on the opening quote; returns with it just past the closing
            /// one. Raw control characters are taken as they are; only the escape after a backslash
            /// is checked.
            /// </summary>
            private string ParseString()
            {
                _index++;
                StringBuilder builder = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                    {
                        throw Error("unterminated string");
                    }
                    char c = _json[_index++];
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (AtEnd)
                    {
                        throw Error("unterminated string");
                    }
                    c = _json[_index++];
                    switch (c)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            builder.Append(c);
                            break;
                        case 'b':
                            builder.Append('\b');
                            break;
                        case 'f':
                            builder.Append('\f');
                            break;
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 'r':
                            builder.Append('\r');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'u':
                            int code;
                            if (_index + 4 > _json.Length
                                || !int.TryParse(_json.Substring(_index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("bad \\u escape");
                            }
                            builder.Append((char)code);
                            _index += 4;
                            break;
                        default:
                            throw Error("bad escape '\\" + c + "'");
                    }
                }
            }

            /// <summary>
            /// Scans digits and any of . e E + - greedily, then lets the .NET parsers judge the
            /// result. Without ., e, E, + or a later -, the text is tried as a long: 42 gives
            /// Integer 42, and -5 gives Integer -5 because the leading minus is skipped before the
            /// loop. 1e3 gives Real 1000, and twenty nines overflow long and fall back to Real.
            /// Text like 1-2 or a lone - fails both parsers.
            /// </summary>
            private MTJSONObject ParseNumber()
            {
                int start = _index;
                bool isReal = false;
                if (_json[_index] == '-')
                {
                    _index++;
                }
                while (!AtEnd)
                {
                    char c = _json[_index];
                    if (c >= '0' && c <= '9')
                    {
                        _index++;
                    }
                    else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                    {
                        isReal = true;
                        _index++;
                    }
                    else
                    {
                        break;
                    }
                }
                string text = _json.Substring(start, _index - start);
                long integer;
                if (!isReal && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
                {
                    return MTJSONObject.CreateInteger(integer);
                }
                double real;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                {
                    return MTJSONObject.CreateReal(real);
                }
                throw Error("bad number '" + text + "'");
            }

            /// <summary>
            /// Compares only the word's length of text. In trueish the word matches, and the
            /// leftover ish is rejected later by the caller or by the end-of-input check.
            /// </summary>
            private void ExpectWord(string word)
            {
                if (string.CompareOrdinal(_json, _index, word, 0, word.Length) != 0)
                {
                    throw Error("expected " + word);
                }
                _index += word.Length;
            }
        }
    }
}
