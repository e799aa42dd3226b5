namespace Norsavex.Windows.Forms.Interop
{
    /// <summary>
    /// Window and edit control messages (Win32 values) handled by the text boxes.
    /// </summary>
    public enum WindowMessages
    {
        WM_KEYDOWN = 0x0100,
        WM_CHAR = 0x0102,
        WM_SETTEXT = 0x000C,
        WM_CUT = 0x0300,
        WM_COPY = 0x0301,
        WM_PASTE = 0x0302,
        WM_CLEAR = 0x0303,
        WM_UNDO = 0x0304,
        EM_REPLACESEL = 0x00C2,
        EM_UNDO = 0x00C7
    }
}
