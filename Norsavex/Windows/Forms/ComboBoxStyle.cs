/*
 * Lists the two combo box styles; DropDownList is 0, so it is the default.
 */
namespace Norsavex.Windows.Forms {
    public enum ComboBoxStyle {
        DropDownList,
        DropDown
    }
}
