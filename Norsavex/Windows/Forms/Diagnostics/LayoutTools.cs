namespace Norsavex.Windows.Forms.Diagnostics
{
    using System.Drawing;

    public static class LayoutTools
    {
        /// <summary>
        /// Enlarges the size to the desired width and height; a desired value of zero or less is
        /// unset and changes nothing.
        /// </summary>
        public static Size CoerceSize(Size size, int desiredWidth, int desiredHeight)
        {
            if (size.Width < desiredWidth)
            {
                size.Width = desiredWidth;
            }
            if (size.Height < desiredHeight)
            {
                size.Height = desiredHeight;
            }
            return size;
        }
    }
}
