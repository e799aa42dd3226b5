namespace Norsavex.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// Converts between a font family and its name.
    /// </summary>
    public sealed class FontFamilyConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// An empty name gives null, which leaves the family to the control's font.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            if (name == null) return base.ConvertFrom(context, culture, value);
            name = name.Trim();
            return name.Length == 0 ? null : new FontFamily(name);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var family = value as FontFamily;
                return family == null ? string.Empty : family.Name;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
