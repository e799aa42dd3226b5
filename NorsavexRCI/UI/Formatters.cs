/*
 * Supplies shared IFormatter instances; the DateTime formatter renders DateTime values with the
 * general short date-time pattern and anything else as an empty string.
 */
namespace Norsavex.RCI.UI
{
    using System;
    using Norsavex.ComponentModel;

    public static class Formatters
    {
        class DateTimeFormatter : IFormatter
        {
            public string Format(object obj)
            {
                if (obj is DateTime)
                    return ((DateTime)obj).ToString("g");

                return string.Empty;
            }
        }

        public static IFormatter DateTime { get; } = new DateTimeFormatter();
    }
}
