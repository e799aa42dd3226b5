/*
 * Flag set in which Both combines Horizontal and Vertical, and Force is a separate bit.
 */
using System;

namespace Norsavex.Windows.Forms
{
    [Flags]
    public enum ScrollBars
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical,
        Force = 4
    }
}
