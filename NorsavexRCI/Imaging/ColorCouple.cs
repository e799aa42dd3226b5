namespace Norsavex.RCI.Imaging
{
    /// <summary>
    /// Two colours stored in blue, green, red byte order.
    /// </summary>
    struct ColorCouple
    {
        public readonly byte B1;
        public readonly byte G1;
        public readonly byte R1;
        public readonly byte B2;
        public readonly byte G2;
        public readonly byte R2;
    }
}
