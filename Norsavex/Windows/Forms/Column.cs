namespace Norsavex.Windows.Forms
{
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;
    using Norsavex;

    /// <summary>
    /// Represents a column of the Table.
    /// </summary>
    public sealed class Column : Band
    {
        /// <summary>
        /// Initializes the instance of the Column.
        /// </summary>
        public Column() { }

        /// <summary>
        /// Initializes the instance of the Column.
        /// </summary>
        public Column(LayoutSizeStrategy layoutSizeStrategy) : base(layoutSizeStrategy) { }

        /// <summary>
        /// -1 when unhosted, which makes the cell enumerator yield nothing.
        /// </summary>
        protected override int CellCount { get { return Host == null ? -1 : Host.Table.Rows.Count; } }

        internal override int GetCellSpan(Cell item) { return item.ColumnSpan; }

        /// <summary>
        /// Gets a width from the specified size.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        internal override int GetLayoutSize(Size size) { return size.Width; }

        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        protected override Cell GetCell(int bandIndex, int cellIndex)
        {
            return GetCellCore(bandIndex, cellIndex);
        }
    }
}
