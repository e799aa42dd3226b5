/*
 * Converts int values to text and back, clamping parsed numbers into the range MinValue to
 * MaxValue.
 */
using System.Globalization;

namespace Norsavex.ComponentModel {

    public sealed class IntegerValueConverter : IValueConverter {

        public IntegerValueConverter() {
            MinValue = int.MinValue;
            MaxValue = int.MaxValue;
        }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        /// <summary>
        /// Example with 0 to 10: -5 becomes 0, 42 becomes 10 and 7 stays 7.
        /// </summary>
        private int CoerceValue(int value) {
            if (value < MinValue) {
                return MinValue;
            }
            else if (value > MaxValue) {
                return MaxValue;
            }
            else {
                return value;
            }
        }

        public object Convert(object obj, object param) {
            if (obj == null) {
                return string.Empty;
            }
            if (obj is int num) {
                // Formats with the current UI culture; any non-int value returns
                // Binding.DoNothing.
                return num.ToString(CultureInfo.CurrentUICulture);
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object obj, object param) {
            string str = obj as string;
            if (string.IsNullOrEmpty(str)) {
                return Binding.DoNothing;
            }
            int n;
            // int.TryParse uses the current culture; null, empty, non-string or unparseable input
            // returns Binding.DoNothing.
            bool result = int.TryParse(str, out n);
            if (result == false) { return Binding.DoNothing; }
            return CoerceValue(n);
        }
    }

}
