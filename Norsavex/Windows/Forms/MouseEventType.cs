/*
 * Names the mouse event phases: enter, down, move, up and leave.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public enum MouseEventType
    {
        Enter,
        Down,
        Move,
        Up,
        Leave
    }
}
