/*
 * Negates booleans in both directions, with any null or non-bool input converting to false. Boxed
 * true and false are cached so that each call does not box a new value.
 */
namespace Norsavex.ComponentModel {

    public sealed class InvertBooleanValueConverter : IValueConverter {
        public static readonly IValueConverter Converter = new InvertBooleanValueConverter();
        private static readonly object False = false;
        private static readonly object True = true;

        public object Convert(object value, object param) {
            // The check is on the exact type, so a null or the string "true" both yield False.
            if (value == null || value.GetType() != typeof(bool)) {
                return False;
            }

            if (((bool)value)) {
                return False;

            }

            return True;
        }

        public object ConvertBack(object value, object param) {
            return Convert(value, param);
        }

    }

}
