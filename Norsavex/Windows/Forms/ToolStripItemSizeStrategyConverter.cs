/*
 * Converts a ToolStripItemSizeStrategy to and from text of the form "auto" or "N*", and to an
 * InstanceDescriptor for designer serialization. ConvertTo writes the same forms that ConvertFrom
 * reads, so a weight such as 2 round-trips through "2*".
 */
namespace Norsavex.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;

    public sealed class ToolStripItemSizeStrategyConverter : TypeConverter {
        /// <summary>
        /// The constructor that takes an int? is used for designer serialization; null stands for
        /// Auto.
        /// </summary>
        private static readonly MemberInfo Ctor = typeof (ToolStripItemSizeStrategy).GetConstructor (new[] { typeof (int?) });

        public override bool CanConvertFrom(
            ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof (string) || base.CanConvertFrom (context, sourceType); }

        public override bool CanConvertTo(
            ITypeDescriptorContext context, Type destinationType) {
            return destinationType == typeof (string) || destinationType == typeof (InstanceDescriptor) ||
                   base.CanConvertTo (context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            if (value != null && value.GetType() == typeof (string)) {
                var s = (string) value;
                // "auto" is matched case-insensitively, so "AUTO" also yields Auto.
                if (string.Compare ("auto", s, ignoreCase: true, culture: culture ?? CultureInfo.CurrentCulture) == 0)
                    return ToolStripItemSizeStrategy.Auto;

                var index = s.IndexOf ('*');
                // A star is cut off only when at least one character comes before it. "3*" becomes
                // "3", while "*" (star at index 0) is left whole and then fails to parse.
                if (index > 0) s = s.Substring (0, index);

                int weight;
                if (int.TryParse (s, NumberStyles.Any, culture, out weight))
                    return new ToolStripItemSizeStrategy (weight);

                // When parsing fails, the result depends on the star. "abc" has none and gives
                // Auto, while "*" or "x*" give weight 1. Starless text that parses, such as "5",
                // has already returned weight 5 above.
                return index < 0 ? ToolStripItemSizeStrategy.Auto : new ToolStripItemSizeStrategy (1);
            }

            return base.ConvertFrom (context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            var s = (ToolStripItemSizeStrategy) value;
            if (destinationType == typeof (string)) {
                // A null strategy becomes the empty string rather than "auto".
                if (s == null) return string.Empty;

                // A non-filling strategy writes "auto"; a filling one writes its weight followed
                // by a star, formatted with the given culture.
                return !s.Filling ? "auto" : string.Format (culture, "{0}*", s.Weight);
            }

            // Auto writes a null argument (new object[1]), which selects the int? constructor
            // with null; otherwise the weight is written.
            return destinationType == typeof (InstanceDescriptor) && s != null
                ? !s.Filling ? new InstanceDescriptor (Ctor, new object[1], isComplete: true)
                    : new InstanceDescriptor (Ctor, new object[] { s.Weight }, isComplete: true)
                : base.ConvertTo (context, culture, value, destinationType);
        }
    }
}
