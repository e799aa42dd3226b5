/*
 * Base for text cells that paint themselves and edit through a hosted editing control. The value
 * is used unchanged as the formatted value in both directions. Display text comes from the owning
 * column's Formatter or, without one, from the value's ToString, with null shown as empty.
 * InitializeEditingControl hands the editor its grid and initial value and then calls the
 * AttachEditingControl hook, and PositionEditingControl centers the editor in the cell. A flag set
 * when a mouse click makes the cell current keeps that same click from starting an edit; a further
 * left click on the current cell does start one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Windows.Forms.Rendering;

namespace Norsavex.Windows.Forms
{
	public abstract class SimpleCell : GridViewCell, IFormatter
	{
		public sealed override void PositionEditingControl(Boolean setLocation, Boolean setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, Boolean singleVerticalBorderAdded, Boolean singleHorizontalBorderAdded, Boolean isFirstDisplayedColumn, Boolean isFirstDisplayedRow)
		{
			Rectangle rect;
			Point origin = Point.Empty;
			try
			{
				// PositionEditingPanel returns the editor's area relative to the editing panel, so
				// the origin stays at zero in that case.
				rect = PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
			}
			catch (NotImplementedException)
			{
				// Mono has no editing panel: the editor sits on the grid itself, over the cell.
				rect = cellBounds;
				origin = cellBounds.Location;
			}
			Control editControl = DataGridView.EditingControl;
			// Example: for a 100×22 area and an editor preferring height 15, y = (22 − 15) >> 1 =
			// 3; the editors here return the proposed width, so the x offset is 0.
			Size size = editControl.GetPreferredSize(rect.Size);
			editControl.SetBounds(origin.X + ((rect.Width - size.Width) >> 1), origin.Y + ((rect.Height - size.Height) >> 1), rect.Width, size.Height);
		}

		public sealed override void InitializeEditingControl(Int32 rowIndex, Object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			var editingControl = DataGridView.EditingControl as IDataGridViewEditingControl;
			if (editingControl != null)
			{
				// Mono hands the grid to the editor only after this call; the editor needs it
				// when its text changes.
				if (editingControl.EditingControlDataGridView == null)
					editingControl.EditingControlDataGridView = DataGridView;
				// The value is set before AttachEditingControl runs, so the hook sees an editor
				// that already holds it.
				editingControl.EditingControlFormattedValue = initialFormattedValue;
				AttachEditingControl(editingControl, initialFormattedValue, dataGridViewCellStyle);
			}
		}

		/// <summary>
		/// Mono's base cell leaves the editor, focus and all, on the grid when an edit ends, so
		/// there the editor is hidden and the grid takes the focus back, unless it went on to
		/// another control (the grid is being left).
		/// </summary>
		public override void DetachEditingControl()
		{
			base.DetachEditingControl();
			if (!NativeMethods.HasWin32Api)
			{
				Control editor = DataGridView.EditingControl, active = DataGridView.GetContainerControl()?.ActiveControl;
				if (editor == active || editor.Contains(active))
					DataGridView.Focus();
				editor.Visible = false;
			}
		}

		public override Object ParseFormattedValue(Object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			// Pass-through, paired with GetFormattedValue, so the editor's value is stored as is.
			return formattedValue;
		}

		protected override void OnEnter(Int32 rowIndex, Boolean throughMouseClick)
		{
			if (DataGridView != null && throughMouseClick)
				flagsState |= WithinCell;
		}

		protected override void OnLeave(Int32 rowIndex, Boolean throughMouseClick)
		{
			if (DataGridView != null)
				flagsState = (Byte)(flagsState & ~WithinCell);
		}

		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
		{
			DataGridView dataGridView = DataGridView;
			if (dataGridView != null)
			{
				Point currentCellAddress = dataGridView.CurrentCellAddress;
				// Example: a left click on another cell makes this cell current and sets the mark,
				// which this handler then clears; a second left click finds the mark clear and
				// begins editing with all text selected, unless the grid edits only
				// programmatically.
				if (currentCellAddress.X == e.ColumnIndex && currentCellAddress.Y == e.RowIndex && e.Button == MouseButtons.Left)
				{
					if ((flagsState & WithinCell) > 0)
						flagsState = (Byte)(flagsState & ~WithinCell);
					else if (dataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
						DataGridView.BeginEdit(true);
				}
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, Int32 rowIndex, DataGridViewElementStates cellState, Object value, Object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if ((paintParts & DataGridViewPaintParts.Border) > 0)
			{
				DataGridViewAdvancedBorderStyle dvaborderstyle = null;
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, dvaborderstyle ?? advancedBorderStyle);
			}

			var grid = (GridView)DataGridView;
			// The Right and Bottom of the border-width rectangle are left+right and top+bottom, so
			// bounds (0,0,100,22) with a 1-pixel border on every side give a content area of
			// (1,1,98,20).
			Rectangle borderWidths = BorderWidths(advancedBorderStyle);
			Rectangle cellArea = cellBounds;
			cellArea.Offset(borderWidths.X, borderWidths.Y);
			cellArea.Width -= borderWidths.Right;
			cellArea.Height -= borderWidths.Bottom;

			Point cellCurrent = DataGridView.CurrentCellAddress;
			Boolean hasCurrent = cellCurrent.X == ColumnIndex && cellCurrent.Y == rowIndex;
			Boolean isCurrentAndEditing = hasCurrent && grid.IsCurrentCellInEditMode;

			Boolean isSelected = (cellState & DataGridViewElementStates.Selected) != 0;
			SolidBrush backbrush;
			// Selected cells that are not being edited use SelectionBackColor while the grid has
			// focus and InactiveCaption otherwise; brushes come from the grid's cache and are not
			// disposed here.
			if ((paintParts & DataGridViewPaintParts.SelectionBackground) > 0 & isSelected && !isCurrentAndEditing)
				backbrush = grid.GetCachedBrush(grid.Focused ? cellStyle.SelectionBackColor : SystemColors.InactiveCaption);
			else
				backbrush = grid.GetCachedBrush(cellStyle.BackColor);

			if (cellArea.Width > 0 && cellArea.Height > 0 && (paintParts & DataGridViewPaintParts.Background) > 0)
			{
				// Only an opaque brush fills the background; a translucent one leaves it
				// unpainted.
				if (backbrush.Color.A == 255)
					graphics.FillRectangle(backbrush, cellArea);
			}

			cellArea = cellArea.Exclude(cellStyle.Padding);

			// The focus rectangle is drawn on the current cell only while the grid has focus and
			// the cell is not in edit mode.
			if (!isCurrentAndEditing && hasCurrent && (paintParts & DataGridViewPaintParts.Focus) > 0 && grid.Focused && !cellArea.IsDegenerated())
				ControlPaint.DrawFocusRectangle(graphics, cellArea, Color.Empty, backbrush.Color);

			String strValue = ConvertToString(value);
			// No text is drawn while this cell is being edited, since the editor covers it, nor
			// when the area left after padding is empty.
			if (strValue != null && !isCurrentAndEditing && !cellArea.IsDegenerated())
			{
				// Padding is removed a second time, so the text sits a further padding inside the
				// focus rectangle.
				cellArea = cellArea.Exclude(cellStyle.Padding);
				TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
				if (cellStyle.WrapMode == DataGridViewTriState.True)
					flags |= TextFormatFlags.WordBreak;
				else
					flags |= TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;

				// NotSet is drawn like MiddleLeft; the top alignments add no vertical flag, since
				// top is the default for TextFormatFlags.
				switch (cellStyle.Alignment)
				{
					case DataGridViewContentAlignment.TopLeft:
						flags |= TextFormatFlags.Default;
						break;
					case DataGridViewContentAlignment.TopCenter:
						flags |= TextFormatFlags.HorizontalCenter;
						break;
					case DataGridViewContentAlignment.TopRight:
						flags |= TextFormatFlags.Right;
						break;
					case DataGridViewContentAlignment.NotSet:
					case DataGridViewContentAlignment.MiddleLeft:
						flags |= TextFormatFlags.VerticalCenter;
						break;
					case DataGridViewContentAlignment.MiddleCenter:
						flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
						break;
					case DataGridViewContentAlignment.MiddleRight:
						flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
						break;
					case DataGridViewContentAlignment.BottomLeft:
						flags |= TextFormatFlags.Bottom;
						break;
					case DataGridViewContentAlignment.BottomCenter:
						flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
						break;
					case DataGridViewContentAlignment.BottomRight:
						flags |= TextFormatFlags.Bottom | TextFormatFlags.Right;
						break;
				}

				TextRenderer.DrawText(graphics, strValue, cellStyle.Font, cellArea, isSelected ? cellStyle.SelectionForeColor : cellStyle.ForeColor, flags);
			}
		}

		protected sealed override Object GetFormattedValue(Object value, Int32 rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			return value;
		}

		protected String ConvertToString(Object value)
		{
			var column = (GridViewColumn)OwningColumn;
			// Uses the column's Formatter when one is set, else this cell's own IFormatter: 12
			// gives "12" and null gives an empty string.
			return (column == null ? (IFormatter)this : (column.Formatter ?? this)).Format(value);
		}

		/// <summary>
		/// Hook called at the end of InitializeEditingControl, after the editor has its grid and
		/// initial value.
		/// </summary>
		protected virtual void AttachEditingControl(IDataGridViewEditingControl ctrl, Object value, DataGridViewCellStyle style)
		{
		}

		protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, Int32 rowIndex, Size constraintSize)
		{
			Object value = GetValue(rowIndex);
			String str = ConvertToString(value);
			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
			if (cellStyle.WrapMode == DataGridViewTriState.True)
			{
				flags &= ~TextFormatFlags.SingleLine;
				flags |= TextFormatFlags.WordBreak;
			}
			var sz = graphics.MeasureText(str, cellStyle.Font, null, flags, null, constraintSize);
			// Example: text measured at 60×15 with padding of 2 on each side gives 64×19, then
			// 64×25 after the extra 6 pixels of height.
			sz += cellStyle.Padding.Size;
			sz.Height += 6;
			return sz;
		}

		String IFormatter.Format(Object obj)
		{
			return (obj ?? String.Empty).ToString();
		}

		/// <summary>
		/// Bit in flagsState that is set by a mouse entry and cleared by the next click on the cell
		/// or by leaving it.
		/// </summary>
		private const Int32 WithinCell = 1;
		private Byte flagsState;
	}
}
