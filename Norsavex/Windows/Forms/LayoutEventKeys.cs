namespace Norsavex.Windows.Forms
{
    public static class LayoutEventKeys
    {
        public static readonly EventKey LayoutSizeChanged = new EventKey(nameof(LayoutSizeChanged));
    }
}
