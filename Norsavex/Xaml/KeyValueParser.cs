/*
 * Parses a comma-separated list such as "Path=Name, Mode=TwoWay" into values keyed without regard
 * to case. Parser splits the text into parts and does not split on commas nested inside braces, so
 * "Source={A, B}" stays one part. Part then cuts each piece at its first '='. A piece with no '='
 * becomes Default. The typed getters read the stored text and fall back to a supplied default.
 */
using System;
using System.Collections.Generic;
using Norsavex.Xaml.Extensions;

namespace Norsavex.Xaml
{
    public class KeyValueParser
    {
        /// <summary>
        /// Empty key or value text becomes null, and a null key marks a piece with no '='.
        /// </summary>
        struct KeyValue
        {
            public readonly string Key;
            public readonly string Value;
            public KeyValue(string key, string value)
            {
                this.Key = string.IsNullOrEmpty(key) ? null : key;
                this.Value = string.IsNullOrEmpty(value) ? null : value;
            }

            public override string ToString()
            {
                return string.Format("[Key={0}; Value={1}]", Key, Value);
            }
        }

        /// <summary>
        /// begin is the first character of a piece and end is one past its last, either the
        /// top-level comma or the text length.
        /// </summary>
        struct Part
        {
            private readonly int begin;
            private readonly int end;

            public Part(int begin, int end)
            {
                this.begin = begin;
                this.end = end;
            }

            public override string ToString()
            {
                return string.Format("{0}-{1}", begin, end);
            }

            public KeyValue GetKeyValue(string text)
            {
                // The search starts at begin, and the '=' is used only if it falls inside this
                // part, even when it sits within braces. For "A=1,B" the part 0-3 gives key "A"
                // and value "1". For part 4-5, IndexOf returns -1, so the whole "B" is the value.
                var separatorIndex = text.IndexOf('=', begin);
                var key = String.Empty;
                string value;
                if (begin <= separatorIndex && separatorIndex <= end)
                {
                    key = text.Substring(begin, separatorIndex - begin);
                    value = text.Substring(separatorIndex + 1, end - separatorIndex - 1);
                }
                else
                {
                    value = text.Substring(begin, end - begin);
                }
                // Both sides are trimmed, so " Mode = TwoWay " gives key "Mode" and value
                // "TwoWay".
                return new KeyValue(key.Trim(), value.Trim());
            }
        }

        class Parser
        {
            private readonly string text;
            private readonly int length;
            private int index;

            public Parser(string text)
            {
                this.text = text;
                length = text.Length;
                // Starting at -1 lets each call begin by stepping past the comma that ended the
                // previous part.
                index = -1;
            }

            /// <summary>
            /// Scans until a comma at brace depth exactly zero, without consuming it. An unmatched
            /// '}' drives the depth below zero, and commas then stop splitting. It returns false
            /// only at the end of the text with nothing consumed, so "A," yields one part, while
            /// ",A" yields an empty first part and then "A".
            /// </summary>
            public bool GetNextPart(out Part part)
            {
                index++;
                var begin = index;
                var braceDepth = 0;
                var inPart = true;
                while (index < length && inPart)
                {
                    var ch = text[index];
                    switch (ch)
                    {
                        case '{':
                            braceDepth++;
                            index++;
                            break;
                        case '}':
                            braceDepth--;
                            index++;
                            break;
                        case ',':
                            if (braceDepth == 0)
                            {
                                inPart = false;
                            }
                            else
                            {
                                index++;
                            }
                            break;
                        default:
                            index++;
                            break;
                    }
                }

                if (index < length || begin < index)
                {
                    part = new Part(begin, index);
                    return true;
                }
                part = default(Part);
                return false;
            }
        }

        /// <summary>
        /// A later pair with the same key, in any case, overwrites an earlier one.
        /// </summary>
        readonly IDictionary<string, string> values;
        private string @default;

        public KeyValueParser()
        {
            this.values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Holds the value of the last piece that had no '='. Because the key is null, an empty
        /// piece also sets it to null.
        /// </summary>
        public string Default
        {
            get { return @default; }
        }

        /// <summary>
        /// Every getter returns defaultValue when the key is missing. The typed getters also return it
        /// when the text does not parse.
        /// </summary>
        public string GetString(string key, string defaultValue = null)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public TEnum GetEnum<TEnum>(string key, TEnum defaultValue = default)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                object parsed;
                // A stored null value reaches EnumParser as null. Its result decides between the
                // parsed value and defaultValue.
                var result = EnumParser.TryParse(typeof(TEnum), value, out parsed);
                return result ? (TEnum)parsed : defaultValue;
            }
            return defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                bool parsed;
                // A stored null, from "Key=" with nothing after it, fails TryParse and gives
                // defaultValue.
                var result = bool.TryParse(value, out parsed);
                return result ? parsed : defaultValue;
            }
            return defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                int parsed;
                // TryParse uses the current culture and rejects values outside the Int32 range,
                // both of which give defaultValue.
                var result = int.TryParse(value, out parsed);
                return result ? parsed : defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// A present key wins even when its value is null. defaultValue is parsed only when the key is
        /// absent and defaultValue is non-empty.
        /// </summary>
        public MarkupExtension GetMarkupExtension(string key, string defaultValue = null)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                return MarkupExtension.Create(value);
            }

            if (!string.IsNullOrEmpty(defaultValue))
            {
                return MarkupExtension.Create(defaultValue);
            }
            return null;
        }

        /// <summary>
        /// Each call adds to what earlier calls stored. Null or empty text changes nothing, and
        /// Default keeps its old value unless the new text has a piece without '='.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var parser = new Parser(text);
            Part part;
            while (true)
            {
                var result = parser.GetNextPart(out part);
                if (result == false)
                    break;
                var pair = part.GetKeyValue(text);
                if (pair.Key == null)
                {
                    @default = pair.Value;
                }
                else
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }
    }
}
