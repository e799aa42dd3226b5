namespace Norsavex.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Reads "auto", "*", "N*" or a bare number N (a weight); writes "auto" or "N*".
    /// </summary>
    public sealed class LayoutSizeStrategyConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null) return base.ConvertFrom(context, culture, value);

            s = s.Trim();
            if (s.Length == 0 || string.Compare(LayoutSizeStrategy.AutoStringValue, s, StringComparison.OrdinalIgnoreCase) == 0)
                return LayoutSizeStrategy.Auto;

            int star = s.IndexOf('*');
            string weightText = star < 0 ? s : s.Substring(0, star);
            if (weightText.Length == 0)
                return LayoutSizeStrategy.Star;

            int weight;
            if (!int.TryParse(weightText, NumberStyles.Integer, culture ?? CultureInfo.InvariantCulture, out weight))
                throw new FormatException(s);
            return new LayoutSizeStrategy(weight);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var strategy = value as LayoutSizeStrategy;
            if (destinationType == typeof(string) && strategy != null)
            {
                return strategy.Type == LayoutSizeType.Percent
                    ? string.Format(culture ?? CultureInfo.InvariantCulture, "{0}*", strategy.Value)
                    : LayoutSizeStrategy.AutoStringValue;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
