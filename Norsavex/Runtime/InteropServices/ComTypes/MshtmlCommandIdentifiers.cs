namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Defines constants that identify commands in the Microsoft.Mshtml command groups.
    /// </summary>
    /// <remarks>
    /// <para>Use members of the <c>MshtmlCommandIdentifiers</c> class to specify the <c>nCmdID</c> parameter of the
    /// <see cref="ComTypes.IOleCommandTarget.Exec"/> method. You can use these command identifiers in conjunction with the
    /// <see cref="ComTypes.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT"/> value to invoke objects and behaviors in MSHTML The following table describes
    /// each command identifier and the object or behavior it affects.</para>
    /// <para>For more information, see the <see href="http://msdn.microsoft.com/en-us/library/aa753586(VS.85).aspx">HTML Help Command Identifiers</see>
    /// in the MSDN Library.
    /// </para>
    /// </remarks>
    public static class MshtmlCommandIdentifiers {
        /// <summary>
        /// Copies the selected content to the Clipboard.
        /// </summary>
        public const int Copy = 15;

        /// <summary>
        /// Removes the selected content and puts it on the Clipboard.
        /// </summary>
        public const int Cut = 16;

        /// <summary>
        /// Inserts Clipboard content.
        /// </summary>
        public const int Paste = 26;

        /// <summary>
        /// Displays the Print dialog box and prints the current document.
        /// </summary>
        public const int Print = 27;

        /// <summary>
        /// Selects all content.
        /// </summary>
        public const int SelectAll = 31;

        /// <summary>
        /// Reverses the last editing action. Use 0 (OLECMDEXECOPT_DODEFAULT) for the <c>nCmdExecOpt</c> argument.
        /// <para>The constant can also be specified as <see cref="ComTypes.OLECMDID.OLECMDID_UNDO"/>.</para>
        /// </summary>
        public const int Undo = 43;

        /// <summary>
        /// Switches between continuous and word-by-word text selection.
        /// </summary>
        public const int AtomicSelection = 2399;

        /// <summary>
        /// Enables resizing of an image.
        /// </summary>
        public const int Image = 2168;

        /// <summary>
        /// Enables the author to override the behavior of IE when the user changes the cursor. The author can enable bi-directional IE behavior in
        /// which the default cursor shape is automatically changed (from I-beam to the hand cursor) for link or editable regions or create a
        /// custom cursor.
        /// </summary>
        public const int OverrideCursor = 2420;

        /// <summary>
        /// Removes just-in-time user interface (JIT-UI) when edit focus is enabled via the DHTML editing component.
        /// </summary>
        public const int DisableEditFocusUI = 2404;
    }
}
