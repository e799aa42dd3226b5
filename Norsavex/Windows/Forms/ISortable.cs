/*
 * Exposes a sort order, a Sort call and an OrderChanged event.
 */
using System;

namespace Norsavex.Windows.Forms
{
    public interface ISortable
    {
        SortOrder Order { get; }
        void Sort();
        event EventHandler OrderChanged;
    }
}
