/*
 * Converts a nullable bool to a boxed ThreeState and back, with null standing for Indeterminate.
 * Turning a state back into null is allowed only when AllowNull is set.
 */
namespace Norsavex.Windows.Forms;

using Norsavex;
using Norsavex.ComponentModel;

public sealed class ThreeStateToBoolConverter : IValueConverter
{
    public bool AllowNull { get; set; }

    public object Convert(object obj, object param)
    {
        // Null maps to Indeterminate, false to False and true to True.
        bool? value = (bool?) obj;
        if (!value.HasValue) {
            return ThreeStateBoxes.Indeterminate;
        }

        if (value != true) {
            return ThreeStateBoxes.False;
        }

        return ThreeStateBoxes.True;
    }

    public object ConvertBack(object obj, object param)
    {
        if (ThreeStateBoxes.True.Equals(obj)) {
            return BooleanBoxes.True;
        }

        // With AllowNull off, every value other than True maps to false, including Indeterminate
        // and unrecognized input. So the null and DoNothing branches below run only when AllowNull
        // is on.
        if (ThreeStateBoxes.False.Equals(obj) || !AllowNull) {
            return BooleanBoxes.False;
        }

        if (ThreeStateBoxes.Indeterminate.Equals(obj)) {
            return null;
        }

        return Binding.DoNothing;
    }
}
