using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// A collection of default colors applied to Norsavex controls.
    /// </summary>
	public static class DefaultColors
	{
        /// <summary>
        /// Gets or sets the default color of any text displayed in the enabled state.
        /// </summary>
        public static Color Text { get; set; } = SystemColors.ControlText;

        /// <summary>
        /// Gets or sets the default color of any text displayed in the disabled state.
        /// </summary>
        public static Color DisabledText { get; set; } = System.Drawing.SystemColors.GrayText;
    }
}
