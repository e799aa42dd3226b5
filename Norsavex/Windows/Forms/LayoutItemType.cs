/*
 * Kinds of item in a layout, read from ILayoutControl.LayoutItemType.
 */
namespace Norsavex.Windows.Forms {
    public enum LayoutItemType {
        Caption,
        Field,
        Group,
        List,
        OptionButton,
        Separator
    }
}
