using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// A JSON value: null, bool, number, string, list or dict. Lists and dicts hand out their live
    /// backing collections (list, dict). The typed getters convert between numbers, strings and bools
    /// and give the default (or 0 / null / false) when a key is missing or the value does not convert.
    /// ToString() gives the compact JSON text.
    /// </summary>
    public class MTJSONObject
    {
        private enum Kind
        {
            Null,
            Bool,
            Integer,
            Real,
            String,
            List,
            Dict,
        }

        /// <summary>
        /// Selects the live field below; the others keep their defaults.
        /// </summary>
        private Kind _kind;
        private bool _bool;
        private long _integer;
        private double _real;
        private string _string;
        private List<MTJSONObject> _list;
        private Dictionary<string, MTJSONObject> _dict;

        /// <summary>
        /// Only List and Dict allocate a collection, so list and dict stay null for every other
        /// kind.
        /// </summary>
        private MTJSONObject(Kind kind)
        {
            _kind = kind;
            if (kind == Kind.List)
            {
                _list = new List<MTJSONObject>();
            }
            else if (kind == Kind.Dict)
            {
                _dict = new Dictionary<string, MTJSONObject>();
            }
        }

        public static MTJSONObject CreateDict()
        {
            return new MTJSONObject(Kind.Dict);
        }

        public static MTJSONObject CreateList()
        {
            return new MTJSONObject(Kind.List);
        }

        internal static MTJSONObject CreateNull()
        {
            return new MTJSONObject(Kind.Null);
        }

        internal static MTJSONObject CreateBool(bool value)
        {
            MTJSONObject json = new MTJSONObject(Kind.Bool);
            json._bool = value;
            return json;
        }

        internal static MTJSONObject CreateInteger(long value)
        {
            MTJSONObject json = new MTJSONObject(Kind.Integer);
            json._integer = value;
            return json;
        }

        internal static MTJSONObject CreateReal(double value)
        {
            MTJSONObject json = new MTJSONObject(Kind.Real);
            json._real = value;
            return json;
        }

        internal static MTJSONObject CreateString(string value)
        {
            // A null string becomes a Null value, so a String value never holds null and Write
            // never meets one.
            if (value == null)
            {
                return CreateNull();
            }
            MTJSONObject json = new MTJSONObject(Kind.String);
            json._string = value;
            return json;
        }

        /// <summary>
        /// Wraps a C# value: MTJSONObject as it is, numbers, enums (as their number), bools, strings,
        /// chars, dictionaries (keys as strings) and other enumerables (as lists); anything else as its
        /// text.
        /// </summary>
        internal static MTJSONObject Create(object value)
        {
            // The order of checks matters. String is tested before IEnumerable, so text does not
            // become a list of chars. IDictionary is tested before IEnumerable, so a dictionary
            // becomes a dict and not a list of entries. An MTJSONObject is returned itself, not
            // copied, so adding the same one twice shares it between both places.
            if (value == null)
            {
                return CreateNull();
            }
            MTJSONObject json = value as MTJSONObject;
            if (json != null)
            {
                return json;
            }
            string text = value as string;
            if (text != null)
            {
                return CreateString(text);
            }
            if (value is char)
            {
                return CreateString(value.ToString());
            }
            if (value is bool)
            {
                return CreateBool((bool)value);
            }
            if (value is float)
            {
                // Through the float's own shortest text, so 0.1f is kept as 0.1 and not 0.100000001490116.
                return CreateReal(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            }
            if (value is double || value is decimal)
            {
                return CreateReal(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (value is Enum || value is int || value is long || value is short || value is sbyte
                || value is byte || value is ushort || value is uint)
            {
                return CreateInteger(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (value is ulong)
            {
                ulong number = (ulong)value;
                // A ulong above long.MaxValue cannot be an Integer and is stored as a Real, losing
                // exact digits: 18446744073709551615 becomes 1.8446744073709552E+19.
                return number <= long.MaxValue ? CreateInteger((long)number) : CreateReal(number);
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                MTJSONObject dict = CreateDict();
                foreach (DictionaryEntry entry in dictionary)
                {
                    // Keys become their invariant text, so an int key 1 gives "1". If two keys
                    // have the same text, only the one enumerated last remains.
                    dict._dict[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Create(entry.Value);
                }
                return dict;
            }
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                MTJSONObject list = CreateList();
                foreach (object item in enumerable)
                {
                    list._list.Add(Create(item));
                }
                return list;
            }
            // Any other object that matched no case above becomes a String holding its
            // Convert.ToString text.
            return CreateString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public bool isDict
        {
            get { return _kind == Kind.Dict; }
        }

        public bool isList
        {
            get { return _kind == Kind.List; }
        }

        /// <summary>
        /// Null for every kind but List.
        /// </summary>
        public List<MTJSONObject> list
        {
            get { return _list; }
        }

        /// <summary>
        /// Null for every kind but Dict. Null values put in directly here are allowed, and Write
        /// prints them as null.
        /// </summary>
        public Dictionary<string, MTJSONObject> dict
        {
            get { return _dict; }
        }

        /// <summary>
        /// Items of a list or entries of a dict; 0 for other values.
        /// </summary>
        public int count
        {
            get
            {
                if (_kind == Kind.List)
                {
                    return _list.Count;
                }
                if (_kind == Kind.Dict)
                {
                    return _dict.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// The text of a string; numbers and bools as their JSON text, lists and dicts as JSON; null
        /// for null.
        /// </summary>
        public string s
        {
            get
            {
                switch (_kind)
                {
                    case Kind.Null:
                        return null;
                    case Kind.String:
                        return _string;
                    default:
                        return ToString();
                }
            }
        }

        /// <summary>
        /// Goes through ToLong, then casts to int: a Real 2.9 gives 2, a string "3.7" gives 3, and
        /// anything that does not convert gives 0.
        /// </summary>
        public int i
        {
            get
            {
                long value;
                return ToLong(out value) ? (int)value : 0;
            }
        }

        public long l
        {
            get
            {
                long value;
                return ToLong(out value) ? value : 0L;
            }
        }

        public float f
        {
            get
            {
                double value;
                return ToDouble(out value) ? (float)value : 0f;
            }
        }

        /// <summary>
        /// False both for a false value and for a value that does not convert. GetBool can tell
        /// these apart through its default.
        /// </summary>
        public bool b
        {
            get
            {
                bool value;
                return ToBool(out value) && value;
            }
        }

        /// <summary>
        /// The value under key in a dict; null if it is missing or this is not a dict.
        /// </summary>
        public MTJSONObject this[string key]
        {
            get { return Get(key); }
        }

        /// <summary>
        /// The item at index in a list; null if this is not a list.
        /// </summary>
        public MTJSONObject this[int index]
        {
            // Unlike the string indexer, an index outside the list throws from List instead of
            // giving null.
            get { return _kind == Kind.List ? _list[index] : null; }
        }

        public MTJSONObject Get(string key)
        {
            // Returns whatever TryGet left in value, which is null on every failure.
            MTJSONObject value;
            TryGet(key, out value);
            return value;
        }

        /// <summary>
        /// A null key gives false here instead of reaching Dictionary, which would throw on it.
        /// </summary>
        public bool TryGet(string key, out MTJSONObject value)
        {
            value = null;
            return _kind == Kind.Dict && key != null && _dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// A missing key, a JSON null, a list or a dict all give defaultValue. {"n":"12"} gives 12,
        /// because strings are parsed too.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            MTJSONObject json = Get(key);
            long value;
            return json != null && json.ToLong(out value) ? (int)value : defaultValue;
        }

        public long GetLong(string key, long defaultValue = 0L)
        {
            MTJSONObject json = Get(key);
            long value;
            return json != null && json.ToLong(out value) ? value : defaultValue;
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            MTJSONObject json = Get(key);
            double value;
            return json != null && json.ToDouble(out value) ? (float)value : defaultValue;
        }

        public double GetDouble(string key, double defaultValue = 0.0)
        {
            MTJSONObject json = Get(key);
            double value;
            return json != null && json.ToDouble(out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            MTJSONObject json = Get(key);
            bool value;
            return json != null && json.ToBool(out value) ? value : defaultValue;
        }

        public string GetString(string key, string defaultValue = null)
        {
            MTJSONObject json = Get(key);
            // A JSON null counts as missing and gives defaultValue. Other kinds come back through
            // s, so 5 gives "5".
            return json != null && json._kind != Kind.Null ? json.s : defaultValue;
        }

        /// <summary>
        /// Appends a value (see Create for the C# values taken) to a list.
        /// </summary>
        public void Add(object value)
        {
            if (_kind != Kind.List)
            {
                // Only a list accepts a bare value; other kinds throw with the actual kind in the
                // message.
                throw new InvalidOperationException("MTJSONObject.Add(value) needs a list, this is " + _kind);
            }
            _list.Add(Create(value));
        }

        /// <summary>
        /// Puts a value under key in a dict, replacing the one there.
        /// </summary>
        public void Add(string key, object value)
        {
            // Same as Set with overwrite left true, so it also throws on a value that is not a
            // dict.
            Set(key, value);
        }

        /// <summary>
        /// Puts a value under key in a dict; a value already there is replaced unless overwrite is
        /// false.
        /// </summary>
        public void Set(string key, object value, bool overwrite = true)
        {
            // Only a dict accepts keyed values. A null key is refused by the Dictionary with
            // ArgumentNullException.
            if (_kind != Kind.Dict)
            {
                throw new InvalidOperationException("MTJSONObject.Set(key, value) needs a dict, this is " + _kind);
            }
            // With overwrite false, an existing key keeps its value, even when that value is a
            // JSON null.
            if (!overwrite && _dict.ContainsKey(key))
            {
                return;
            }
            _dict[key] = Create(value);
        }

        public bool Remove(string key)
        {
            // Gives false alike for a value that is not a dict, a null key or a missing key.
            return _kind == Kind.Dict && key != null && _dict.Remove(key);
        }

        /// <summary>
        /// Never escapes non-ASCII characters; MTJSON.Serialize is the path that offers
        /// escapeUnicode and indenting.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, false);
            return builder.ToString();
        }

        /// <summary>
        /// Writes compact text recursively into the shared builder. Dict entries come out in the
        /// Dictionary's enumeration order.
        /// </summary>
        internal void Write(StringBuilder builder, bool escapeUnicode)
        {
            switch (_kind)
            {
                case Kind.Null:
                    builder.Append("null");
                    break;
                case Kind.Bool:
                    builder.Append(_bool ? "true" : "false");
                    break;
                case Kind.Integer:
                    builder.Append(_integer.ToString(CultureInfo.InvariantCulture));
                    break;
                case Kind.Real:
                    // JSON has no literal for NaN or infinity, so they are written as null and
                    // read back as a Null value.
                    if (double.IsNaN(_real) || double.IsInfinity(_real))
                    {
                        builder.Append("null");
                    }
                    else
                    {
                        string text = _real.ToString("R", CultureInfo.InvariantCulture);
                        builder.Append(text);
                        // The round-trip text of a whole double has no point, so ".0" is appended:
                        // 3.0 writes as 3.0 and parses back as a Real, not an Integer. 1E+20
                        // already has an E and is left alone, and its + keeps it Real when parsed.
                        if (text.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0)
                        {
                            builder.Append(".0");
                        }
                    }
                    break;
                case Kind.String:
                    WriteString(builder, _string, escapeUnicode);
                    break;
                case Kind.List:
                    builder.Append('[');
                    for (int index = 0; index < _list.Count; index++)
                    {
                        if (index > 0)
                        {
                            builder.Append(',');
                        }
                        if (_list[index] == null)
                        {
                            builder.Append("null");
                        }
                        else
                        {
                            _list[index].Write(builder, escapeUnicode);
                        }
                    }
                    builder.Append(']');
                    break;
                case Kind.Dict:
                    builder.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, MTJSONObject> pair in _dict)
                    {
                        if (!first)
                        {
                            builder.Append(',');
                        }
                        first = false;
                        WriteString(builder, pair.Key, escapeUnicode);
                        builder.Append(':');
                        if (pair.Value == null)
                        {
                            builder.Append("null");
                        }
                        else
                        {
                            pair.Value.Write(builder, escapeUnicode);
                        }
                    }
                    builder.Append('}');
                    break;
            }
        }

        private static void WriteString(StringBuilder builder, string text, bool escapeUnicode)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\b':
                        builder.Append("\\b");
                        break;
                    case '\f':
                        builder.Append("\\f");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < ' ' || (escapeUnicode && c > '~'))
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        /// <summary>
        /// Real values are cut toward zero by the cast, so -2.7 gives -2. A string is tried as a
        /// long first and then as a double, so "1e3" gives 1000. Null, List and Dict do not
        /// convert.
        /// </summary>
        private bool ToLong(out long value)
        {
            value = 0L;
            switch (_kind)
            {
                case Kind.Integer:
                    value = _integer;
                    return true;
                case Kind.Real:
                    value = (long)_real;
                    return true;
                case Kind.Bool:
                    value = _bool ? 1L : 0L;
                    return true;
                case Kind.String:
                    // NumberStyles.Integer allows surrounding white space and a leading sign, so "
                    // 7 " gives 7.
                    if (long.TryParse(_string, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        return true;
                    }
                    double real;
                    if (double.TryParse(_string, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                    {
                        value = (long)real;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Any number or bool converts. A string must parse as a float in the invariant culture, so
        /// "1.5" converts but "1,5" does not.
        /// </summary>
        private bool ToDouble(out double value)
        {
            value = 0.0;
            switch (_kind)
            {
                case Kind.Integer:
                    value = _integer;
                    return true;
                case Kind.Real:
                    value = _real;
                    return true;
                case Kind.Bool:
                    value = _bool ? 1.0 : 0.0;
                    return true;
                case Kind.String:
                    return double.TryParse(_string, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        /// <summary>
        /// bool.TryParse accepts true or false in any letter case. Failing that, a whole-number
        /// string is true when it is not zero, so "2" gives true and "0" gives false, while "0.5"
        /// does not convert.
        /// </summary>
        private bool ToBool(out bool value)
        {
            value = false;
            switch (_kind)
            {
                case Kind.Bool:
                    value = _bool;
                    return true;
                case Kind.Integer:
                    value = _integer != 0;
                    return true;
                case Kind.Real:
                    value = _real != 0.0;
                    return true;
                case Kind.String:
                    if (bool.TryParse(_string, out value))
                    {
                        return true;
                    }
                    long number;
                    if (long.TryParse(_string, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        value = number != 0;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }
    }
}
