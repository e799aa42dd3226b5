/*
 * Font icon provider that can also choose an icon for a list view item.
 */
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface IListViewFontIconProvider : IFontIconProvider
    {
        FontIcon GetFontIconFor(IListViewItem node, Color proposedForeColor);
    }
}
