using System;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Defines constants that can be passed to the execCommand object when IOleCommandTarget is implemented on this object.
    /// </summary>
    public enum OleCmdExecOption {
        /// <summary>
        /// Performs the exec command using the options documented in Microsoft.Mshtml, such as
        /// MshtmlCommandIdentifiers.Copy. This value is not documented in IOleCommandTarget. This value means the exec call is safe. It can be
        /// passed when the call is not the result of a user action. This is useful for commands that might otherwise be considered unsafe.
        /// </summary>
        DoDefault,

        /// <summary>
        /// Prompts the user before changing unsafe settings.
        /// </summary>
        PromptUser,

        /// <summary>
        /// Does not prompt the user before changing unsafe settings.
        /// </summary>
        DontPromptUser,

        /// <summary>
        /// Not documented here; the value follows DontPromptUser, so it is 3 because the members
        /// are numbered in order from 0.
        /// </summary>
        ShowHelp
    }

    /// <summary>
    /// Four one-byte channels in Red, Green, Blue, Flags order; the field order fixes the in-memory
    /// layout.
    /// </summary>
    public struct PaletteEntry {
        public byte Red;

        public byte Green;

        public byte Blue;

        public byte Flags;
    }

    /// <summary>
    /// Defines constants that specify the nature of a pointer, indicating whether the position to the left or the right of the leftmost character in
    /// the character stream takes precedence as the default left or right boundary line of the character.
    /// </summary>
    public enum PointerGravity {
        /// <summary>
        /// The position of the start of the character precedes the first character in the same direction as the text.
        /// </summary>
        Left,

        /// <summary>
        /// The position of the start of the character precedes the second character in the same direction as the text.
        /// </summary>
        Right
    }

    /// <summary>
    /// Bit flags that can be combined with OR; Normal is 0, so it adds nothing to a combination.
    /// </summary>
    [Flags]
    [CLSCompliant(false)]
    public enum ProgressDialogOperations : uint {
        /// <summary>
        /// Normal progress dialog behavior.
        /// </summary>
        Normal = 0x00000000,

        /// <summary>
        /// The progress dialog is modal to its hwndParent.
        /// </summary>
        Modal = 0x00000001,

        /// <summary>
        /// Automatically updates the "Line2" text and the "Time remaining" based on the rate of progress.
        /// </summary>
        AutoTime = 0x00000002,

        /// <summary>
        /// Do not show the "Time remaining" line.
        /// </summary>
        NoTime = 0x00000004,

        /// <summary>
        /// Do not show the Minimize button.
        /// </summary>
        NoMinimize = 0x00000008,

        /// <summary>
        /// Do not show a progress bar (mutually exclusive with <c>MarqueeProgress</c>).
        /// </summary>
        NoProgressbar = 0x00000010,

        /// <summary>
        /// Show a marquee-style progress bar but do not actually show any progress.
        /// <para>This progress bar type is designed to show that something is happening, but to not show any particular progress amount on the
        /// determinate scale. It is the responsibility of the caller to decide when progress is happening and stop or start the marquee
        /// accordingly by calling the <see cref="IProgressDialog.SetOptions"/> method again with and without this flag set. It is mutually exclusive
        /// with <c>NoProgressbar</c>.</para>
        /// </summary>
        MarqueeProgress = 0x00000020,

        /// <summary>
        /// Do not show Cancel. This can be combined with <c>Normal</c> only (combinations with <c>AutoTime</c> are not supported).
        /// </summary>
        NoCancel = 0x00000040,

        /// <summary>
        /// Indicates that the progress dialog box can be paused when minimized. If the dialog box is being displayed, Pause (meaning pause
        /// operation) will appear.
        /// <para>If the <see cref="IProgressDialog"/> status is being displayed, it will show a formatted status string. For more information,
        /// see <see cref="IProgressDialog.TimerAction"/>, <see cref="ProgressDialogTimerAction.Resume"/>, and
        /// <see cref="ProgressDialogTimerAction.Reset"/>.</para>
        /// </summary>
        EnablePause = 0x00000080,

        // Allow the Cancel operation to be undone.
        AllowUndo = 0x00000100,

        // Do not display source path
        DontDisplaySourcePath = 0x00000200,

        // Do not display destination path
        DontDisplayDestinationPath = 0x00000400
    }

    /// <summary>
    /// Separate values, not bit flags, so use exactly one per call.
    /// </summary>
    [CLSCompliant(false)]
    public enum ProgressDialogTimerAction : uint {
        /// <summary>
        /// Resets the timer so that it treats whatever point it is called at as the beginning of the operation. Use when starting a new operation
        /// or every time progress moves backward.
        /// </summary>
        Reset = 0x00000001,

        /// <summary>
        /// Does not show any further time remaining updates until <see cref="Resume"/> is called.
        /// </summary>
        Pause = 0x00000002,

        /// <summary>
        /// Restarts the automatic time estimation. Has no effect if the timer was not paused.
        /// </summary>
        Resume = 0x00000003
    }

    /// <summary>
    /// None is pinned to 0, so a default-initialised value means no selection.
    /// </summary>
    public enum SelectionType {
        None = 0,
        Caret,
        Text,
        Control
    }
}
