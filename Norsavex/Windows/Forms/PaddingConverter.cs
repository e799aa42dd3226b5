/*
 * Parses a string into a WinForms Padding, taking either one value for all sides or four values in
 * Padding's left, top, right, bottom order.
 */
namespace Norsavex.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public sealed class PaddingConverter : TypeConverter {
        public override bool CanConvertFrom(
            ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof (string) || base.CanConvertFrom (context, sourceType); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            var text = value as string;
            if (text == null) return base.ConvertFrom (context, culture, value);

            text = text.Trim();
            // Blank or all-whitespace text gives null rather than an empty Padding.
            if (text.Length == 0) return null;

            if (culture == null) culture = CultureInfo.CurrentCulture;
            var items = text.Split (new[] { culture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
            var array = new int[items.Length];

            for (var i = 0; i < array.Length; i++) {
                int item;
                // A part that fails to parse counts as 0, so "a" gives Padding(0) rather than an
                // error.
                array[i] = int.TryParse (items[i], NumberStyles.Any, culture, out item) ? item : 0;
            }

            // Only the number of parts is checked. With "," as the list separator, "1,2,3,4" gives
            // left 1, top 2, right 3 and bottom 4, while "1,2" throws.
            switch (array.Length) {
                case 1: return new System.Windows.Forms.Padding (array[0]);
                case 4: return new System.Windows.Forms.Padding (array[0], array[1], array[2], array[3]);
                default: throw new ArgumentException();
            }
        }
    }
}
