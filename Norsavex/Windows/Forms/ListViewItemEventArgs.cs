/*
 * Immutable event data about one list view cell: the row index and item, the column and its index,
 * and a ListViewCellArea. All values are fixed by the constructor, which takes them in a different
 * order from the order of the properties.
 */
using System;

namespace Norsavex.Windows.Forms
{
    public sealed class ListViewItemEventArgs: EventArgs
    {
        private readonly int index;
        private readonly int columnIndex;
        private readonly object item;
        private readonly ListViewColumn column;
        private readonly ListViewCellArea area;

        public ListViewItemEventArgs(int index, object item, int columnIndex, ListViewColumn column, ListViewCellArea area)
        {
            this.index = index;
            this.item = item;
            this.columnIndex = columnIndex;
            this.column = column;
            this.area = area;
        }

        public int Index => index;

        public object Item => item;

        public int ColumnIndex => columnIndex;

        public ListViewColumn Column => column;

        public ListViewCellArea Area => area;

    }
}
