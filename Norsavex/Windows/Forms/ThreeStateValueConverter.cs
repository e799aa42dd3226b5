/*
 * Maps between a nullable bool and ThreeState in both directions, both as a boxed IValueConverter
 * for bindings and as typed static helpers; null corresponds to Indeterminate each way.
 */
namespace Norsavex.Windows.Forms {
    using Norsavex.ComponentModel;

    public class ThreeStateValueConverter : IValueConverter {
        /// <summary>
        /// Boxed once, so the interface methods return these shared objects rather than boxing on
        /// every call.
        /// </summary>
        private static readonly object False = false;
        private static readonly object True = true;
        private static readonly object ThreeStateFalse = ThreeState.False;
        private static readonly object ThreeStateTrue = ThreeState.True;
        private static readonly object ThreeStateIndeterminate = ThreeState.Indeterminate;

        public static readonly IValueConverter Instance = new ThreeStateValueConverter();

        object IValueConverter.Convert(object obj, object param) {
            if (obj == null) {
                return ThreeStateIndeterminate;
            }

            // A non-null value that is not a bool throws InvalidCastException at this cast.
            if (!(bool)obj) {
                return ThreeStateFalse;
            }

            return ThreeStateTrue;
        }

        object IValueConverter.ConvertBack(object obj, object param) {
            if (obj == null) {
                // A null input yields Binding.DoNothing, which differs from the null that
                // Indeterminate maps to below.
                return Binding.DoNothing;
            }

            switch ((ThreeState)obj) {
            case ThreeState.True:
                return True;
            case ThreeState.False:
                return False;
            default:
                return null;
            }
        }

        public static ThreeState Convert(bool? value) {
            if (!value.HasValue) {
                return ThreeState.Indeterminate;
            }

            return value.Value ? ThreeState.True : ThreeState.False;
        }

        public static bool? ConvertBack(ThreeState value) {
            switch (value) {
            case ThreeState.True:
                return true;
            case ThreeState.False:
                return false;
            default:
                return null;
            }
        }
    }
}
