/*
 * Base for a table column or row: it walks the cells at its own index through the host table and
 * sizes itself from them. The enumerator asks the host for the band's index and the cell count
 * once, then fetches cells one by one through GetCell, skipping nulls. Two filtering wrappers
 * split those cells by whether GetCellSpan reports more than one. Measure takes the largest
 * non-spanning cell extent along the band's axis, or DesiredSize if that is larger, and
 * IncreaseLayoutSize can add to the result afterwards. A host collection must set Host before
 * enumeration or GetCellCore yields anything, and changing the strategy re-measures the whole
 * table.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using Norsavex.Xaml;

    /// <summary>
    /// Represents much band as a column of a table.
    /// </summary>
    public abstract class Band : IEnumerable<Cell>
    {
        #region Private Fields

        /// <summary>
        /// Both wrapper views are created once per band and walk the live cells afresh each time
        /// they are enumerated, so they never hold a stored cell list.
        /// </summary>
        private readonly IEnumerable<Cell> spannedCells;
        private readonly IEnumerable<Cell> nonSpannedCells;
        private LayoutSizeStrategy layoutSizeStrategy;

        #endregion

        /// <summary>
        /// Number of cell positions along the band; the enumerator walks indexes 0 to CellCount -
        /// 1, so a zero or negative count yields no cells.
        /// </summary>
        protected abstract int CellCount { get; }

        /// <summary>
        /// Gets a layout size from the specified size.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        internal abstract int GetLayoutSize(Size size);

        /// <summary>
        /// May return null; the enumerator skips null results instead of yielding them.
        /// </summary>
        protected abstract Cell GetCell(int bandIndex, int cellIndex);

        /// <summary>
        /// A value above 1 puts a cell in SpannedCells; 1 or less puts it in the non-spanned set
        /// that Measure uses.
        /// </summary>
        internal abstract int GetCellSpan(Cell item);

        /// <summary>
        /// Initializes the instance of the Band.
        /// </summary>
        protected Band() : this(Windows.Forms.LayoutSizeStrategy.Auto) { }

        /// <summary>
        /// Initializes the instance of the Band.
        /// </summary>
        protected Band(LayoutSizeStrategy layoutSizeStrategy)
        {
            this.spannedCells = new SpannedCellEnumerable(this);
            this.nonSpannedCells = new NonSpannedCellEnumerable(this);
            // Set through the property while Host is still null, so this assignment does not
            // re-measure any table.
            this.LayoutSizeStrategy = layoutSizeStrategy;
        }

        /// <summary>
        /// Gets or sets a LayoutSizeStrategy of the Table.
        /// </summary>
        public LayoutSizeStrategy LayoutSizeStrategy { get { return this.layoutSizeStrategy; } set { SetLayoutSizeStrategy(ref this.layoutSizeStrategy, value); } }

        internal IBandHost Host { get; set; }

        /// <summary>
        /// -1 when the band has no host; otherwise the band's position in its host, which the
        /// enumerator passes to GetCell as the band index.
        /// </summary>
        internal int Index { get { IBandHost host = this.Host; return host == null ? -1 : host.IndexOf(this); } }

        /// <summary>
        /// Gets or sets a value of the DesiredSize.
        /// </summary>
        public int DesiredSize { get; set; }

        internal int Location { get; set; }

        /// <summary>
        /// Gets or sets a value of the Size.
        /// </summary>
        internal int Size { get; set; }

        /// <summary>
        /// Written only by Measure and IncreaseLayoutSize, and stays 0 until Measure first runs.
        /// </summary>
        internal int LayoutSize { get; private set; }

        internal IEnumerable<Cell> SpannedCells { get { return this.spannedCells; } }

        private IEnumerable<Cell> NonSpannedCells { get { return this.nonSpannedCells; } }

        internal void Measure()
        {
            this.LayoutSize = CalculateLayoutSize();
        }

        /// <summary>
        /// Adds to the last measured size; a later Measure call recomputes from the cells and
        /// discards any such increase.
        /// </summary>
        internal void IncreaseLayoutSize(int value)
        {
            this.LayoutSize += value;
        }

        /// <summary>
        /// Gets a cell from the specified a column index and a row index.
        /// </summary>
        /// <param name="columnIndex">a column index of the Cell.</param>
        /// <param name="rowIndex">a row index of the Cell.</param>
        /// <returns></returns>
        internal Cell GetCellCore(int columnIndex, int rowIndex)
        {
            // Yields null when the band has no host, which the enumerator treats as a missing
            // cell.
            return this.Host?.Table.GetCell(columnIndex, rowIndex);
        }

        private int CalculateLayoutSize()
        {
            int result = 0;
            // Spanning cells are left out here because their extent covers more than this one
            // band.
            foreach (Cell cell in this.NonSpannedCells)
            {
                int layoutSize = GetLayoutSize(cell.LayoutSize);
                if (result < layoutSize)
                {
                    result = layoutSize;
                }
            }
            // Example: non-spanning widths 30 and 50 with DesiredSize 40 give 50; with no such
            // cells the result is DesiredSize, or 0 if DesiredSize is negative.
            return Math.Max(result, DesiredSize);
        }

        private void OnLayoutSizeStrategyChanged()
        {
            this.Host?.Table.Measure();
        }

        private void SetLayoutSizeStrategy(ref LayoutSizeStrategy field, LayoutSizeStrategy value)
        {
            // A null strategy is ignored and the old one kept; assigning an equal value does not
            // trigger a re-measure.
            if (value == null || field == value) return;

            field = value;
            OnLayoutSizeStrategyChanged();
        }

        #region IEnumerable<Cell> Members

        public IEnumerator<Cell> GetEnumerator()
        {
            return new CellEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// A struct, but it is returned as IEnumerator&lt;Cell&gt; and so boxed; the wrapper
        /// enumerators hold that interface reference, so advancing it changes the one boxed copy
        /// they share.
        /// </summary>
        private struct CellEnumerator : IEnumerator<Cell>
        {
            private readonly Band band;
            private readonly int length;
            private readonly int bandIndex;
            private int index;

            public CellEnumerator(Band band)
            {
                this.band = band;
                // The count and band index are read once here, so rows, columns or cells added
                // while enumerating are not seen.
                this.length = band.CellCount;
                this.bandIndex = band.Index;
                this.index = -1;
            }

            /// <summary>
            /// Fetches the cell again on every read instead of caching it.
            /// </summary>
            public Cell Current { get { return this.band.GetCell(this.bandIndex, this.index); } }

            public void Dispose()
            {
            }

            object System.Collections.IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                // Example: with length 3 and only index 1 holding a cell, the first call stops at
                // 1 and returns true; the second tries index 2, finds null and returns false.
                int length = this.length - 1;
                while (this.index < length)
                {
                    if (this.band.GetCell(this.bandIndex, ++this.index) != null)
                    {
                        return true;
                    }
                }
                return false;
            }

            public void Reset()
            {
                this.index = -1;
            }
        }

        private struct SpannedCellEnumerator : IEnumerator<Cell>
        {
            private readonly Band band;
            private readonly IEnumerator<Cell> enumerator;

            public SpannedCellEnumerator(Band band)
            {
                this.band = band;
                this.enumerator = band.GetEnumerator();
            }

            public Cell Current { get { return this.enumerator.Current; } }

            public void Dispose()
            {
                this.enumerator.Dispose();
            }

            object System.Collections.IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                // Recurses past each cell whose span is 1 or less, so one call may skip many
                // cells, with the recursion depth growing with the run of skipped cells.
                return this.enumerator.MoveNext() && (this.band.GetCellSpan(Current) > 1 || MoveNext());
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }
        }

        private struct NonSpannedCellEnumerator : IEnumerator<Cell>
        {
            private readonly Band band;
            private readonly IEnumerator<Cell> enumerator;

            public NonSpannedCellEnumerator(Band band)
            {
                this.band = band;
                this.enumerator = band.GetEnumerator();
            }

            public Cell Current { get { return this.enumerator.Current; } }

            public void Dispose()
            {
                this.enumerator.Dispose();
            }

            object System.Collections.IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                // Mirror of the spanned filter: it keeps cells with a span of 1 or less and
                // recurses past wider ones.
                return this.enumerator.MoveNext() && (this.band.GetCellSpan(Current) <= 1 || MoveNext());
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }
        }

        private class SpannedCellEnumerable : IEnumerable<Cell>
        {
            private readonly Band band;

            public SpannedCellEnumerable(Band band)
            {
                this.band = band;
            }

            public IEnumerator<Cell> GetEnumerator()
            {
                return new SpannedCellEnumerator(this.band);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        private class NonSpannedCellEnumerable : IEnumerable<Cell>
        {
            private readonly Band band;

            public NonSpannedCellEnumerable(Band band)
            {
                this.band = band;
            }

            public IEnumerator<Cell> GetEnumerator()
            {
                return new NonSpannedCellEnumerator(this.band);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        #endregion
    }
}
