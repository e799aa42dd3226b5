using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Represents a preferences for an <see cref="WF.EditBox"/>.
    /// </summary>
    public struct EditPreferences
    {

        /// <summary>
        /// A value stipulating whether to remove its border.
        /// </summary>
        public readonly bool Borderless;

        /// <summary>
        /// A value stipulating whether to scroll automatically horizontally using messages.
        /// </summary>
        public readonly bool AutoHorizontalScroll;

        /// <summary>
        /// A value stipulating whether to scroll automatically vertically using messages.
        /// </summary>
        public readonly bool AutoVerticalScroll;

        /// <summary>
        /// A bitwise combination that specifies how to create the <see cref="NativeWindow.Handle"/>.
        /// </summary>
        public readonly int Styles;

        /// <summary>
        /// A bitwise combination that specifies the extended style that to create the <see cref="NativeWindow.Handle"/>.
        /// </summary>
        public readonly int ExStyles;

        /// <summary>
        /// Initializes the new instance of the EditPreferences structure with initial values.
        /// </summary>
        /// <param name="borderless">A value stipulating whether to remove its border.</param>
        /// <param name="autoHorizontalScroll">A value stipulating whether to scroll automatically horizontally using messages.</param>
        /// <param name="autoVerticalScroll">A value stipulating whether to scroll automatically vertically using messages.</param>
        /// <param name="styles">A bitwise combination that specifies how to create the <see cref="NativeWindow.Handle"/>.</param>
        /// <param name="exStyles">A bitwise combination that specifies the extended style that to create the <see cref="NativeWindow.Handle"/>.</param>
        public EditPreferences(bool borderless,
            bool autoHorizontalScroll, bool autoVerticalScroll,
            int styles, int exStyles)
        {
            // The struct is immutable, so this constructor is the only place these values are set;
            // a default instance has every flag false and both style masks zero.
            this.Borderless = borderless;
            this.AutoHorizontalScroll = autoHorizontalScroll;
            this.AutoVerticalScroll = autoVerticalScroll;
            // Styles and ExStyles are stored as given, with no validation or merging with the
            // three flags above.
            this.Styles = styles;
            this.ExStyles = exStyles;
        }
    }
}
