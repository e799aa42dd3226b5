/*
 * Converts between a SplitPanelContent value and a bool that is true when the value equals the
 * converter parameter. A true bool converts back to that parameter.
 */
namespace Norsavex.Windows.Forms;

using Norsavex.ComponentModel;

public sealed class SplitPanelContentValueConverter : IValueConverter
{
    public object Convert(object obj, object param)
    {
        return object.Equals(obj, param);
    }

    public object ConvertBack(object obj, object param)
    {
        // Only true together with a SplitPanelContent parameter returns the parameter; false, or
        // any other input, returns Binding.DoNothing.
        if (obj is bool && (bool) obj && param is SplitPanelContent) {
            return param;
        }

        return Binding.DoNothing;
    }
}
