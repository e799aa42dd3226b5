/*
 * Grid column for plain text, edited in place by a text editor. Cells report string as their
 * formatted value type and start editing on letter, digit or Space keys pressed without Alt or
 * Ctrl. The editor marks the current cell dirty on every text change. It hands back its Text
 * unchanged for every context, so an emptied edit commits an empty string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	public sealed class StringColumn : GridViewColumn
	{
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
				get { return typeof(String); }
			}

			public override Boolean KeyEntersEditMode(KeyEventArgs e)
			{
				if (e.Alt || e.Control)
					return false;
				// The key code is treated as a character; the codes of A–Z and of the top-row
				// digits equal those characters, so those keys qualify.
				return Char.IsLetterOrDigit((Char)e.KeyCode) || e.KeyCode == Keys.Space;
			}

			public override void DetachEditingControl()
			{
				DataGridView dataGridView = DataGridView;
				if (dataGridView != null)
				{
					var textbox = dataGridView.EditingControl as TextBox;
					// When the editing control is a TextBox, its undo history is cleared before
					// detaching, so a reused editor starts without it.
					textbox?.ClearUndo();
				}
				base.DetachEditingControl();
			}
		}

		private sealed class Editor : TextBoxBase, IDataGridViewEditingControl
		{
			public Editor()
			{
				TabStop = false;
			}

			protected override EditPreferences CreatePreferences()
			{
				return new EditPreferences(true, true, false, 0, 0);
			}

			public override Size GetPreferredSize(Size proposedSize)
			{
				return new Size(proposedSize.Width, Font.Height);
			}

			protected override void OnTextChanged(EventArgs e)
			{
				base.OnTextChanged(e);
				EditingControlValueChanged = true;
				// EditingControlDataGridView must already be set here;
				// SimpleCell.InitializeEditingControl assigns it before the first Text is set.
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}

			public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
			{
				Font = dataGridViewCellStyle.Font;
				ForeColor = dataGridViewCellStyle.ForeColor;
				Color backColor = dataGridViewCellStyle.BackColor;
				// Translucent back colors become opaque for the editor and the editing panel
				// alike, e.g. alpha 128 becomes 255 with the same red, green and blue.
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
				// The cast expects a String; a value of any other type throws
				// InvalidCastException.
				set { Text = (String)value; }
			}

			public Int32 EditingControlRowIndex { get; set; }

			public Boolean EditingControlValueChanged { get; set; }

			public Boolean EditingControlWantsInputKey(Keys keyData, Boolean dataGridViewWantsInputKey)
			{
				// Navigation keys and Delete always stay with the editor; Enter and the remaining
				// keys go to it only when the grid does not want them.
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
				// Unlike the number editor, this editor substitutes no value at commit.
				return Text;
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
