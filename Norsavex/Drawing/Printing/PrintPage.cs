/*
 * Page selection for printing: all, the selection, the current page, or a range.
 */
using System;

namespace Norsavex.Drawing.Printing
{
    public enum PrintPage
    {
        All,
        Selection,
        Current,
        Range
    }
}
