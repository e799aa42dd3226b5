namespace Norsavex.RCI.UI
{
    /// <summary>
    /// Side of the header where the collapse button is placed.
    /// </summary>
    public enum CollapseButtonSide
    {
        Left,
        Right
    }
}
