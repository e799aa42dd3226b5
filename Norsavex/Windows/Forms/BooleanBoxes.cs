namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Cached boxes for the two Boolean values, so conversions do not allocate.
    /// </summary>
    public static class BooleanBoxes
    {
        public static readonly object True = true;
        public static readonly object False = false;

        /// <summary>
        /// Only a boxed true gives true; null and any other value give false.
        /// </summary>
        public static bool Unbox(object value)
        {
            return value is bool b && b;
        }
    }
}
