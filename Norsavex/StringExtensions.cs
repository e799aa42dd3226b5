/*
 * String helpers for parsing leading digits, null-tolerant formatting, enclosing and joining text,
 * hex output and word wrapping. Wrap splits text into a requested number of rows by choosing the
 * spaces nearest to even row lengths, using Find, which returns PosInfo values. It then swaps
 * those spaces for line breaks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Norsavex
{
    public static class StringExtensions
    {
        public static int ToNumber(this string text)
        {
            // Reads only the leading run of digits after trimming: "  42px" gives 42, and "-5" or
            // "abc" give 0.
            var result = 0;
            var trimmed = text.Trim();
            for (int i = 0; i != trimmed.Length; ++i)
            {
                var digit = trimmed[i];
                if (!char.IsDigit(digit)) { break; }
                result *= 10; result += (digit - '0');
            }
            return result;
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string Fmt(this string s, params object[] args)
        {
            // A null format yields an empty string instead of an exception.
            if (s == null) { return string.Empty; }
            return string.Format(CultureInfo.CurrentCulture, s, args);
        }

        public static string FmtInvariant(this string s, params object[] args)
        {
            if (s == null) { return string.Empty; }
            return string.Format(CultureInfo.InvariantCulture, s, args);
        }
        
        public static string Quote(this string s) { return EncloseIn(s, '"', '"'); }
        public static string Bracket(this string s) { return EncloseIn(s, '(', ')'); }

        public static string EncloseIn(this string s, char left, char right)
        {
            // Null or empty input returns an empty string, not a bare pair of delimiters.
            if (s.IsNullOrEmpty()) { return string.Empty; }
            return new StringBuilder().Append(left).Append(s).Append(right).ToString();
        }

        public static string Combine(this char c, params object[] parts)
        {
            if (parts == null) { return string.Empty; }
            if (parts.Length == 0) { return string.Empty; }

            var sb = new StringBuilder();
            foreach (var item in parts)
            {
                // Null items and items with empty text are skipped, so separators never double up:
                // '-'.Combine("a", null, "", 3) gives "a-3".
                if (item == null) { continue; }
                var text = item.ToString();
                if (string.IsNullOrEmpty(text)) { continue; }
                if (sb.Length > 0) { sb.Append(c); }
                sb.Append(text);
            }
            return sb.ToString();
        }
        
        public static string ToHexString(this IEnumerable<byte> bytes)
        {
            var sb = new StringBuilder();
            // Output starts with '#' followed by two lowercase hex digits per byte, so {255, 1}
            // gives "#ff01" and no bytes give "#".
            sb.Append('#');
            foreach (var item in bytes)
            {
                sb.Append(item.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string Wrap(this string text, int rowCount)
        {
            // An empty string is rejected with ArgumentNullException too, and at least two rows
            // are required.
            if (string.IsNullOrEmpty(text)) { throw new ArgumentNullException("text"); }
            if (rowCount <= 1) { throw new ArgumentOutOfRangeException("rowCount"); }

            var currentRowCount = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length;
            // Counts the existing non-empty lines first; text that already has the requested
            // number of lines is returned as is.
            if (currentRowCount == rowCount) { return text; }

            // collect spaces
            var spaces = new List<int>(8);
            var i = 0;
            for (i = text.IndexOf(' ', 0); i >= 0; i = text.IndexOf(' ', i + 1))
            {
                spaces.Add(i);
            }

            // calculate
            var maxSymbolCountInRow = text.Length / rowCount;
            var estimatedWrapCount = rowCount - 1;
            var estimatedWraps = new List<PosInfo>(estimatedWrapCount);
            var pos = Find(spaces, maxSymbolCountInRow, 0);
            while (!pos.IsUnknown && estimatedWrapCount > 0)
            {
                estimatedWraps.Add(pos);
                // Each search starts after the previously chosen space, so wraps stay in order and
                // no space is used twice. Running out of spaces ends the loop early.
                pos = Find(spaces, pos.Value + maxSymbolCountInRow, pos.Index + 1);
                estimatedWrapCount--;
            }

            // replace
            var count = estimatedWraps.Count;
            if (count > 0)
            {
                var sb = new StringBuilder(text);
                var nl = Environment.NewLine;
                // Replacing from the last wrap backwards keeps the earlier offsets valid, since a
                // newline may be longer than the single space it replaces.
                while (--count >= 0)
                {
                    pos = estimatedWraps[count];
                    // replace space with line sepearation
                    sb.Remove(pos.Value, 1).Insert(pos.Value, nl);
                }
                return sb.ToString();
            }
            return text;
        }

        private static PosInfo Find(IList<int> items, int position, int index)
        {
            var count = items.Count;
            if (index < count)
            {
                var nearest = index;
                var diff = Math.Abs(items[index] - position);
                for (int i = index + 1; i < count; i++)
                {
                    var cdiff = Math.Abs(items[i] - position);
                    // Ties keep the earlier space, because only a strictly smaller distance
                    // replaces the current best.
                    if (cdiff < diff)
                    {
                        diff = cdiff;
                        nearest = i;
                    }
                }
                return new PosInfo(nearest, items[nearest]);
            }
            // Unknown, with index -1, signals that no space remains at or after index.
            return PosInfo.Unknown;
        }

        [DebuggerDisplay("Index = {index} Value = {value}")]
        private struct PosInfo
        {
            public static readonly PosInfo Unknown = new PosInfo(-1, -1);
            private readonly int index;
            private readonly int value;

            public PosInfo(int index, int value)
            {
                this.index = index;
                this.value = value;
            }

            public bool IsUnknown { get { return index < 0; } }
            public int Index { get { return index; } }
            public int Value { get { return value; } }
        }
    }
}
