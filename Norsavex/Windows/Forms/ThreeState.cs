/*
 * Three values with aliases such as Yes, Checked and First; True is 0, so a default ThreeState is
 * True.
 */
namespace Norsavex.Windows.Forms
{
    public enum ThreeState
    {
        True,
        False,
        Indeterminate,
        First = True,
        Second = False,
        Third = Indeterminate,
        Yes = True,
        No = False,
        Checked = True,
        Unchecked = False
    }
}
