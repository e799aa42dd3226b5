/*
 * Font icon provider that can also choose an icon for a tree view node.
 */
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface ITreeViewFontIconProvider : IFontIconProvider
    {
        FontIcon GetFontIconFor(ITreeViewNode node, Color proposedForeColor);
    }
}
