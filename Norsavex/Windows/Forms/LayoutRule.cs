namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Spacing in pixels placed before an item: Vertical in a vertical stack, Horizontal in a
    /// horizontal one.
    /// </summary>
    public sealed class LayoutRule
    {
        public static readonly LayoutRule Empty = new LayoutRule(0, 0);

        public LayoutRule(int vertical, int horizontal)
        {
            this.Vertical = vertical;
            this.Horizontal = horizontal;
        }

        public int Vertical { get; private set; }

        public int Horizontal { get; private set; }
    }
}
