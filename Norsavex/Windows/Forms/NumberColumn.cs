/*
 * Grid column for numeric values, edited in place by a NumberBox-based editor. The column's
 * NumberType and AllowNull are copied into the editor each time an edit starts. A cell with no
 * owning column falls back to NumberBox.DefaultValueType and allows null. The editor marks the
 * current cell dirty on each value change. At commit, if the value has been cleared and nulls are
 * not allowed, it gives back the value the edit started with.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
	public sealed class NumberColumn : GridViewColumn
	{
		public NumberColumn()
		{
			NumberType = NumberBox.DefaultValueType;
		}

		public Type NumberType { get; set; }

		public Boolean AllowNull { get; set; }

		protected override DataGridViewCell CreateCellTemplateInstance()
		{
			return new Cell();
		}

		private sealed class Cell : SimpleCell
		{
			protected override Type EditTypeCore
			{
				get { return typeof(Editor); }
			}

			protected override Type FormattedValueTypeCore
			{
				get
				{
					var col = (NumberColumn)OwningColumn;
					return col == null ? NumberBox.DefaultValueType : col.NumberType;
				}
			}

			public override Boolean KeyEntersEditMode(KeyEventArgs e)
			{
				if (e.Alt || e.Control)
					return false;
				// Alt or Ctrl never start an edit; otherwise the key must translate to a character
				// under the current keyboard state, and that character must be a digit or the key
				// must be Space.
				Char? ch = ToChar(e.KeyCode);
				return ch.HasValue && (Char.IsDigit(ch.Value) || e.KeyCode == Keys.Space);
			}

			public override void DetachEditingControl()
			{
				DataGridView dataGridView = DataGridView;
				if (dataGridView != null)
				{
					var textbox = dataGridView.EditingControl as TextBoxBase;
					// The grid can reuse one editor for later cells, so its undo history is
					// cleared before detaching.
					textbox?.ClearUndo();
				}
				base.DetachEditingControl();
			}

			protected override void AttachEditingControl(IDataGridViewEditingControl ctrl, Object value, DataGridViewCellStyle style)
			{
				var editor = (Editor)ctrl;
				var col = (NumberColumn)OwningColumn;
				editor.AllowNull = col == null || col.AllowNull;
				editor.ValueType = col == null ? NumberBox.DefaultValueType : col.NumberType;
				// StockValue keeps the formatted value the edit started with, for use at commit.
				editor.StockValue = value;
			}
		}

		private sealed class Editor : NumberBox, IDataGridViewEditingControl
		{
			public Editor()
			{
				TabStop = false;
			}

			public Boolean AllowNull { private get; set; }

			public Object StockValue { private get; set; }

			protected override TextAlignment TextAlignmentDefault
			{
				get { return TextAlignment.Left; }
			}

			protected override Boolean ShouldChangeTextAlignmentOnEnter
			{
				get { return false; }
			}

			protected override EditPreferences CreatePreferences()
			{
				return new EditPreferences(true, true, false, 0, 0);
			}

			public override Size GetPreferredSize(Size proposedSize)
			{
				return new Size(proposedSize.Width, Font.Height);
			}

			protected override void OnValueChanged(EventArgs e)
			{
				base.OnValueChanged(e);
				// NotifyCurrentCellDirty depends on EditingControlDataGridView, which
				// SimpleCell.InitializeEditingControl sets before it assigns the first value.
				EditingControlValueChanged = true;
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}

			public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
			{
				Font = dataGridViewCellStyle.Font;
				ForeColor = dataGridViewCellStyle.ForeColor;
				Color backColor = dataGridViewCellStyle.BackColor;
				// A translucent cell back color is made opaque for both the editor and the editing
				// panel behind it, e.g. a red at alpha 128 becomes the same red at alpha 255.
				if (backColor.A < 255)
				{
					Color backcolor = Color.FromArgb(255, backColor);
					BackColor = backcolor;
					EditingControlDataGridView.EditingPanel.BackColor = backcolor;
				}
				else
					BackColor = backColor;
			}

			public DataGridView EditingControlDataGridView { get; set; }

			public Object EditingControlFormattedValue
			{
				get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
				set { Value = value; }
			}

			public Int32 EditingControlRowIndex { get; set; }

			public Boolean EditingControlValueChanged { get; set; }

			public Boolean EditingControlWantsInputKey(Keys keyData, Boolean dataGridViewWantsInputKey)
			{
				// Page, Home, End, arrow and Delete keys always stay with the editor; Enter and
				// every other key go to it only when the grid does not claim them.
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Prior:
					case Keys.Next:
						return true;

					case Keys.End:
					case Keys.Home:
						return true;

					case Keys.Left:
						return true;

					case Keys.Up:
						return true;

					case Keys.Right:
						return true;

					case Keys.Down:
						return true;

					case Keys.Delete:
						return true;

					case Keys.Enter:
					default:
						return !dataGridViewWantsInputKey;
				}
			}

			public Cursor EditingPanelCursor
			{
				get { return Cursors.Default; }
			}

			public Object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
			{
				Object obj = Value;
				// A null value is swapped for StockValue only at commit, and only when nulls are
				// not allowed: a cell that held 5 and was cleared commits 5, while formatting
				// still reports null.
				if ((context & DataGridViewDataErrorContexts.Commit) > 0 && obj == null && !AllowNull)
					obj = StockValue;
				return obj;
			}

			public void PrepareEditingControlForEdit(Boolean selectAll)
			{
				if (selectAll)
					SelectAll();
				else
				{
					Int32 length = Text.Length;
					Selection = new TextRange(length, length);
				}
			}

			public Boolean RepositionEditingControlOnValueChange
			{
				get { return false; }
			}
		}
	}
}
