/*
 * Grid column that builds its cell template on first use through a virtual factory and does not
 * allow it to be assigned. It carries an optional formatter that cells use for display text, and
 * an optional ISortable. Assigning a sortable moves the OrderChanged handler from the old object
 * to the new one and sets SortMode to Programmatic, or to NotSortable for null. Each later order
 * change is copied to the header's sort glyph.
 */
using System;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms.Rendering;
using Sorting = Norsavex.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	public class GridViewColumn : DataGridViewColumn
	{
		protected GridViewColumn()
		{
		}

		public IFormatter Formatter { get; set; }

		public override DataGridViewCell CellTemplate
		{
			get { return cellTemplate ?? (cellTemplate = CreateCellTemplateInstance()); }
			set { throw new NotSupportedException(); }
		}

		public ISortable Sortable
		{
			get { return sortable; }
			set
			{
				// Assigning the same object again returns here, so the handler is never attached
				// twice.
				if (Object.Equals(sortable, value))
					return;
				WireSortableEvents(false);
				sortable = value;
				WireSortableEvents(true);
				OnSortableChanged();
			}
		}

		/// <summary>
		/// Maps the project's sort order onto the WinForms one; with no sortable, or any order
		/// other than the two shown, the result is None.
		/// </summary>
		private System.Windows.Forms.SortOrder SortGlyphDirection
		{
			get
			{
				if (sortable == null)
					return System.Windows.Forms.SortOrder.None;

				switch (sortable.Order)
				{
					case Sorting.SortOrder.Ascending:
						return System.Windows.Forms.SortOrder.Ascending;
					case Sorting.SortOrder.Descending:
						return System.Windows.Forms.SortOrder.Descending;
				}
				return System.Windows.Forms.SortOrder.None;
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			// The template is disposed inside try, so base disposal still runs if that throws.
			try
			{
				if (cellTemplate != null)
				{
					cellTemplate.Dispose();
					cellTemplate = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected virtual DataGridViewCell CreateCellTemplateInstance()
		{
			return new DataGridViewTextBoxCell();
		}

		public sealed override String ToString()
		{
			return String.Format("{0} [Name={1}, Index={2}]", GetType().Name, Name, Index);
		}

		private void WireSortableEvents(Boolean wire)
		{
			if (sortable != null)
			{
				if (wire)
					sortable.OrderChanged += SortableOrderChanged;
				else
					sortable.OrderChanged -= SortableOrderChanged;
			}
		}

		private void OnSortableChanged()
		{
			SortMode = sortable == null ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Programmatic;
		}

		private void SortableOrderChanged(Object sender, EventArgs e)
		{
			HeaderCell.SortGlyphDirection = SortGlyphDirection;
		}

		private DataGridViewCell cellTemplate;
		private ISortable sortable;
	}
}
