/*
 * Turns DataGridView into a virtual-mode grid whose rows come from a connection to a list: either
 * the internal Items list or a connection created for ItemsSource or taken from its binding. Cell
 * values are read and written through an ObjectAccessor keyed by each column's DataPropertyName,
 * and the row count is recomputed from the connection whenever its list changes. Row entry and
 * connection position are mirrored both ways under a reentrancy flag, and selections are pushed to
 * an optional consumer. Edit permissions combine explicit settings with what the connection
 * supports. The grid also takes part in the layout system and accepts only GridViewColumn columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Norsavex.ComponentModel;
using Norsavex.Collections.Generic;
using Norsavex.Xaml;

using SelectionMode = System.Windows.Forms.DataGridViewSelectionMode;
using RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode;
using ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode;
using Binding = Norsavex.ComponentModel.Binding;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Most inherited appearance and data-source properties are hidden from the designer below,
	/// because rows are driven by the connection in virtual mode rather than by DataSource.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(GridView), "Images.GridView.bmp")]
	public class GridView : DataGridView, ILayoutControl, IServiceProvider, IAddChild
	{
		#region Static members

		/// <summary>
		/// Keys into the inherited Events list; the custom add/remove accessors and RaiseEvent
		/// store and fetch handlers under them.
		/// </summary>
		private static readonly EventKey SelectedItemChangedEventKey = new EventKey("SelectedItemChanged");
		private static readonly EventKey ConnectionChangedKey = new EventKey("ConnectionChanged");

		/// <summary>
		/// Hands ownership of the new column to the caller: the local is cleared before returning,
		/// so the finally block disposes the column only if the hand-off did not complete.
		/// </summary>
		private static DataGridViewColumn CreateFakeColumnInstance()
		{
			DataGridViewColumn column = null;

			try
			{
				column = new StringColumn { ReadOnly = true };

				var result = column;
				column = null;

				return result;
			}
			finally
			{
				if (column != null)
				{
					column.Dispose();
				}
			}
		}

		#endregion

		private const int DesiredWidthDefault = 400;
		private const int DesiredHeightDefault = 300;

		/// <summary>
		/// Exposed through GetService; GetConnectionFromBindings looks up the ItemsSource binding
		/// here, and OnLeave syncs it.
		/// </summary>
		private readonly IBindingCollection bindings = new BindingCollection();
		private readonly ObservableList<object> items;
		/// <summary>
		/// Fallback connection over items, used whenever ItemsSource is null.
		/// </summary>
		private readonly IEnumerablePropertyConnection defaultConnection;
		private readonly ObjectAccessor objectAccessor = new ObjectAccessor();

		/// <summary>
		/// Brush cache keyed by Color; the grid owns these brushes and disposes them in Dispose.
		/// </summary>
		private Hashtable brushes = new Hashtable(10);
		private object itemsSource;
		private IEnumerablePropertyConnection connection;
		private int desiredWidth = DesiredWidthDefault;
		private int desiredHeight = DesiredHeightDefault;
		private Size layoutSize;
		/// <summary>
		/// Reentrancy guard: setting the connection position raises PositionChanged, and moving
		/// CurrentCell raises RowEnter, and each would call SyncPosition again.
		/// </summary>
		private bool lockSyncPosition;
		private DataGridViewColumn fakeColumn;
		/// <summary>
		/// Null means not set explicitly; UpdateEditBehaviour then decides from the connection
		/// alone, while an explicit false always wins.
		/// </summary>
		private bool? allowUserToAddRows;
		private bool? allowUserToDeleteRows;
		private bool? readOnly;
		private ISelectionConsumer selectionConsumer;

		/// <summary>
		/// Connection must be assigned before wiring events and before UpdateEditBehaviour and
		/// UpdateRowCount, which all read it. VirtualMode makes the grid ask OnCellValueNeeded for
		/// every value.
		/// </summary>
		public GridView()
		{
			items = new ObservableList<object>();
			defaultConnection = Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(items);
			connection = defaultConnection;
			ColumnSpan = 1;
			RowSpan = 1;
			LayoutSizeStrategy = LayoutSizeStrategy.Auto;
			Font = SystemFonts.MessageBoxFont;
			AutoGenerateColumns = false;
			AllowUserToOrderColumns = false;
			AllowUserToResizeColumns = false;
			AllowUserToResizeRows = false;
			AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle { BackColor = SystemColors.Info };
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			BackgroundColor = SystemColors.Window;
			BorderStyle = BorderStyle.Fixed3D;
			ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle { WrapMode = DataGridViewTriState.False, Alignment = DataGridViewContentAlignment.MiddleLeft };
			ColumnHeadersHeightSizeMode = ColumnHeadersHeightSizeMode.DisableResizing;
			DoubleBuffered = true;
			MultiSelect = false;
			RowHeadersVisible = false;
			RowHeadersWidthSizeMode = RowHeadersWidthSizeMode.DisableResizing;
			VirtualMode = true;
			UpdateLayoutSize();
			WireConnectionEvents(true);
			UpdateEditBehaviour();
			UpdateRowCount();
		}

		#region Browsable false

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AllowUserToAddRows
		{
			// Reports the explicit choice if one was made, else whatever UpdateEditBehaviour last
			// wrote to the base property.
			get { return allowUserToAddRows ?? base.AllowUserToAddRows; }
			set
			{
				// Compared through the getter, so re-setting the effective value does not record
				// it as explicit.
				if (AllowUserToAddRows != value)
				{
					allowUserToAddRows = value;
					base.AllowUserToAddRows = value;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AllowUserToDeleteRows
		{
			get { return allowUserToDeleteRows ?? base.AllowUserToDeleteRows; }
			set
			{
				if (AllowUserToDeleteRows != value)
				{
					allowUserToDeleteRows = value;
					base.AllowUserToDeleteRows = value;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AllowUserToOrderColumns
		{
			get { return base.AllowUserToOrderColumns; }
			set { base.AllowUserToOrderColumns = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AllowUserToResizeColumns
		{
			get { return base.AllowUserToResizeColumns; }
			set { base.AllowUserToResizeColumns = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AllowUserToResizeRows
		{
			get { return base.AllowUserToResizeRows; }
			set { base.AllowUserToResizeRows = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewCellStyle AlternatingRowsDefaultCellStyle
		{
			get { return base.AlternatingRowsDefaultCellStyle; }
			set { base.AlternatingRowsDefaultCellStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
		{
			get { return base.AutoSizeColumnsMode; }
			set { base.AutoSizeColumnsMode = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode
		{
			get { return base.AutoSizeRowsMode; }
			set { base.AutoSizeRowsMode = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Color BackgroundColor
		{
			get { return base.BackgroundColor; }
			set { base.BackgroundColor = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(BorderStyle.Fixed3D)]
		public new BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewHeaderBorderStyle ColumnHeadersBorderStyle
		{
			get { return base.ColumnHeadersBorderStyle; }
			set { base.ColumnHeadersBorderStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewCellStyle ColumnHeadersDefaultCellStyle
		{
			get { return base.ColumnHeadersDefaultCellStyle; }
			set { base.ColumnHeadersDefaultCellStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(ColumnHeadersHeightSizeMode.DisableResizing)]
		public new ColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
		{
			get { return base.ColumnHeadersHeightSizeMode; }
			set { base.ColumnHeadersHeightSizeMode = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new string DataMember
		{
			get { return base.DataMember; }
			set { base.DataMember = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new object DataSource
		{
			get { return base.DataSource; }
			set { base.DataSource = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool EnableHeadersVisualStyles
		{
			get { return base.EnableHeadersVisualStyles; }
			set { base.EnableHeadersVisualStyles = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool MultiSelect
		{
			get { return base.MultiSelect; }
			set { base.MultiSelect = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool ReadOnly
		{
			// Same explicit-or-derived scheme as AllowUserToAddRows; UpdateEditBehaviour ORs an
			// explicit true with the connection's read-only state.
			get { return readOnly ?? base.ReadOnly; }
			set
			{
				if (ReadOnly != value)
				{
					readOnly = value;
					base.ReadOnly = value;
				}
			}
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewHeaderBorderStyle RowHeadersBorderStyle
		{
			get { return base.RowHeadersBorderStyle; }
			set { base.RowHeadersBorderStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewCellStyle RowHeadersDefaultCellStyle
		{
			get { return base.RowHeadersDefaultCellStyle; }
			set { base.RowHeadersDefaultCellStyle = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool RowHeadersVisible
		{
			get { return base.RowHeadersVisible; }
			set { base.RowHeadersVisible = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new int RowHeadersWidth
		{
			get { return base.RowHeadersWidth; }
			set { base.RowHeadersWidth = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new RowHeadersWidthSizeMode RowHeadersWidthSizeMode
		{
			get { return base.RowHeadersWidthSizeMode; }
			set { base.RowHeadersWidthSizeMode = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new SelectionMode SelectionMode
		{
			get { return base.SelectionMode; }
			set { base.SelectionMode = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool VirtualMode
		{
			get { return base.VirtualMode; }
			set { base.VirtualMode = value; }
		}

		#endregion

		/// <summary>
		/// Each change recomputes LayoutSize, which raises LayoutSizeChanged when the size really
		/// differs.
		/// </summary>
		[DefaultValue(DesiredWidthDefault)]
		public int DesiredWidth
		{
			get { return desiredWidth; }
			set
			{
				if (desiredWidth != value)
				{
					desiredWidth = value;
					UpdateLayoutSize();
				}
			}
		}

		[DefaultValue(DesiredHeightDefault)]
		public int DesiredHeight
		{
			get { return desiredHeight; }
			set
			{
				if (desiredHeight != value)
				{
					desiredHeight = value;
					UpdateLayoutSize();
				}
			}
		}

		/// <summary>
		/// Reads and writes the connection's current item; changes come back through
		/// ConnectionCurrentChanged as SelectedItemChanged.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BindingMode(BindingMode.TwoWay)]
		[UpdateMode(UpdateMode.PropertyChanged)]
		public object SelectedItem
		{
			get { return Connection.Current; }
			set { Connection.Current = value; }
		}

		/// <summary>
		/// Backs the default connection, so items added here show only while ItemsSource is null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IList Items
		{
			get { return items; }
		}

		[BindingMode(BindingMode.OneWay)]
		[UpdateMode(UpdateMode.LostFocus)]
		[DefaultValue(null)]
		public object ItemsSource
		{
			get { return itemsSource; }
			set
			{
				// The connection is replaced first, then the current cell is moved to the new
				// connection's position.
				if (!Equals(itemsSource, value))
				{
					itemsSource = value;
					UpdateConnection();
					SyncPosition(false, Connection.Position);
				}
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerablePropertyConnection Connection
		{
			get { return connection; }
			private set
			{
				// Events are unwired before and wired after the assignment because
				// WireConnectionEvents acts on whatever Connection holds at the time it runs.
				if (!Equals(connection, value))
				{
					WireConnectionEvents(false);
					connection = value;
					WireConnectionEvents(true);
					OnConnectionChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(null)]
		[BindingMode(BindingMode.OneWay)]
		[UpdateMode(UpdateMode.LostFocus)]
		public ISelectionConsumer SelectionConsumer
		{
			get { return selectionConsumer; }
			set
			{
				// A new consumer immediately receives the items of the rows already selected,
				// mapped through the connection by row index.
				if (!Equals(selectionConsumer, value))
				{
					selectionConsumer = value;

					if (selectionConsumer != null)
					{
						var conn = Connection;

						selectionConsumer.NotifyChanged(this.SelectedRows.Cast<DataGridViewRow>().Select(r => conn[r.Index]).ToArray());
					}
				}
			}
		}

		private DataGridViewColumn FakeColumn
		{
			// Created on first use and kept until Dispose.
			get { return fakeColumn ?? (fakeColumn = CreateFakeColumnInstance()); }
		}

		public override bool BeginEdit(bool selectAll)
		{
			// A read-only current cell refuses editing without consulting the base grid.
			if (CurrentCell != null && CurrentCell.ReadOnly)
			{
				return false;
			}

			var began = base.BeginEdit(selectAll);

			// Mono's grid shows the editor without giving it the focus, so typing would miss it.
			if (began && !NativeMethods.HasWin32Api && EditingControl != null && !EditingControl.ContainsFocus)
			{
				EditingControl.Focus();
			}

			return began;
		}

		/// <summary>
		/// Under Mono the character of the key that opens an editor reaches the grid after the
		/// editor has opened; the grid would hand it to the editor's outer window, which drops it,
		/// so it is typed into the editor's text box here.
		/// </summary>
		protected override bool ProcessKeyEventArgs(ref Message m)
		{
			if (!NativeMethods.HasWin32Api && m.Msg == 0x0102 && IsCurrentCellInEditMode && EditingControl != null)
			{
				// The character goes to the first text box child that gets a printable character;
				// control characters fall through to the base handling.
				foreach (Control child in EditingControl.Controls)
				{
					var box = child as System.Windows.Forms.TextBoxBase;
					if (box != null && !Char.IsControl((Char)(Int32)m.WParam))
					{
						box.SelectedText = ((Char)(Int32)m.WParam).ToString();
						return true;
					}
				}
			}

			return base.ProcessKeyEventArgs(ref m);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				// Enter ends the edit, committing if the cell is dirty; a successful end consumes
				// the key, otherwise the key goes on to the base handler.
				case Keys.Return:
					if (IsCurrentCellInEditMode)
					{
						if (EndEdit(IsCurrentCellDirty ? DataGridViewDataErrorContexts.Commit : DataGridViewDataErrorContexts.CurrentCellChange))
						{
							return true;
						}
					}
					break;
				case Keys.Escape:
					if (IsCurrentCellInEditMode)
					{
						// Mono's EndEdit ignores the context and saves, so there the edit is cancelled first.
						if ((NativeMethods.HasWin32Api || CancelEdit()) && EndEdit(DataGridViewDataErrorContexts.InitialValueRestoration))
						{
							return true;
						}
					}
					break;
				default:
					return base.ProcessCmdKey(ref msg, keyData);
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);

			var columnIndex = e.ColumnIndex;

			// The index can fall outside the columns, for example for a click outside any real
			// column, so it is checked first.
			if (0 <= columnIndex && columnIndex < Columns.Count)
			{
				var column = Columns[e.ColumnIndex] as GridViewColumn;

				if (column != null)
				{
					// Only GridViewColumn columns with a Sortable sort; other columns ignore the
					// click.
					var sortable = column.Sortable;

					if (sortable != null)
					{
						sortable.Sort();
					}
				}
			}
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			// The event is passed on only when both indices are below the current column and row
			// counts.
			if (e.ColumnIndex < Columns.Count && e.RowIndex < Rows.Count)
			{
				base.OnCellValueChanged(e);
			}
		}

		public void ResetBackgroundColor()
		{
			BackgroundColor = SystemColors.Window;
		}

		/// <summary>
		/// Follows the designer's Reset/ShouldSerialize pairing for BackgroundColor, whose default
		/// is SystemColors.Window.
		/// </summary>
		public bool ShouldSerializeBackgroundColor()
		{
			return !BackgroundColor.CompareTo(SystemColors.Window);
		}

		#region Layout members

		private void OnLayoutSizeChanged(EventArgs e)
		{
			RaiseEvent(LayoutEventKeys.LayoutSizeChanged, e);
		}

		#endregion

		/// <summary>
		/// Returns one shared brush per color; callers must not dispose it, because Dispose
		/// releases every cached brush.
		/// </summary>
		internal SolidBrush GetCachedBrush(Color color)
		{
			var brush = (SolidBrush)brushes[color];

			if (brush == null)
			{
				brushes.Add(color, brush = new SolidBrush(color));
			}

			return brush;
		}

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			base.OnCellBeginEdit(e);

			var conn = Connection;
			var index = e.RowIndex;
			// Rows at or beyond the connection's count, such as the blank new row, have no item
			// and are not cancelled.
			var item = (index >= 0 && index < conn.Count) ? conn[index] : null;

			if (item != null)
			{
				var column = Columns[e.ColumnIndex];
				// Editing is cancelled when the accessor reports the column's property read-only
				// on this item.
				e.Cancel = objectAccessor.IsReadOnly(item, column.DataPropertyName);
			}
		}

		protected override void OnRowEnter(DataGridViewCellEventArgs e)
		{
			base.OnRowEnter(e);

			// Pushes the entered row to the connection's position; the guard stops the resulting
			// PositionChanged from moving the cell back.
			SyncPosition(true, e.RowIndex);
		}

		protected override void OnRowStateChanged(int rowIndex, DataGridViewRowStateChangedEventArgs e)
		{
			base.OnRowStateChanged(rowIndex, e);

			// Every change of a row's selected state sends the consumer the full set of selected
			// items, not only the changed row.
			if (e.StateChanged == DataGridViewElementStates.Selected)
			{
				var consumer = SelectionConsumer;

				if (consumer != null)
				{
					var conn = Connection;

					consumer.NotifyChanged(this.SelectedRows.Cast<DataGridViewRow>().Select(r => conn[r.Index]).ToArray());
				}
			}
		}

		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			if (base.ProcessDataGridViewKey(e))
			{
				return true;
			}

			// Delete removes the current row through the connection when not editing and deletion
			// is allowed, and consumes the key even if nothing was removed.
			if (e.KeyCode == Keys.Delete)
			{
				if (!IsCurrentCellInEditMode && AllowUserToDeleteRows)
				{
					var rowIndex = CurrentCellAddress.Y;
					var conn = Connection;
					var count = conn.Count;

					// While the connection holds a pending new item, the last row is left alone.
					// For example, with count 5 and HasNew, row 4 stays and rows 0 to 3 can be
					// removed.
					if (!conn.HasNew || rowIndex != count - 1)
					{
						if (rowIndex >= 0 && rowIndex < count)
						{
							conn.RemoveAt(rowIndex);
						}
					}

					return true;
				}

				return false;
			}

			return false;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Brushes and the placeholder column are released whether or not disposing is
				// true; connection events are unhooked only when disposing.
				if (brushes != null)
				{
					if (brushes.Count > 0)
					{
						foreach (SolidBrush brush in brushes.Values)
						{
							brush.Dispose();
						}

						brushes.Clear();
					}

					brushes = null;
				}

				if (fakeColumn != null)
				{
					fakeColumn.Dispose();
					fakeColumn = null;
				}

				if (disposing)
				{
					WireConnectionEvents(false);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			if (!ReadOnly)
			{
				var conn = Connection;

				// Entering an empty editable grid adds a new item, so there is a row to type into.
				if (conn.Count == 0 && conn.SupportNew && conn.SupportInsert)
				{
					conn.AddNew(true);
					this.Invalidate();
				}
			}

			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);

			// On leaving, the connection is validated and the bindings are synced, only when the
			// grid is editable.
			if (!ReadOnly)
			{
				var conn = Connection;

				conn.Validate();
				this.Invalidate();

				bindings.Sync(null);
			}
		}

		protected override void OnRowValidated(DataGridViewCellEventArgs e)
		{
			Connection.Validate();
		}

		protected override void OnRowDirtyStateNeeded(QuestionEventArgs e)
		{
			// Virtual mode asks whether the row is dirty; the answer follows the current cell's
			// dirty state.
			e.Response = IsCurrentCellDirty;
		}

		protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
		{
			base.OnUserDeletingRow(e);

			// Removal goes through the connection unless a handler cancelled; the row count is
			// then refreshed in OnUserDeletedRow.
			if (!e.Cancel)
			{
				Connection.RemoveAt(e.Row.Index);
			}
		}

		protected override void OnUserDeletedRow(DataGridViewRowEventArgs e)
		{
			base.OnUserDeletedRow(e);
			UpdateRowCount();
		}

		protected override void OnNewRowNeeded(DataGridViewRowEventArgs e)
		{
			var conn = Connection;
			// Virtual mode needs an item behind the blank row once the user starts typing in it.
			conn.AddNew(false);
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			var conn = Connection;
			var index = e.RowIndex;
			// Indices outside the connection, such as the placeholder new row, yield a null value.
			var item = (index >= 0 && index < conn.Count) ? conn[index] : null;

			if (item != null)
			{
				var column = Columns[e.ColumnIndex];
				e.Value = objectAccessor.Get(item, column.DataPropertyName);
			}
			else
			{
				e.Value = null;
			}
		}

		protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
		{
			var conn = Connection;
			var index = e.RowIndex;
			var item = (index >= 0 && index < conn.Count) ? conn[index] : null;

			// Values pushed for rows without an item are dropped.
			if (item != null)
			{
				var column = Columns[e.ColumnIndex];
				objectAccessor.Set(item, column.DataPropertyName, e.Value);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			//  Construção necessária para forçar o recalculo das propriedade
			//  IsCurrentCellDirty.
			InvalidateCurrentCell();

			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			//  Construção necessária para forçar o recalculo das propriedade
			//  IsCurrentCellDirty.
			InvalidateCurrentCell();
		}

		protected override object GetService(Type service)
		{
			// Gives the bindings collection to anyone asking through the control's service lookup,
			// including the explicit IServiceProvider implementation below.
			if (service == typeof(IBindingCollection))
			{
				return bindings;
			}

			return base.GetService(service);
		}

		protected override DataGridViewColumnCollection CreateColumnsInstance()
		{
			// The base grid builds its Columns collection through this, so Columns is a
			// GridViewColumnCollection; UpdateRowCount casts on that assumption.
			return new GridViewColumnCollection(this);
		}

		/// <summary>
		/// A new connection can change editability and row count, and old selections no longer
		/// refer to its items, so selection is cleared before ConnectionChanged is raised.
		/// </summary>
		private void OnConnectionChanged(EventArgs e)
		{
			UpdateEditBehaviour();
			UpdateRowCount();
			ClearSelection();
			RaiseEvent(ConnectionChangedKey, e);
		}

		private void UpdateLayoutSize()
		{
			LayoutSize = CalculateLayoutSize();
		}

		private Size CalculateLayoutSize()
		{
			return new Size(DesiredWidth, DesiredHeight);
		}

		/// <summary>
		/// Counts rows from the connection plus one blank row when adding is possible. For example,
		/// count 3 without a pending new item gives 4; with HasNew it gives 3 while the current row
		/// is clean and 4 once it is dirty.
		/// </summary>
		private int CalculateRowCount()
		{
			if (DesignMode)
			{
				return 0;
			}

			var conn = Connection;
			var result = conn.Count;

			if (AllowUserToAddRows && conn.SupportNew && conn.SupportInsert)
			{
				if (!conn.HasNew || IsCurrentRowDirty)
				{
					result++;
				}
			}

			return result;
		}

		/// <summary>
		/// toConnection true copies a grid row index to the connection; false moves the current
		/// cell to the connection's position.
		/// </summary>
		private void SyncPosition(bool toConnection, int position)
		{
			if (!lockSyncPosition)
			{
				lockSyncPosition = true;
				try
				{
					var conn = Connection;

					if (toConnection)
					{
						conn.Position = position;
					}
					else
					{
						// An open edit is ended with the original value restored before the
						// current cell moves to another row (under Mono by cancelling it first).
						if (IsCurrentCellInEditMode && (NativeMethods.HasWin32Api || CancelEdit()))
						{
							EndEdit(DataGridViewDataErrorContexts.InitialValueRestoration);
						}

						var address = CurrentCellAddress;

						// Keeps the current column, or column 0 when there is none. For example,
						// address (2, 5) and position 1 gives cell [2, 1]; a position outside
						// 0..RowCount-1 clears the current cell.
						CurrentCell = (position >= 0 && position < RowCount) ? this[address.X >= 0 ? address.X : 0, position] : null;

						var cell = CurrentCell;

						if (cell != null)
						{
							cell.Selected = true;
						}
					}
				}
				finally
				{
					lockSyncPosition = false;
				}
			}
		}

		/// <summary>
		/// Hooks or unhooks the four handlers on the present connection; a null connection is
		/// skipped.
		/// </summary>
		private void WireConnectionEvents(bool wire)
		{
			var conn = Connection;

			if (conn != null)
			{
				if (wire)
				{
					conn.ListChanged += ConnectionListChanged;
					conn.ListItemChanged += ConnectionListItemChanged;
					conn.CurrentChanged += ConnectionCurrentChanged;
					conn.PositionChanged += ConnectionPositionChanged;
				}
				else
				{
					conn.ListChanged -= ConnectionListChanged;
					conn.ListItemChanged -= ConnectionListItemChanged;
					conn.CurrentChanged -= ConnectionCurrentChanged;
					conn.PositionChanged -= ConnectionPositionChanged;
				}
			}
		}

		private void UpdateConnection()
		{
			// Prefers the connection already owned by the ItemsSource binding, falling back to a
			// new one or to the default.
			Connection = GetConnectionFromBindings() ?? CreateConnection();
		}

		private void UpdateRowCount()
		{
			var rowCount = CalculateRowCount();
			var columns = (GridViewColumnCollection)Columns;

			// The grid does not accept rows without columns, so a placeholder column is added
			// first; adding a real column later removes it.
			if (rowCount > 0 && columns.Count == 0)
			{
				columns.AddFakeColumn();
			}

			RowCount = rowCount;
			this.Invalidate();
		}

		/// <summary>
		/// Recomputes add, delete and read-only from explicit settings and connection abilities.
		/// For example, with nothing set explicitly and a writable connection that supports new and
		/// insert, adding is allowed.
		/// </summary>
		private void UpdateEditBehaviour()
		{
			var conn = Connection;

			base.AllowUserToAddRows = allowUserToAddRows != false && !conn.IsReadOnly && conn.SupportNew && conn.SupportInsert;
			base.AllowUserToDeleteRows = allowUserToDeleteRows != false && conn.SupportRemove;
			// Like the two lines above, the base setter is written directly, so readOnly keeps
			// only the value set explicitly.
			base.ReadOnly = readOnly == true || conn.IsReadOnly;
			// Read-only grids select whole rows, editable ones single cells.
			SelectionMode = base.ReadOnly ? SelectionMode.FullRowSelect : SelectionMode.CellSelect;
		}

		private IEnumerablePropertyConnection GetConnectionFromBindings()
		{
			var oldBinding = GetBinding("ItemsSource");

			if (oldBinding == null)
			{
				return null;
			}

			var conn = oldBinding.GetEnumerableConnection();

			// The binding's connection is reused only when it wraps the exact object now in
			// ItemsSource; otherwise a fresh one is made.
			if (itemsSource == null || !Equals(conn.Source, itemsSource))
			{
				return null;
			}

			return conn;
		}

		private IEnumerablePropertyConnection CreateConnection()
		{
			// A null ItemsSource returns to the connection over Items.
			return itemsSource != null
				? Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(itemsSource)
				: defaultConnection;
		}

		#region Event members

		public event EventHandler SelectedItemChanged
		{
			add { Events.AddHandler(SelectedItemChangedEventKey, value); }
			remove { Events.RemoveHandler(SelectedItemChangedEventKey, value); }
		}

		public event EventHandler ConnectionChanged
		{
			add { Events.AddHandler(ConnectionChangedKey, value); }
			remove { Events.RemoveHandler(ConnectionChangedKey, value); }
		}

		/// <summary>
		/// Handlers are fetched from the Events list by key; none registered means no call.
		/// </summary>
		private void RaiseEvent(EventKey key, EventArgs e)
		{
			var handler = (EventHandler)Events[key];
			handler?.Invoke(this, e);
		}

		private void OnSelectedItemChanged(EventArgs e)
		{
			RaiseEvent(SelectedItemChangedEventKey, e);
		}

		#endregion

		private Binding GetBinding(string name)
		{
			return bindings.Get(name);
		}

		#region Control fix

		private void InvalidateCurrentCell()
		{
			var cell = CurrentCell;
			if (cell != null)
			{
				InvalidateCell(cell);
			}
		}

		#endregion

		#region Events handlers

		private void ConnectionListChanged(object sender, ObservableEnumerableChangedEventArgs e)
		{
			// Add and Remove only change the row count; Reset may change abilities and items, so
			// editability, row count, selection and SelectedItem are all refreshed. Other change
			// types are ignored here.
			switch (e.ChangedType)
			{
				case ObservableEnumerableChangedType.Add:
				case ObservableEnumerableChangedType.Remove:
					UpdateRowCount();
					break;
				case ObservableEnumerableChangedType.Reset:
					UpdateEditBehaviour();
					UpdateRowCount();
					ClearSelection();
					OnSelectedItemChanged(EventArgs.Empty);
					break;
			}
		}

		private void ConnectionListItemChanged(object sender, CollectionItemChangedEventArgs e)
		{
			// Item changes only repaint the affected row; values are fetched again through
			// OnCellValueNeeded.
			InvalidateRow(e.Index);
		}

		private void ConnectionCurrentChanged(object sender, EventArgs e)
		{
			OnSelectedItemChanged(EventArgs.Empty);
		}

		private void ConnectionPositionChanged(object sender, EventArgs e)
		{
			// The guard in SyncPosition stops this from looping with OnRowEnter.
			SyncPosition(false, Connection.Position);
		}

		#endregion

		#region ILayoutControl Members

		Visibility ILayoutControl.Visibility
		{
			// Always visible to the layout; assignments are ignored.
			get { return Visibility.Visible; }
			set { }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Column { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Row { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ColumnSpan { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RowSpan { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VerticalAlignment VerticalAlignment { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HorizontalAlignment HorizontalAlignment { get; set; }

		LayoutItemType ILayoutControl.LayoutItemType
		{
			get { return LayoutItemType.List; }
		}

		public Size LayoutSize
		{
			get { return layoutSize; }
			private set
			{
				// LayoutSizeChanged is raised only when the size really changes.
				if (layoutSize != value)
				{
					layoutSize = value;
					OnLayoutSizeChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutRule LayoutRule
		{
			get;
			set;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutSizeStrategy LayoutSizeStrategy { get; set; }

		/// <summary>
		/// Passes only the changed parts of the bounds to SetBounds. For example, if only width
		/// differs, just the Width flag is set; if nothing differs, SetBounds is not called.
		/// </summary>
		public void UpdateControlBounds(int x, int y, int width, int height)
		{
			var specified = BoundsSpecified.None;
			var bounds = Bounds;

			if (bounds.X != x)
			{
				specified |= BoundsSpecified.X;
			}
			if (bounds.Y != y)
			{
				specified |= BoundsSpecified.Y;
			}
			if (bounds.Width != width)
			{
				specified |= BoundsSpecified.Width;
			}
			if (bounds.Height != height)
			{
				specified |= BoundsSpecified.Height;
			}

			if (specified == BoundsSpecified.None)
			{
				return;
			}

			SetBounds(x, y, width, height, specified);
		}

		public event EventHandler LayoutSizeChanged
		{
			add { Events.AddHandler(LayoutEventKeys.LayoutSizeChanged, value); }
			remove { Events.RemoveHandler(LayoutEventKeys.LayoutSizeChanged, value); }
		}

		#endregion

		#region IServiceProvider Members

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		#endregion

		#region IAddChild Members

		void IAddChild.AddChild(object child)
		{
			// Children added by the markup reader become items of the default list.
			Items.Add(child);
		}

		#endregion

		#region GridViewColumnCollection

		/// <summary>
		/// Accepts only GridViewColumn instances and manages the placeholder column that lets rows
		/// exist before real columns are added.
		/// </summary>
		private sealed class GridViewColumnCollection : DataGridViewColumnCollection, IAddChild<GridViewColumn>, IAddChild
		{
			private readonly GridView dataGridView;
			private bool clearBeforeAdd;

			public GridViewColumnCollection(GridView dataGridView)
				: base(dataGridView)
			{
				this.dataGridView = dataGridView;
			}

			/// <summary>
			/// Uses the base Add so the placeholder skips the type check and cleanup, and marks it
			/// to be cleared by the next real addition.
			/// </summary>
			public void AddFakeColumn()
			{
				clearBeforeAdd = true;
				base.Add(dataGridView.FakeColumn);
			}

			public override int Add(DataGridViewColumn dataGridViewColumn)
			{
				CheckColumntype(dataGridViewColumn);
				CleanFakeColumn();
				return base.Add(dataGridViewColumn);
			}

			/// <summary>
			/// Every column is checked before anything changes, so one invalid column throws with
			/// the collection untouched.
			/// </summary>
			public override void AddRange(params DataGridViewColumn[] dataGridViewColumns)
			{
				dataGridViewColumns
					.ForEach(CheckColumntype);
				CleanFakeColumn();
				base.AddRange(dataGridViewColumns);
			}

			/// <summary>
			/// AddFakeColumn runs only on an empty collection, so this clear removes just the
			/// placeholder.
			/// </summary>
			private void CleanFakeColumn()
			{
				if (clearBeforeAdd)
				{
					Clear();
					clearBeforeAdd = false;
				}
			}

			#region IAddChild members

			public void AddChild(GridViewColumn child)
			{
				if (child == null)
				{
					throw new ArgumentNullException("child");
				}

				Add(child);
			}

			void IAddChild.AddChild(object child)
			{
				if (child == null)
				{
					throw new ArgumentNullException("child");
				}

				// A child that is not a GridViewColumn fails here with a cast exception.
				AddChild((GridViewColumn)child);
			}

			#endregion

			#region Check columns type

			/// <summary>
			/// Null throws ArgumentNullException; any other column type throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			private static void CheckColumntype(DataGridViewColumn column)
			{
				if (column == null)
				{
					throw new ArgumentNullException("column");
				}

				if (!(column is GridViewColumn))
				{
					throw new ArgumentOutOfRangeException();
				}
			}

			#endregion
		}

		#endregion
	}
}
