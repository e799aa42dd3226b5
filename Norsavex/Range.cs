using System;
using System.Globalization;

namespace Norsavex
{
    /// <summary>
    /// A span of indexes with inclusive bounds: (200, 299) holds 100 items. The bounds are put in
    /// order, so (5, 2) is the same span as (2, 5). Only Intersect of two disjoint spans gives an
    /// invalid range, which callers test with IsValid.
    /// </summary>
    public struct Range : IEquatable<Range>
    {
        private static readonly Range Invalid = new Range(0, -1, false);

        private readonly int from;
        private readonly int to;

        public Range(int index)
            : this(index, index)
        {
        }

        public Range(int from, int to)
            : this(Math.Min(from, to), Math.Max(from, to), false)
        {
        }

        private Range(int from, int to, bool unused)
        {
            this.from = from;
            this.to = to;
        }

        public int From
        {
            get { return from; }
        }

        public int To
        {
            get { return to; }
        }

        public bool IsValid
        {
            get { return from <= to; }
        }

        public bool Contains(int index)
        {
            return IsValid && from <= index && index <= to;
        }

        public bool Contains(Range range)
        {
            return IsValid && range.IsValid && from <= range.from && range.to <= to;
        }

        public bool IntersectsWith(Range range)
        {
            return IsValid && range.IsValid && from <= range.to && range.from <= to;
        }

        /// <summary>
        /// The overlap of both spans, or an invalid range when they do not overlap.
        /// </summary>
        public static Range Intersect(Range range1, Range range2)
        {
            return range1.IntersectsWith(range2)
                ? new Range(Math.Max(range1.from, range2.from), Math.Min(range1.to, range2.to))
                : Invalid;
        }

        /// <summary>
        /// The smallest span that covers both, including any gap between them.
        /// </summary>
        public static Range Combine(Range range1, Range range2)
        {
            if (!range1.IsValid)
            {
                return range2;
            }
            if (!range2.IsValid)
            {
                return range1;
            }
            return new Range(Math.Min(range1.from, range2.from), Math.Max(range1.to, range2.to));
        }

        public bool Equals(Range other)
        {
            return from == other.from && to == other.to;
        }

        public override bool Equals(object obj)
        {
            return obj is Range && Equals((Range)obj);
        }

        public override int GetHashCode()
        {
            return (from * 397) ^ to;
        }

        public static bool operator ==(Range left, Range right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Range left, Range right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return from == to
                ? from.ToString(CultureInfo.InvariantCulture)
                : string.Format(CultureInfo.InvariantCulture, "{0}-{1}", from, to);
        }
    }
}
