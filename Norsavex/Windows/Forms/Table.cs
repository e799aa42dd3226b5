/*
 * Places child items into a grid of cells addressed by each item's Column and Row, stored in a
 * two-dimensional array indexed [column, row] that grows by doubling. Column and row bands are
 * sized by the same generic helpers. Measuring asks the bands to measure, enlarges bands so cells
 * spanning several of them fit, then totals band sizes, percent shares and spacing. Arranging
 * first assigns every band a location and size, then gives each non-empty cell the rectangle
 * covering its spanned bands and the spacing between them. Enumeration walks the rows and each
 * row's cells, skipping null and empty ones.
 */
namespace Norsavex.Windows.Forms {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>Defines tabular container.</summary>
	public sealed class Table : ItemGroup {
		/// <summary>Represents a default band spacing.</summary>
		public const int DefaultBandSpacing = 8;
		
		/// <summary>
		/// Created once; each enumeration starts a fresh walk over the current Rows.
		/// </summary>
		private readonly CellEnumerable cellEnumerable;

		/// <summary>
		/// Indexed [column, row]; it starts at 4 by 4 and only grows, and a slot stays null until
		/// an item is added there.
		/// </summary>
		private Cell [,] cells;
		
		/// <summary>
		/// Capacity of the cell array, not the number of columns in use; arranging uses
		/// Columns.Count instead.
		/// </summary>
		private int columnCountInternal;
		
		private int rowCountInternal;
		
		private int bandSpacing;

		private BandCollection<Column> columns;

		private BandCollection<Row> rows;

		/// <summary>Initializes new instance of the <see cref="Table"/> class.</summary>
		public Table () : this (null, null) {
		}

		/// <summary>Initializes new instance of the <see cref="Table"/> class.</summary>
		/// <param name="owner">The owner.</param>
		/// <param name="strategy">The layout size strategy.</param>
		/// <param name="padding">The inner padding.</param>
		public Table (ILayoutOwner owner, LayoutSizeStrategy strategy, Padding? padding = null) : base (owner, padding) {
			cellEnumerable = new CellEnumerable (this);
			bandSpacing = DefaultBandSpacing;
			this.columnCountInternal = 4;
			this.rowCountInternal = 4;
			this.cells = new Cell [columnCountInternal, rowCountInternal];
			this.LayoutSizeStrategy = strategy;
		}
		
		/// <summary>Gets or sets spacing between table bands (rows and columns).</summary>
		[DefaultValue (DefaultBandSpacing)]
		public int BandSpacing {
			get { return this.bandSpacing; }
			set {
				if (this.bandSpacing == value) {
					return;
				}
				
				this.bandSpacing = value;
				// Spacing affects the desired size, so a real change triggers a re-measure.
				this.Measure ();
			}
		}

		/// <summary>Gets or sets spacing between rows.</summary>
		/// <remarks>If null BandSpacing used for grid.</remarks>
		[DefaultValue (null)]
		public int? RowSpacing { get; set; }

		/// <summary>Gets or sets spacing between columns.</summary>
		/// <remarks>If null BandSpacing used for grid.</remarks>
		[DefaultValue (null)]
		public int? ColumnSpacing { get; set; }

		/// <summary>Gets the columns collection.</summary>
		public BandCollection<Column> Columns {
			get { return this.columns ?? (this.columns = new BandCollection<Column> (this)); }
		}

		/// <summary>Gets the rows collection.</summary>
		public BandCollection<Row> Rows {
			get { return this.rows ?? (this.rows = new BandCollection<Row> (this)); }
		}

		internal Cell GetCell (int columnIndex, int rowIndex) {
			return this.GetCell (columnIndex, rowIndex, false);
		}

		/// <summary>
		/// Returns null for any index outside the current array, so callers that need a cell must
		/// grow the array first. With forceCreate, a missing cell is created and stored.
		/// </summary>
		private Cell GetCell (int columnIndex, int rowIndex, bool forceCreate) {
			if (cells == null) {
				return null;
			}
			if (columnIndex < 0 || columnIndex >= this.columnCountInternal) {
				return null;
			}
			if (rowIndex < 0 || rowIndex >= this.rowCountInternal) {
				return null;
			}

			var cell = cells [columnIndex, rowIndex];
			if (cell == null && forceCreate) {
				cell = new Cell (this, columnIndex, rowIndex);
				cells [columnIndex, rowIndex] = cell;
			}

			return cell;
		}

		/// <summary>Called when container needs to arrange its children.</summary>
		/// <param name="arrangeBounds">The bounds where children placed.</param>
		protected override void ArrangeInternal (Rectangle arrangeBounds) {
			var columns = this.Columns;
			var rows = this.Rows;
			int columnCount = columns.Count;
			int rowCount = rows.Count;
			int bandSpacing = this.BandSpacing;
			// A null ColumnSpacing or RowSpacing falls back to BandSpacing.
			int columnSpacing = this.ColumnSpacing ?? bandSpacing;
			int rowSpacing = this.RowSpacing ?? bandSpacing;

			// Band locations and sizes must be set before the cells, because each cell rectangle
			// is read from them.
			UpdateBandBounds (this.Columns, arrangeBounds.X, arrangeBounds.Width, columnSpacing);
			UpdateBandBounds (this.Rows, arrangeBounds.Y, arrangeBounds.Height, rowSpacing);
			
			foreach (Cell cell in this.cellEnumerable) {
				int col = cell.Column;
				int row = cell.Row;
				int colSpan = cell.ColumnSpan;
				int rowSpan = cell.RowSpan;
				int x = 0, y = 0, width = 0, height = 0;
				// Spans are clipped at the last band. For example, a cell at column 1 with span 3
				// in a 3-column table covers columns 1 and 2.
				for (int i = col, count = Math.Min (columnCount, col + colSpan); i < count; i ++) {
					Column column = columns [i];
					if (i == col) {
						x = column.Location;
					}
					width += column.Size;
				}
				// Only the gaps inside the clipped span are added; in that example two columns
				// give one columnSpacing.
				width += (Math.Min (colSpan, columnCount - col) - 1) * columnSpacing;

				for (int i = row, count = Math.Min (rowCount, row + rowSpan); i < count; i ++) {
					Row curRow = rows [i];
					if (i == row) {
						y = curRow.Location;
					}
					height += curRow.Size;
				}
				height += (Math.Min (rowSpan, rowCount - row) - 1) * rowSpacing;

				cell.Arrange (new Rectangle (x, y, width, height));
			}
		}

		/// <summary>Adds the specified child.</summary>
		/// <param name="child">The child.</param>
		/// <exception cref="ArgumentNullException">null</exception>
		public override void Add (Item child) {
			if (child == null) {
				throw new ArgumentNullException ("child");
			}

			AddChildInternal (child);
		}

		/// <summary>Adds the item after specified reference item.</summary>
		/// <param name="item">The item.</param>
		/// <param name="refItem">The reference item.</param>
		/// <returns>the new item</returns>
		public override Item AddAfter (Item item, Item refItem) {
			throw new NotSupportedException ();
		}

		/// <summary>Removes the specified item.</summary>
		/// <param name="item">The item.</param>
		public override void Remove (Item item) {
			throw new NotSupportedException ("not yet!");
		}

		/// <summary>Removes all children from the frame.</summary>
		public override void Clear () {
			throw new NotSupportedException ("not yet");
		}

		/// <summary>Calculates layout size.</summary>
		/// <returns>the desired layout size</returns>
		protected override Size CalculateLayoutSizeCore () {
			// Order matters: bands measure first, then AdjustSpannedCellsSize enlarges them for
			// spanning cells, and only then are the totals read.
			this.Columns.Measure ();
			this.Rows.Measure ();

			int bandSpacing = this.BandSpacing;
			int columnSpacing = this.ColumnSpacing ?? bandSpacing;
			int rowSpacing = this.RowSpacing ?? bandSpacing;
			
			AdjustSpannedCellsSize (this.Columns, columnSpacing);
			AdjustSpannedCellsSize (this.Rows, rowSpacing);

			return new Size (GetMinimumBandSize (this.Columns, columnSpacing), GetMinimumBandSize (Rows, rowSpacing));
		}

		/// <summary>Gets the enumerator for enumerating all child items.</summary>
		/// <returns>the enumerator</returns>
		protected override IEnumerator<Item> GetEnumeratorCore () {
			// Yields the Item of every non-empty cell, row by row.
			return new ItemEnumerator (Rows.GetEnumerator ());
		}

		private void AddChildInternal (Item item) {
			if (item == null) {
				return;
			}

			int col = item.Column;
			int row = item.Row;
			// Must run before GetCell, which returns null for indices beyond the current array.
			EnsureCapacity (col, row);
			GetCell (col, row, true).Add (item);
			this.Measure ();
		}

		private void EnsureCapacity (int column, int row) {
			bool recreate = false;
			int oldColLength = columnCountInternal;
			int oldRowLength = rowCountInternal;

			// Doubles until the index fits; with capacity 4, column index 9 grows it to 8 and then
			// 16.
			while (column >= columnCountInternal) {
				columnCountInternal <<= 1;
				recreate = true;
			}
			while (row >= rowCountInternal) {
				rowCountInternal <<= 1;
				recreate = true;
			}

			if (recreate) {
				Cell [,] newCells = new Cell [columnCountInternal, rowCountInternal];
				if (cells != null) {
					// Capacities only grow, so these minimums equal the old sizes and every old
					// cell keeps its coordinates.
					for (int col = 0, colCount = Math.Min (columnCountInternal, oldColLength); col < colCount; col ++) {
						for (int r = 0, rowCount = Math.Min (rowCountInternal, oldRowLength); r < rowCount; r ++) {
							newCells [col, r] = cells [col, r];
						}
					}
				}
				cells = newCells;
			}
		}

		/// <summary>
		/// Gives each band its location and size within totalDimension. Example: 300 wide, spacing
		/// 8, a fixed band of 100 then percent bands of weight 1 and 3. Fixed sizes and gaps take
		/// 116, and the remaining 184 is split 46 and 138. Locations are offset, offset+108 and
		/// offset+162.
		/// </summary>
		private static void UpdateBandBounds<T> (IList<T> bands, int offset, int totalDimension, int spacing) where T : Band {
			int nonRelativeDimension = 0;
			int relativeDimension = 0;
			int count = bands.Count;
			for (int index = 0; index < count; index ++) {
				T band = bands [index];
				LayoutSizeStrategy dimension = band.LayoutSizeStrategy;
				if (dimension.Type == LayoutSizeType.Percent) {
					relativeDimension += dimension.Value;
				} else {
					nonRelativeDimension += band.LayoutSize;
				}
				if (index + 1 < count) {
					nonRelativeDimension += spacing;
				}
			}

			int availableRelativeDimension = totalDimension - nonRelativeDimension;

			for (int index = 0; index < count; index ++) {
				int dimensionResult;
				T band = bands [index];
				LayoutSizeStrategy dimension = band.LayoutSizeStrategy;
				if (dimension.Type == LayoutSizeType.Percent) {
					// Integer division truncates, so percent bands may leave a few pixels unused
					// at the end.
					dimensionResult = availableRelativeDimension * dimension.Value / relativeDimension;
				} else {
					dimensionResult = band.LayoutSize;
				}
				band.Location = offset;
				band.Size = dimensionResult;
				offset += dimensionResult;
				if (index + 1 < count) {
					offset += spacing;
				}
			}
		}

		/// <summary>
		/// For each cell spanning several bands, grows those bands so that, with the spacing
		/// between them, they are at least as large as the cell along this axis.
		/// </summary>
		private static void AdjustSpannedCellsSize<T> (IList<T> bands, int spacing) where T : Band {
			foreach (T band in bands) {
				int bandIndex = band.Index;
				foreach (Cell cell in band.SpannedCells) {
					int autoSizedMinSize = 0;
					int span = band.GetCellSpan (cell);
					// Auto bands contribute their current size; percent bands contribute weight
					// times the largest per-unit size among them; other types add nothing.
					int count = 0, maxSplitValue = 0, totalParts = 0;
					for (int i = 0; i < span; i ++) {
						T targetBand = bands [bandIndex + i];
						LayoutSizeStrategy bandSizeStrategy = targetBand.LayoutSizeStrategy;
						switch (bandSizeStrategy.Type) {
						case LayoutSizeType.Auto:
							autoSizedMinSize += targetBand.LayoutSize;
							break;

						case LayoutSizeType.Percent:
							int parts = bandSizeStrategy.Value;
							int sizePart = targetBand.LayoutSize / parts;
							totalParts += parts;
							if (maxSplitValue < sizePart) {
								maxSplitValue = sizePart;
							}
							count++;
							break;
						}
					}
					// This is what the cell needs beyond what the spanned bands already give. When
					// it is negative the bands already fit and nothing changes.
					int totalSplitValue = band.GetLayoutSize (cell.LayoutSize) - autoSizedMinSize - totalParts * maxSplitValue - (span - 1) * spacing;
					if (totalSplitValue >= 0) {
						int totalAppliedValue = 0;
						if (count > 0) {
							int counter = count;
							// Percent bands receive the excess in proportion to weight, and the
							// last percent band takes the remainder so the total is exact.
							// Example: an excess of 32 over two weight-1 bands gives 16 each.
							int quantumSum = totalSplitValue / totalParts;
							for (int i = 0; i < span; i ++) {
								T targetBand = bands [bandIndex + i];
								LayoutSizeStrategy bandSizeStrategy = targetBand.LayoutSizeStrategy;
								if (bandSizeStrategy.Type == LayoutSizeType.Percent) {
									counter--;
									if (counter == 0) {
										targetBand.IncreaseLayoutSize (totalSplitValue - totalAppliedValue);
									} else {
										int quantum = quantumSum * bandSizeStrategy.Value;
										targetBand.IncreaseLayoutSize (quantum);
										totalAppliedValue += quantum;
									}
								}
							}
						} else {
							// With no percent band, the excess is spread evenly over all spanned
							// bands and the last one takes the rounding remainder; 4 over 3 bands
							// gives 1, 1 and 2.
							int quantum = totalSplitValue / span;
							int counter = span;
							for (int i = 0; i < span; i ++) {
								T targetBand = bands [bandIndex + i];
								counter--;
								if (counter == 0) {
									targetBand.IncreaseLayoutSize (totalSplitValue - totalAppliedValue);
								} else {
									targetBand.IncreaseLayoutSize (quantum);
									totalAppliedValue += quantum;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Percent bands count as weight times the largest per-unit size, so each is at least its
		/// own LayoutSize. Example: weight 1 at 50 and weight 2 at 70 give parts 50 and 35, so they
		/// count as 50 and 100.
		/// </summary>
		private static int GetMinimumBandSize<T> (IList<T> bands, int spacing) where T : Band {
			int size = 0;
			int maxPart = GetMaximumBandPart (bands);
			
			for (int count = bands.Count, index = 0; index < count; index ++) {
				T band = bands [index];
				LayoutSizeStrategy sizeStrategy = band.LayoutSizeStrategy;
				if (sizeStrategy.Type == LayoutSizeType.Percent) {
					size += sizeStrategy.Value * maxPart;
				} else {
					size += band.LayoutSize;
				}
				if (index + 1 < count) {
					size += spacing;
				}
			}

			return size;
		}

		/// <summary>
		/// Largest LayoutSize per weight unit among percent bands, rounded up (70 over weight 3
		/// gives 24); returns 0 when there are no percent bands.
		/// </summary>
		private static int GetMaximumBandPart<T> (IEnumerable<T> bands) where T : Band {
			int size = 0;
			
			foreach (T band in bands) {
				LayoutSizeStrategy sizeStrategy = band.LayoutSizeStrategy;
				if (sizeStrategy.Type == LayoutSizeType.Percent) {
					int part = band.LayoutSize / sizeStrategy.Value;
					if (band.LayoutSize % sizeStrategy.Value > 0) {
						part++;
					}

					if (size < part) {
						size = part;
					}
				}
			}

			return size;
		}

		/// <summary>
		/// Walks the rows enumerator and, inside each row, its cells, exposing each non-empty
		/// cell's Item. It is returned through IEnumerator&lt;Item&gt;, so it is boxed and MoveNext
		/// updates the boxed copy.
		/// </summary>
		private struct ItemEnumerator : System.Collections.Generic.IEnumerator<Item> {
			private readonly System.Collections.Generic.IEnumerator<Row> rows;

			private System.Collections.Generic.IEnumerator<Cell> cells;
			
			public ItemEnumerator (System.Collections.Generic.IEnumerator<Row> rows) {
				this.rows = rows;
				this.cells = null;
			}

			private Cell CurrentInternal { get { return this.cells.Current; } }

			#region IEnumerator<Item> Members

			public Item Current { get { return CurrentInternal.Item; } }

			public void Dispose () {
				rows.Dispose ();
			}

			object System.Collections.IEnumerator.Current { get { return Current; } }

			public bool MoveNext () {
				// A new row's cell enumerator is opened only when none is active; a null row ends
				// the whole walk.
				if (cells == null) {
					if (!rows.MoveNext ()) {
						return false;
					}

					Row row = rows.Current;
					if (row == null) {
						return false;
					}

					cells = row.GetEnumerator ();
				}
				if (cells.MoveNext ()) {
					Cell cell = cells.Current;
					// Null or empty cells are skipped by recursing; an exhausted row's enumerator
					// is disposed and the next row is started.
					return (cell != null && !cell.IsEmpty) || MoveNext ();
				} else {
					cells.Dispose ();
					cells = null;
					return MoveNext ();
				}
			}

			/// <summary>
			/// Restarts the row walk and drops any active cell enumerator, so the next MoveNext
			/// begins at the first row.
			/// </summary>
			public void Reset () {
				rows.Reset ();
				if (cells != null) {
					cells.Dispose ();
					cells = null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Same walk as ItemEnumerator, but yields the Cell itself, as ArrangeInternal needs.
		/// </summary>
		private struct CellEnumerator : System.Collections.Generic.IEnumerator<Cell> {
			private readonly System.Collections.Generic.IEnumerator<Row> rows;

			private System.Collections.Generic.IEnumerator<Cell> cells;
			
			public CellEnumerator (System.Collections.Generic.IEnumerator<Row> rows) {
				this.rows = rows;
				this.cells = null;
			}

			#region IEnumerator<Cell> Members

			public Cell Current { get { return this.cells.Current; } }

			public void Dispose () {
				rows.Dispose ();
			}

			object System.Collections.IEnumerator.Current { get { return Current; } }

			public bool MoveNext () {
				if (cells == null) {
					if (!rows.MoveNext ()) {
						return false;
					}

					Row row = rows.Current;
					if (row == null) {
						return false;
					}

					cells = row.GetEnumerator ();
				}
				if (cells.MoveNext ()) {
					Cell cell = cells.Current;
					return (cell != null && !cell.IsEmpty) || MoveNext ();
				} else {
					cells.Dispose ();
					cells = null;
					return MoveNext ();
				}
			}

			public void Reset () {
				rows.Reset ();
				if (cells != null) {
					cells.Dispose ();
					cells = null;
				}
			}

			#endregion
		}

		private sealed class CellEnumerable : IEnumerable<Cell> {
			private readonly Table owner;
			
			public CellEnumerable (Table owner) {
				this.owner = owner;
			}

			#region IEnumerable<Cell> Members

			public IEnumerator<Cell> GetEnumerator () {
				return new CellEnumerator (this.owner.Rows.GetEnumerator ());
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () {
				return GetEnumerator ();
			}

			#endregion
		}
	}
}
