using System;
using System.Collections.Generic;
using Norsavex.Xaml.Extensions;

namespace Norsavex.Xaml
{
    /// <summary>
    /// Parses text such as "Foo, Mode=OneWay" into pairs whose keys are matched ignoring case. That
    /// example gives Default "Foo" and Mode "OneWay". A later duplicate key overwrites the earlier
    /// one, and a later keyless part replaces Default.
    /// </summary>
    public class KeyValueParser
    {
        struct KeyValue
        {
            public readonly string Key;
            public readonly string Value;
            public KeyValue(string key, string value)
            {
                // Empty strings become null, so a part with no key lands in Default, and "Key="
                // stores a null value.
                this.Key = string.IsNullOrEmpty(key) ? null : key;
                this.Value = string.IsNullOrEmpty(value) ? null : value;
            }

            public override string ToString()
            {
                return string.Format("[Key={0}; Value={1}]", Key, Value);
            }
        }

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
                // The search starts at begin but may find an '=' in a later part; only one at or
                // before end splits key from value. Only the first '=' splits, so "A=B=C" gives
                // key "A" and value "B=C".
                var eq = text.IndexOf('=', begin);
                var key = String.Empty;
                string val;
                if (begin <= eq && eq <= end)
                {
                    key = text.Substring(begin, eq - begin);
                    val = text.Substring(eq + 1, end - eq - 1);
                }
                else
                {
                    val = text.Substring(begin, end - begin);
                }
                return new KeyValue(key.Trim(), val.Trim());
            }
        }

        class Parser
        {
            private readonly string text;
            private readonly int len;
            private int index;

            public Parser(string text)
            {
                this.text = text;
                len = text.Length;
                index = -1;
            }

            /// <summary>
            /// index rests on the previous separator, or on -1 at the start, so each call first
            /// steps past it. A part ends at a ',' outside braces or at the end of text. "A={B, C},
            /// D" splits into "A={B, C}" and " D".
            /// </summary>
            public bool GetNextPart(out Part part)
            {
                index++;
                var begin = index;
                var bs = 0;
                var cont = true;
                while (index < len && cont)
                {
                    var ch = text[index];
                    switch (ch)
                    {
                        case '{':
                            bs++;
                            index++;
                            break;
                        case '}':
                            bs--;
                            index++;
                            break;
                        case ',':
                            if (bs == 0)
                            {
                                cont = false;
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

                // A doubled comma yields an empty part, which sets Default to null. A single
                // trailing comma yields nothing.
                if (index < len || begin < index)
                {
                    part = new Part(begin, index);
                    return true;
                }
                part = default(Part);
                return false;
            }
        }

        readonly IDictionary<string, string> values;
        private string @default;

        public KeyValueParser()
        {
            this.values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        public string Default
        {
            get { return @default; }
        }

        /// <summary>
        /// Every getter returns tacite when the key is missing. The typed getters also return it
        /// when the text does not parse.
        /// </summary>
        public string GetString(string key, string tacite = null)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                return value;
            }
            return tacite;
        }

        public TEnum GetEnum<TEnum>(string key, TEnum tacite = default)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                object val;
                var result = EnumParser.TryParse(typeof(TEnum), value, out val);
                return result ? (TEnum)val : tacite;
            }
            return tacite;
        }

        public bool GetBool(string key, bool tacite = false)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                bool val;
                var result = bool.TryParse(value, out val);
                return result ? val : tacite;
            }
            return tacite;
        }

        public int GetInt(string key, int tacite = 0)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                int val;
                var result = int.TryParse(value, out val);
                return result ? val : tacite;
            }
            return tacite;
        }

        /// <summary>
        /// A present key wins even when its value is null. tacite is parsed only when the key is
        /// absent and tacite is non-empty.
        /// </summary>
        public MarkupExtension GetMarkupExtension(string key, string tacite = null)
        {
            string value;
            if (values.TryGetValue(key, out value))
            {
                return MarkupExtension.Create(value);
            }

            if (!string.IsNullOrEmpty(tacite))
            {
                return MarkupExtension.Create(tacite);
            }
            return null;
        }

        /// <summary>
        /// Results accumulate over calls and are never cleared, so a second string merges into the
        /// first. Null or empty text changes nothing.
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
