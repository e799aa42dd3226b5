/*
 * Identity IValueConverter that returns its input unchanged in both directions, shared through one
 * static instance.
 */
namespace Norsavex.ComponentModel {

    internal sealed class DefaultValueConverter : IValueConverter {
        public static readonly IValueConverter Instance = new DefaultValueConverter();

        public object Convert(object obj, object param) {
            return obj;
        }

        public object ConvertBack(object obj, object param) {
            return obj;
        }

    }

}
