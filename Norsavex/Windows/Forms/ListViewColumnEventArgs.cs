/*
 * Immutable event data that pairs a ListViewColumn with an integer index, both fixed at
 * construction.
 */
using System;

namespace Norsavex.Windows.Forms
{
    public sealed class ListViewColumnEventArgs: EventArgs
    {
        private readonly int index;
        private readonly ListViewColumn column;

        public ListViewColumnEventArgs(int index, ListViewColumn column)
        {
            this.index = index;
            this.column = column;
        }

        public int Index => index;

        public ListViewColumn Column => column;
    }
}
