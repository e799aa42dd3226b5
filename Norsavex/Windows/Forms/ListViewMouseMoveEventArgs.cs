/*
 * Immutable event data for mouse movement over a list view. It carries a header flag, integer
 * column and row indexes, the item, a ListViewCellArea, the Point and the MouseButtons value.
 * Every value is taken straight from the constructor and returned unchanged by a matching
 * read-only property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public sealed class ListViewMouseMoveEventArgs: EventArgs
    {
        private readonly bool isHeader;
        private readonly int column;
        private readonly int row;
        private readonly object item;
        private readonly ListViewCellArea cellArea;
        private readonly Point point;
        private readonly MouseButtons buttons;

        public ListViewMouseMoveEventArgs(bool isHeader, int column, int row, object item, ListViewCellArea cellArea, Point point, MouseButtons buttons)
        {
            this.isHeader = isHeader;
            this.column = column;
            this.row = row;
            this.item = item;
            this.cellArea = cellArea;
            this.cellArea = cellArea;
            this.point = point;
            this.buttons = buttons;
        }

        public bool IsHeader => isHeader;

        public int Column => column;

        public int Row => row;

        public object Item => item;

        public ListViewCellArea CellArea => cellArea;

        public Point Point => point;

        public MouseButtons Buttons => buttons;
    }
}
