using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Shows the print dialog's page list as text such as "1-3, 5" and reads it back. Text that
    /// is not such a list leaves the pages unchanged; empty text clears them.
    /// </summary>
    internal sealed class PrintPagesValueConverter : IValueConverter
    {
        public static IValueConverter Instance { get; } = new PrintPagesValueConverter();

        public object Convert(object obj, object param)
        {
            var pages = obj as IEnumerable<Range>;
            if (pages == null) { return string.Empty; }
            return string.Join(", ", pages.Select(r => r.From == r.To
                ? r.From.ToString(CultureInfo.CurrentCulture)
                : r.From.ToString(CultureInfo.CurrentCulture) + "-" + r.To.ToString(CultureInfo.CurrentCulture)));
        }

        public object ConvertBack(object obj, object param)
        {
            var text = obj as string;
            if (string.IsNullOrWhiteSpace(text)) { return null; }

            var pages = new List<Range>();
            foreach (var part in text.Split(','))
            {
                var bounds = part.Split('-');
                int from, to;
                if (bounds.Length > 2 || !TryParsePage(bounds[0], out from)) { return Binding.DoNothing; }
                to = from;
                if (bounds.Length == 2 && !TryParsePage(bounds[1], out to)) { return Binding.DoNothing; }
                pages.Add(new Range(from, to));
            }
            return pages;
        }

        private static bool TryParsePage(string text, out int page)
        {
            return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.CurrentCulture, out page) && page > 0;
        }
    }
}
