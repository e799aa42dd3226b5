/*
 * Holds the owner, the drop-down control and the hint for one open drop-down, and turns the hint
 * into the pop-up's rectangle and padding when they are read.
 */
namespace Norsavex.Windows.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    public sealed partial class DropDownService
    {
        private sealed class DropDownInfo
        {
            private readonly Control owner;
            private readonly Control drop;
            private readonly DropDownHint hint;

            public DropDownInfo(Control owner, Control drop, DropDownHint hint)
            {
                this.owner = owner;
                this.drop = drop;
                this.hint = hint;
            }

            public Rectangle Bounds 
            {
                get
                {
                    // An explicit hint rectangle wins; otherwise placement is recomputed on every
                    // read, so it follows the owner's current position and the control's current
                    // preferred size.
                    return hint.Bounds ?? GetRectangle(owner, Drop, hint.Location, hint.MinimumWidth);
                }
            }

            public Padding Padding
            {
                get
                {
                    return hint.Padding ?? Padding.Empty;
                }
            }

            public Control Drop { get { return drop; } }
        }
    }
}
