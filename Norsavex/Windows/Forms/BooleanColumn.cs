/*
 * Defines a grid column whose cells show their value as a centred check-box glyph and change it in
 * place, with no editing control. A left click or the space key calls SwitchValue, which reads the
 * cell value, takes the next state from NextValue, writes it back and marks the current cell
 * dirty. Paint draws the border, background, focus rectangle and glyph itself, turning the value
 * into a three-state check state. The column's AllowNull setting decides both the formatted value
 * type and whether the cycle passes through null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
	public sealed class BooleanColumn: GridViewColumn
	{
		/// <summary>
		/// When false, cells format as bool and a checked cell goes back to unchecked instead of to
		/// null.
		/// </summary>
		public bool AllowNull
		{
			get;
			set;
		}

		protected override DataGridViewCell CreateCellTemplateInstance() => new Cell();

		private sealed class Cell: GridViewCell
		{
			protected override Type EditTypeCore => null;

			protected override Type FormattedValueTypeCore
			{
				get
				{
					// A cell with no BooleanColumn owner, such as a template not yet in a column,
					// falls back to bool?.
					var column = OwningColumn as BooleanColumn;
					if (column != null && !column.AllowNull)
						return typeof(bool);
					return typeof(bool?);
				}
			}

			protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
			{
				var grid = DataGridView;
				if (grid == null)
					return;

				Point current = grid.CurrentCellAddress;
				int columnIndex = e.ColumnIndex;
				int rowIndex = e.RowIndex;
				// The event location is relative to the cell, so the display rectangle is moved to
				// the origin before the centred glyph area is taken from it.
				Rectangle bounds = grid.GetCellDisplayRectangle(columnIndex, rowIndex, false);
				bounds.Location = Point.Empty;
				Rectangle glyphBounds = bounds.Extract(WindowsCheckBoxRenderer.GlyphSize, ContentAlignment.MiddleCenter, true);
				// A left click toggles anywhere inside the cell that is already current, but only
				// on the glyph in any other cell.
				if ((current.X == columnIndex && current.Y == rowIndex || glyphBounds.Contains(e.Location)) && e.Button == MouseButtons.Left)
					SwitchValue(rowIndex);
			}

			protected override void OnKeyPress(KeyPressEventArgs e, int rowIndex)
			{
				if (e.KeyChar == ' ')
					SwitchValue(rowIndex);
			}

			protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
			{
				if ((paintParts & DataGridViewPaintParts.Border) != 0)
					PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

				var grid = (GridView)DataGridView;
				Rectangle borders = BorderWidths(advancedBorderStyle);
				Rectangle bounds = cellBounds;
				// Shrinking by the border widths keeps the fill and focus rectangle inside the
				// painted border.
				bounds.Offset(borders.X, borders.Y);
				bounds.Width -= borders.Right;
				bounds.Height -= borders.Bottom;

				Point current = grid.CurrentCellAddress;
				bool isCurrent = current.X == ColumnIndex && current.Y == rowIndex;
				bool isSelected = (cellState & DataGridViewElementStates.Selected) != 0;

				SolidBrush brush;
				// Selected cells use the style's selection colour while the grid has focus, and
				// the system inactive caption colour otherwise.
				if ((paintParts & DataGridViewPaintParts.SelectionBackground) != 0 && isSelected)
					brush = grid.GetCachedBrush(grid.Focused ? cellStyle.SelectionBackColor : SystemColors.InactiveCaption);
				else
					brush = grid.GetCachedBrush(cellStyle.BackColor);

				// Only an opaque brush fills the background; a colour with any transparency leaves
				// the area unfilled.
				if (bounds.Width > 0 && bounds.Height > 0 && (paintParts & DataGridViewPaintParts.Background) != 0 && brush.Color.A == 255)
					graphics.FillRectangle(brush, bounds);

				bounds = bounds.Exclude(cellStyle.Padding);
				if (isCurrent && (paintParts & DataGridViewPaintParts.Focus) != 0 && grid.Focused && !bounds.IsDegenerated())
					ControlPaint.DrawFocusRectangle(graphics, bounds, Color.Empty, brush.Color);

				// The glyph is centred in the padded area; a null value is drawn as the
				// indeterminate state.
				Rectangle glyphBounds = bounds.Extract(WindowsCheckBoxRenderer.GlyphSize, ContentAlignment.MiddleCenter, true);
				ThreeState state = ValueToThreeState(value);
				WindowsCheckBoxRenderer.RenderGlyph(new DrawingContext(graphics, glyphBounds, glyphBounds), new CheckBoxImpl(state));
			}

			/// <summary>
			/// The raw value goes to Paint unchanged, with no conversion to text.
			/// </summary>
			protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) => value;

			/// <summary>
			/// Cycle: false goes to true; true goes to false, or to null when AllowNull is set; null
			/// goes to false when AllowNull is set, else to true.
			/// </summary>
			private bool? NextValue(bool? value)
			{
				// With no BooleanColumn owner the comparison is null == false, which is false, so
				// null goes to false, and a true value then goes on to null below.
				if (!value.HasValue)
					return (OwningColumn as BooleanColumn)?.AllowNull == false;
				if (value == false)
					return true;

				var column = OwningColumn as BooleanColumn;
				if (column != null && !column.AllowNull)
					return false;
				return null;
			}

			private void SwitchValue(int rowIndex)
			{
				var grid = DataGridView;
				if (grid == null || ReadOnly)
					return;

				// Anything but a bool, DBNull included, is passed on as null.
				bool? current = GetValue(rowIndex) as bool?;
				bool? next = NextValue(current);
				SetValue(rowIndex, next);
				// Marking the cell dirty reports the change made through SetValue to the grid as a
				// pending edit.
				grid.NotifyCurrentCellDirty(true);
			}

			private static ThreeState ValueToThreeState(object obj)
			{
				if (obj == null)
					return ThreeState.Indeterminate;
				if (!BooleanBoxes.Unbox(obj))
					return ThreeState.Unchecked;
				return ThreeState.Checked;
			}

			/// <summary>
			/// Gives the renderer nothing but a check state: no text, image, font, padding or
			/// spacing.
			/// </summary>
			private readonly struct CheckBoxImpl: ICheckBox, IButton
			{
				private readonly ThreeState checkState;

				public CheckBoxImpl(ThreeState checkState)
				{
					this.checkState = checkState;
				}

				int ICheckBox.Spacing => 0;

				public ThreeState CheckState => checkState;

				public Padding Padding => Padding.Empty;

				public Font Font => null;

				public Color ForeColor => Color.Empty;

				public ButtonState State => ButtonState.Normal;

				public Image Image => null;

				public string Text => string.Empty;

				public Size TextSize => Size.Empty;
			}
		}
	}
}
