namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// ELEMENT_CORNER.
    /// </summary>
    public enum ElementCorner
    {
        None = 0,
        Top = 1,
        Left = 2,
        Bottom = 3,
        Right = 4,
        TopLeft = 5,
        TopRight = 6,
        BottomLeft = 7,
        BottomRight = 8
    }
}
