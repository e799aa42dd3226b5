/*
 * Defines a grid column that edits dates through a DateBox hosted as the grid's editing control.
 * Digit or space keys open the editor; each change of its value marks the current cell dirty, and
 * on commit the cell parses the editor's text back into a DateTime. Whether empty text may store
 * null depends on the type of the bound item's property, found through the grid's Connection. The
 * editor takes its font and colours from the cell style and keeps the navigation keys for itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public sealed class DateColumn : GridViewColumn
	{
        protected override DataGridViewCell CreateCellTemplateInstance()
            => new Cell();

        private sealed class Cell : SimpleCell
        {
            // Properties

            protected override Type EditTypeCore
                => typeof(Editor);

            protected override Type FormattedValueTypeCore
                => typeof(DateTime?);

            // Overrides

            public override bool KeyEntersEditMode(KeyEventArgs e)
            {
                // Only digit or space keys without Alt or Control start editing. The char cast
                // works for the top-row keys, Keys.D5 being 53, the code of '5'; Keys.NumPad5 is
                // 101, the letter 'e', so keypad digits do not start an edit.
                if (e.Alt || e.Control)
                    return false;
                return char.IsDigit((char)e.KeyCode) || e.KeyCode == Keys.Space;
            }

            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                DateTime date;
                // Empty text clears the cell when its property takes null, and otherwise keeps the
                // stored value like unparseable text.
                if (string.IsNullOrWhiteSpace(formattedValue?.ToString()))
                    return AcceptsNull() ? null : GetValue(RowIndex);
                // Parsing follows the current culture; text that does not parse keeps the stored
                // value, so the typed text is dropped.
                if (!DateTime.TryParse(formattedValue.ToString(), out date))
                    return GetValue(RowIndex);
                return date;
            }

            private bool AcceptsNull()
            {
                // Null is allowed only when the row's bound item has a property named by
                // DataPropertyName, matched case-sensitively, whose type is a reference type or
                // Nullable<T>: DateTime? or string pass, DateTime fails. No connection, an
                // out-of-range row or a missing property also give false.
                var conn = (DataGridView as GridView)?.Connection;
                var item = conn != null && RowIndex >= 0 && RowIndex < conn.Count ? conn[RowIndex] : null;
                var property = item == null ? null : TypeDescriptor.GetProperties(item).Find(OwningColumn.DataPropertyName, false);
                return property != null && (!property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null);
            }

            public override void DetachEditingControl()
            {
                var grid = DataGridView;
                if (grid != null)
                {
                    // The grid reuses its editing control between cells, so the undo history is
                    // cleared before another cell is edited.
                    var textBox = grid.EditingControl as TextBox;
                    if (textBox != null)
                        textBox.ClearUndo();
                }
                base.DetachEditingControl();
            }
        }

        /// <summary>
        /// TabStop is turned off in the constructor, keeping the hosted editor out of the form's
        /// tab order.
        /// </summary>
        private sealed class Editor : DateBox, IDataGridViewEditingControl
        {
            // Constructors

            public Editor()
                => TabStop = false;

            // Overrides

            protected override EditPreferences CreatePreferences()
                => new EditPreferences(true, true, false, 0, 0);

            /// <summary>
            /// Taking the proposed size unchanged lets the editor fill whatever area the grid gives
            /// it.
            /// </summary>
            public override Size GetPreferredSize(Size proposedSize)
                => new Size(proposedSize.Width, proposedSize.Height);

            protected override void OnValueChanged(EventArgs e)
            {
                base.OnValueChanged(e);
                // Setting the flag and dirtying the current cell lets the grid read the editor's
                // text back through ParseFormattedValue when the edit is committed.
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }

            // IDataGridViewEditingControl

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                Color backColor = dataGridViewCellStyle.BackColor;
                // A translucent colour gets alpha forced to 255 for both the editor and the
                // editing panel behind it, so ARGB(128, 255, 0, 0) becomes ARGB(255, 255, 0, 0);
                // an opaque colour is used as is and the panel is left unchanged.
                if (backColor.A < 255)
                {
                    Color opaque = Color.FromArgb(255, backColor);
                    BackColor = opaque;
                    EditingControlDataGridView.EditingPanel.BackColor = opaque;
                    return;
                }
                BackColor = backColor;
            }

            public DataGridView EditingControlDataGridView
            {
                get;
                set;
            }

            /// <summary>
            /// Reads give the editor's text; writes take a string, where text that does not parse
            /// clears the value, or else a DateTime or null.
            /// </summary>
            public object EditingControlFormattedValue
            {
                get => GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting);
                // Mono passes the formatted text here rather than the value.
                set => Value = value is string text ? (DateTime.TryParse(text, out var date) ? date : (DateTime?)null) : (DateTime?)value;
            }

            public int EditingControlRowIndex
            {
                get;
                set;
            }

            public bool EditingControlValueChanged
            {
                get;
                set;
            }

            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                // Masking with KeyCode drops the modifiers, so Shift+Left is kept as well.
                // Navigation keys and Delete always stay with the editor for caret movement; any
                // other key goes to it only when the grid does not claim it.
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.End:
                    case Keys.Home:
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                    case Keys.Delete:
                        return true;
                    default:
                        return !dataGridViewWantsInputKey;
                }
            }

            public Cursor EditingPanelCursor => Cursors.Default;

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
                => Text;

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                {
                    SelectAll();
                    return;
                }
                int length = Text.Length;
                // Without selectAll the caret is placed after the last character, as an empty
                // range at the text length.
                Selection = new TextRange(length, length);
            }

            /// <summary>
            /// The grid keeps the editor's position and size when its value changes.
            /// </summary>
            public bool RepositionEditingControlOnValueChange => false;
        }
    }
}
