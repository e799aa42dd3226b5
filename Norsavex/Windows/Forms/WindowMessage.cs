namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Window messages (Win32 values) as constants, for use in switch statements on Message.Msg.
    /// </summary>
    internal static class WindowMessage
    {
        public const int Create = 0x0001;
        public const int Destroy = 0x0002;
        public const int Paint = 0x000F;
        public const int NcCalcSize = 0x0083;
        public const int NcHitTest = 0x0084;
        public const int NcPaint = 0x0085;
        public const int KeyFirst = 0x0100;
        public const int MouseMove = 0x0200;
        public const int LeftButtonDown = 0x0201;
        public const int LeftButtonUp = 0x0202;
    }
}
