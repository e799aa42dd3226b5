/*
 * Draws a list view cell from its object and value, offers a tooltip through a try pattern, and
 * states a desired item height.
 */
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface IListViewColumnRenderer
    {
        int DesiredItemHeight { get; }
        void Render(DrawingContext context, object obj, object cellValue, RenderListViewCellProps props);
        bool TryGetToolTip(DrawingContext context, object cellValue, RenderListViewCellProps props, out string toolTip);
    }
}
