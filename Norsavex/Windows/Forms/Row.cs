namespace Norsavex.Windows.Forms
{
    using System.Drawing;

    /// <summary>
    /// Represents a row of the Table.
    /// </summary>
    public sealed class Row : Band
    {
        /// <summary>
        /// Initializes the instance of the Row.
        /// </summary>
        public Row() { }

        /// <summary>
        /// Initializes the instance of the Row.
        /// </summary>
        public Row(LayoutSizeStrategy layoutSizeStrategy) : base(layoutSizeStrategy) { }

        /// <summary>
        /// -1 when unhosted, which makes the cell enumerator yield nothing.
        /// </summary>
        protected override int CellCount { get { return Host == null ? -1 : Host.Table.Columns.Count; } }

        internal override int GetCellSpan(Cell item) { return item.RowSpan; }

        /// <summary>
        /// Gets a height from the specified size.
        /// </summary>
        internal override int GetLayoutSize(Size size) { return size.Height; }

        protected override Cell GetCell(int bandIndex, int cellIndex)
        {
            return GetCellCore(cellIndex, bandIndex);
        }
    }
}
