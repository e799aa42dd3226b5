namespace Norsavex.RCI.Input
{
    /// <summary>
    /// Hotkey used to switch the input language. Values start at 1, so 0 is not a valid member.
    /// </summary>
    public enum ToggleInputLanguageHotKey
    {
        /// <summary>
        /// Alt + Shift
        /// </summary>
        Alt = 1,
        /// <summary>
        /// Ctrl + Shift
        /// </summary>
        Ctrl,
        /// <summary>
        /// Do not use hotkeys to switch input language
        /// </summary>
        None,
        /// <summary>
        /// Tilda
        /// </summary>
        Oemtilde
    }
}
