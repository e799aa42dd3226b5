/*
 * Gives nullable fore colours for a list item and for each of its cell values.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface IListViewAppearanceProvider
    {
        Color? GetItemForeColor(object obj);
        Color? GetItemCellForeColor(object obj, object cellValue);
    }
}
