using System;
using System.Collections.Generic;

namespace Norsavex
{
    /// <summary>
    /// Equality tests passed to CompareExchange/Set: true means the two values are equal, so
    /// nothing changes.
    /// </summary>
    public static class Comparand
    {
        public static bool Compare<T>(T value1, T value2)
        {
            return EqualityComparer<T>.Default.Equals(value1, value2);
        }

        /// <summary>
        /// Ordinal comparison in which null and the empty string are the same text.
        /// </summary>
        public static bool CompareString(string value1, string value2)
        {
            return string.Equals(value1 ?? string.Empty, value2 ?? string.Empty, StringComparison.Ordinal);
        }
    }
}
