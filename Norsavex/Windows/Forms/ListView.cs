/*
 * Implements a Windows Forms list view made of a column header strip and a scrolling items pane,
 * which ListViewLayoutEngine stacks vertically. The public ListView members mostly forward to
 * ItemsView, which paints rows and handles keys, mouse selection, check boxes, label editing,
 * progress and drag autoscroll. They also forward to ItemsStore, which keeps selection and check
 * state as sorted linked lists of index ranges. ItemsStore reads rows from the control's own
 * ListItems, or from a frame-based virtual provider once an IItemsDataProvider is set; the virtual
 * provider loads rows asynchronously and resolves selected or checked objects on demand. Header
 * keeps the columns as a linked list of Items and drives resizing, reordering, sorting and filter
 * drop-downs, reporting width and order changes back to the owner. Rows are laid out with a stride
 * of ItemHeight - 1, so neighbouring rows share one pixel row.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Windows.Forms.Design;
using Norsavex.Xaml;

#endregion

namespace Norsavex.Windows.Forms
{
    [global::System.Drawing.ToolboxBitmap(typeof(ListView), "Images.ListView.bmp")]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class ListView : ListItemsControl, IListViewColumnCollectionOwner, IAddChild<ListViewColumn>, IAppearancable
    {
        #region Constants and Fields

        /// <summary>
        /// Default values used both by the DefaultValue attributes and by the constructor;
        /// DesiredWidthDefaultValue is not assigned here and reaches the base class only through
        /// the DesiredWidthDefault override.
        /// </summary>
        private const bool AllowColumnReorderDefaultValue = true;
        private const bool HideSelectionDefaultValue = true;
        private const int DesiredHeightDefaultValue = 100;
        private const int DesiredWidthDefaultValue = 300;
        private const bool SupportLabelEditDefaultValue = false;

        /// <summary>
        /// Holds appearance values set on this control itself, currently the font; ApplyAppearance
        /// reads the font from here first and falls back to the appearance provider's font.
        /// </summary>
        private readonly PropertyStore propertyStore;
        /// <summary>
        /// The two child controls, header strip and items pane; their bounds are set only by
        /// ListViewLayoutEngine, which reads these fields directly.
        /// </summary>
        private readonly Header header;
        private readonly ItemsView itemsView;
        private readonly System.Windows.Forms.Layout.LayoutEngine layoutEngine;
        /// <summary>
        /// Shared by the public API, the items pane and the virtual provider: it owns selection,
        /// check state and row access, whichever row source is active.
        /// </summary>
        private readonly ItemsStore store;
        /// <summary>
        /// Column collection; its owner callbacks (NotifyAdded, NotifyRemoved, NotifyCleared,
        /// BeginUpdate, EndUpdate) keep the header items and row height in step with it.
        /// </summary>
        private readonly ListViewColumnCollection columns;
        private int desiredHeight;
        /// <summary>
        /// Cached converter built from the current font size; OnFontChanged sets it to null so the
        /// next read of EmSizeConverter builds a new one, and every column added afterwards
        /// receives that new instance.
        /// </summary>
        private IEmSizeConverter emSizeConverter;
        private IListViewRenderer renderer;
        /// <summary>
        /// Records only what was last assigned through ProgressVisible; IsProgressVisible instead
        /// reports the items pane's counter, which direct ShowProgress and HideProgress calls and
        /// virtual loads also change.
        /// </summary>
        private bool progressVisible;
        /// <summary>
        /// Drag-and-drop handler; while it is non-null the items pane accepts drops, pins drags
        /// that start on selected rows and clears the selection when empty space is clicked.
        /// </summary>
        private IListViewDragDropController dragDropController;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ListView"/> class.
        /// </summary>  
        public ListView()
        {
            // Created first because the ItemsView constructor needs it, and its default row
            // provider wraps ListItems, which must already exist at this point.
            store = new ItemsStore(this);

            header = new Header(this);
            // The pane receives the current Padding; later changes reach it through
            // OnPaddingChanged.
            itemsView = new ItemsView(this, store, Padding);
            layoutEngine = new ListViewLayoutEngine(this);
            columns = new ListViewColumnCollection(this);
            propertyStore = new PropertyStore();

            // Assigned to the field directly, so the DesiredHeight setter and its UpdateLayoutSize
            // call are bypassed during construction.
            desiredHeight = DesiredHeightDefaultValue;
            SupportLabelEdit = SupportLabelEditDefaultValue;
            AllowColumnReorder = AllowColumnReorderDefaultValue;
            HideSelection = HideSelectionDefaultValue;
            LayoutSizeStrategy = new LayoutSizeStrategy(1);
            // The outer control is neither a tab stop nor selectable; OnGotFocus passes focus to
            // the items pane, which does all keyboard handling.
            TabStop = false;

            SetStyle(ControlStyles.Selectable, false);
            // Both children are added here, but their positions and sizes come only from
            // ListViewLayoutEngine during layout.
            Controls.AddRange(new Control[] { header, itemsView });

            // Runs last, after both children and the property store exist, because it reads the
            // property store and applies the resulting font to the whole control.
            ApplyAppearance();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [allow column reorder].
        /// </summary>
        /// <value><c>true</c> if [allow column reorder]; otherwise, <c>false</c>.</value>
        [DefaultValue(AllowColumnReorderDefaultValue)]
        public bool AllowColumnReorder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide selection].
        /// </summary>
        /// <value><c>true</c> if [hide selection]; otherwise, <c>false</c>.</value>
        [DefaultValue(HideSelectionDefaultValue)]
        public bool HideSelection { get; set; }

        /// <summary>
        /// Gets or sets the drag drop controller.
        /// </summary>
        /// <value>The drag drop controller.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public IListViewDragDropController DragDropController
        {
            get
            {
                return dragDropController;
            }

            set
            {
                // Only a real change is applied; the pane's AllowDrop follows whether a controller
                // is present, so assigning null switches drops off again.
                if (!Equals(dragDropController, value))
                {
                    dragDropController = value;
                    itemsView.AllowDrop = value != null;
                }
            }
        }

        /// <summary>
        /// Gets the layout engine for this control.
        /// </summary>		
        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine
        {
            get
            {
                return Windows.Forms.LayoutEngine.Get(layoutEngine);
            }
        }

        #region IListViewColumnCollectionOwner

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>The columns.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ICollection<ListViewColumn> Columns
        {
            get
            {
                // Exposes the private ListViewColumnCollection through ICollection, so adding a
                // column goes through the collection's owner notifications.
                return ColumnsCore;
            }
        }

        #endregion IListViewColumnCollectionOwner

        /// <summary>
        /// Specifies a IImageProvider for the current item model object.
        /// </summary>
        /// <value>The image provider.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public IImageProvider ImageProvider
        {
            get
            {
                return itemsView.ImageProvider;
            }

            set
            {
                // Assigning a provider rebuilds the pane's glyph renderer; font icons take
                // priority over images, and the row height is recalculated.
                itemsView.ImageProvider = value;
            }
        }

        /// <summary>
        /// Specifies a IFontIconProvider for the current item model object.
        /// </summary>
        /// <value>The font icon provider.</value>
        [DefaultValue(null)]
        public IFontIconProvider FontIconProvider
        {
            get
            {
                return itemsView.FontIconProvider;
            }

            set
            {
                // Also rebuilds the glyph renderer; when Create returns null for the font icon
                // provider, the image provider is used instead.
                itemsView.FontIconProvider = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [check boxes].
        /// </summary>
        /// <value><c>true</c> if [check boxes]; otherwise, <c>false</c>.</value>
        [DefaultValue(ItemsView.CheckBoxesDefault)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public bool CheckBoxes
        {
            get
            {
                return itemsView.CheckBoxes;
            }

            set
            {
                // Turning check boxes on or off resets the row height in the pane, since the check
                // glyph can make rows taller.
                itemsView.CheckBoxes = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show lines].
        /// </summary>
        /// <value><c>true</c> if [show lines]; otherwise, <c>false</c>.</value>
        [DefaultValue(ItemsView.ShowLinesDefault)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public bool ShowLines
        {
            get
            {
                return itemsView.ShowLines;
            }

            set
            {
                // ShowLines and ShowBands only repaint the pane; they are passed to the renderer
                // in the per-paint item properties.
                itemsView.ShowLines = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show bands].
        /// </summary>
        /// <value><c>true</c> if [show bands]; otherwise, <c>false</c>.</value>
        [DefaultValue(ItemsView.ShowBandsDefault)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public bool ShowBands
        {
            get
            {
                return itemsView.ShowBands;
            }

            set
            {
                itemsView.ShowBands = value;
            }
        }

        /// <summary>
        /// Gets the source of the columns.
        /// </summary>
        /// <value>The columns source.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public object ColumnsSource
        {
            get
            {
                return columns.ColumnsSource;
            }
            set
            {
                // The source is stored on the column collection rather than on this control.
                columns.ColumnsSource = value;
            }
        }

        /// <summary>
        /// Specifies a IItemsDataProvider for the current item model object.
        /// </summary>
        /// <value>The items data provider.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public IItemsDataProvider ItemsDataProvider
        {
            get
            {
                return store.ItemsDataProvider;
            }
            set
            {
                // Setting a provider switches the store into virtual mode (or back to ListItems
                // for null) and resets rows, selection and checks with the scroll position
                // returned to the top.
                store.ItemsDataProvider = value;
            }
        }

        /// <summary>
        /// Returns the number of items in the lis.
        /// </summary>
        /// <value>The items count.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ItemsCount
        {
            get
            {
                // Counts rows of the active source: the virtual provider while ItemsDataProvider
                // is set, otherwise ListItems.
                return store.Count;
            }
        }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <value>The selected items.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICollection<object> SelectedItems
        {
            get
            {
                // A live collection over the selected indices: Count is the number of indices,
                // while enumeration resolves them to objects, which in virtual mode can arrive
                // later and raise the selection notification again.
                return store.Selected;
            }
        }

        /// <summary>
        /// Gets the selection indices.
        /// </summary>
        /// <value>The selection indices.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<int> SelectionIndices
        {
            get
            {
                // Returns a clone of the selection ranges, or an empty array, so callers can
                // enumerate it while the selection keeps changing.
                return store.SelectionIndices;
            }
        }

        /// <summary>
        /// Gets the accessor.
        /// </summary>
        /// <value>The accessor.</value>
        public ObjectAccessor Accessor
        {
            get
            {
                // The accessor shared by all rows to read column values from the row objects.
                return store.Accessor;
            }
        }

        /// <summary>
        /// Sets an IItemStateProvider for the current list.
        /// </summary>
        /// <value>The item state provider.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public IItemStateProvider ItemStateProvider
        {
            get
            {
                return store.ItemStateProvider;
            }
            set
            {
                // Assigning a provider replaces the current checks with its items and from then on
                // keeps both sides in step.
                store.ItemStateProvider = value;
            }
        }

        /// <summary>
        /// Gets the checked items.
        /// </summary>
        /// <value>The checked items.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICollection<object> CheckedItems
        {
            get
            {
                // Live collection over the checked indices, behaving like SelectedItems.
                return store.Checked;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is progress visible.
        /// </summary>
        /// <value><c>true</c> if this instance is progress visible; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsProgressVisible
        {
            get
            {
                // True while the pane's progress counter is above zero, which includes progress
                // shown by virtual loads, not only by ProgressVisible.
                return itemsView.IsProgressVisible;
            }
        }

        /// <summary>
        /// Gets or sets the animatable for progress.
        /// </summary>
        /// <value>The animatable for progress.</value>
        [DefaultValue(null)]
        public ImageAnimatable ProgressAnimatable
        {
            get
            {
                return itemsView.Animatable;
            }
            set
            {
                // Without an animatable the progress window is never created, although the
                // progress counter still counts.
                itemsView.Animatable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [progress visible].
        /// </summary>
        /// <value><c>true</c> if [progress visible]; otherwise, <c>false</c>.</value>
        public bool ProgressVisible
        {
            get
            {
                return progressVisible;
            }

            set
            {
                // Changes are ignored while the control is disabled, so neither the stored flag
                // nor the pane's counter changes; each accepted change adds or removes one count
                // in the counter that virtual loads share.
                if (progressVisible != value && Enabled)
                {
                    progressVisible = value;
                    if (progressVisible)
                    {
                        ShowProgress();
                    }
                    else
                    {
                        HideProgress();
                    }
                }
            }
        }

        /// <summary>
        /// Consumes the selected items.
        /// </summary>
        /// <value>The selection consumer.</value>
        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public ISelectionConsumer SelectionConsumer { get; set; }

        #region IListViewAppearanceable

        [DefaultValue(null)]
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.OnPropertyChanged)]
        public IListViewAppearanceProvider ListViewAppearanceProvider { get; set; }

        #endregion IListViewAppearanceable

        /// <summary>
        /// Gets or sets a value indicating whether [single select].
        /// </summary>
        /// <value><c>true</c> if [single select]; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool SingleSelect
        {
            get
            {
                return itemsView.SingleSelect;
            }
            set
            {
                // With SingleSelect, clicks and navigation keys replace the selection, Ctrl+A does
                // nothing and Space toggles the active row's check box.
                itemsView.SingleSelect = value;
            }
        }

        /// <summary>
        /// Specifies the strip associated with the control.
        /// </summary>		
        [DefaultValue(null)]
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The context menu is attached to the items pane, so it opens from right clicks on
                // rows, not from the header strip.
                return itemsView.ContextMenuStrip;
            }
            set
            {
                itemsView.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the desired.
        /// </summary>
        /// <value>The height of the desired.</value>
        [DefaultValue(DesiredHeightDefaultValue)]
        public int DesiredHeight
        {
            get
            {
                return desiredHeight;
            }

            set
            {
                // Only a real change updates the layout size, which CalculateLayoutSize computes
                // from DesiredWidth and DesiredHeight.
                if (desiredHeight != value)
                {
                    desiredHeight = value;
                    UpdateLayoutSize(false);
                }
            }
        }

        [DefaultValue(SupportLabelEditDefaultValue)]
        public bool SupportLabelEdit { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LabelEditing
        {
            get
            {
                // True from an accepted BeginLabelEdit until an EndLabelEdit that is not
                // cancelled.
                return itemsView.LabelEditing;
            }
        }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        /// <value>The renderer.</value>
        public IListViewRenderer Renderer
        {
            get
            {
                return renderer;
            }

            set
            {
                // Only a real change repaints; Invalidate(true) covers both children and Update
                // paints at once, since header, rows and border all draw with the current
                // renderer.
                if (!Equals(renderer, value))
                {
                    renderer = value;
                    Invalidate(true);
                    Update();
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        public bool BeginLabelEdit()
        {
            // Forwards to the pane, which edits column 0 of the single selected row after the
            // BeforeLabelEditing handlers allow it.
            return itemsView.BeginLabelEdit();
        }

        public void EndLabelEdit(EndLabelEditContext context)
        {
            // Ends an open edit; AfterLabelEditing handlers can cancel, which keeps the editor
            // open.
            itemsView.EndLabelEdit(context);
        }

        public void ShowProgress(bool lockScroll = false)
        {
            // lockScroll takes effect only when this call brings the pane's counter from zero to
            // one.
            itemsView.ShowProgress(lockScroll);
        }

        public void HideProgress(bool unlockScroll = false)
        {
            // unlockScroll takes effect only when this call brings the counter back to zero; calls
            // while it is already zero do nothing.
            itemsView.HideProgress(unlockScroll);
        }

        public void EnsureVisible(int? indexToView = null)
        {
            // With no index the active row is scrolled into view; indices outside the row range
            // are ignored.
            itemsView.EnsureVisible(indexToView);
        }

        public void SelectedItemsToChecked()
        {
            // Replaces the checked set with a copy of the selected indices; CheckedItemsChanged is
            // raised only if the set differs.
            store.SelectedItemsToChecked();
        }

        public void SelectItems(Range range)
        {
            // Replaces the current selection with the given range.
            store.AddToSelection(range, true);
        }

        public void ClearSelection()
        {
            store.ClearSelection();
        }

        public void CheckedItemsToSelected()
        {
            // Replaces the selection with a copy of the checked indices.
            store.CheckedItemsToSelected();
        }

        public void AddChild(ListViewColumn child)
        {
            // Null children are ignored.
            if (child != null)
            {
                Columns.Add(child);
            }
        }

        #endregion Public Methods

        #region Protected Properties

        protected override LayoutItemType LayoutItemType
        {
            get
            {
                // Layout type reported to the base layout logic; the pane reports List as well,
                // the header Group.
                return LayoutItemType.List;
            }
        }

        protected override int DesiredWidthDefault
        {
            get
            {
                return DesiredWidthDefaultValue;
            }
        }

        #endregion Protected Properties

        #region Public Events

        #region SelectedItemsChanged

        /// <summary>
        /// Handlers are stored under static EventKeys through the base AddEventHandler, not in
        /// delegate fields.
        /// </summary>
        public event EventHandler SelectedItemsChanged
        {
            add
            {
                AddEventHandler(SelectedItemsChangedKey, value);
            }
            remove
            {
                RemoveEventHandler(SelectedItemsChangedKey, value);
            }
        }

        private void OnSelectionItemsChanged(EventArgs e)
        {
            // While a SelectionConsumer is set it receives the selected items instead, and
            // SelectedItemsChanged handlers are not called.
            var selectionConsumer = SelectionConsumer;
            if (selectionConsumer == null)
            {
                RaiseEvent(SelectedItemsChangedKey, e);
            }
            else
            {
                // SelectedItems is the live store collection, so in virtual mode the consumer can
                // be notified again once the selected objects have loaded.
                selectionConsumer.NotifyChanged(SelectedItems);
            }
        }

        #endregion SelectedItemsChanged

        #region CheckedItemsChanged

        public event EventHandler CheckedItemsChanged
        {
            add
            {
                AddEventHandler(CheckedItemsChangedKey, value);
            }
            remove
            {
                RemoveEventHandler(CheckedItemsChangedKey, value);
            }
        }

        private void OnCheckedItemsChanged(EventArgs e)
        {
            RaiseEvent(CheckedItemsChangedKey, e);
        }

        #endregion CheckedItemsChanged

        #region ListViewItemClick

        public event EventHandler<ListViewItemEventArgs> ListViewItemClick
        {
            add { AddEventHandler(ListViewItemClickKey, value); }
            remove { RemoveEventHandler(ListViewItemClickKey, value); }
        }

        private void OnListViewItemClick(ListViewItemEventArgs e)
        {
            RaiseEvent(ListViewItemClickKey, e);
        }

        #endregion ListViewItemClick

        #region ListViewItemDoubleClick

        public event EventHandler<ListViewItemEventArgs> ListViewItemDoubleClick
        {
            add { AddEventHandler(ListViewItemDoubleClickKey, value); }
            remove { RemoveEventHandler(ListViewItemDoubleClickKey, value); }
        }

        private void OnListViewItemDoubleClick(ListViewItemEventArgs e)
        {
            RaiseEvent(ListViewItemDoubleClickKey, e);
        }

        #endregion ListViewItemDoubleClick

        public event EventHandler<BeforeLabelEditingEventArgs> BeforeLabelEditing
        {
            add
            {
                AddEventHandler(LabelEditEvents.BeforeKey, value);
            }
            remove
            {
                RemoveEventHandler(LabelEditEvents.BeforeKey, value);
            }
        }

        public event EventHandler<AfterLabelEditingEventArgs> AfterLabelEditing
        {
            add
            {
                AddEventHandler(LabelEditEvents.AfterKey, value);
            }
            remove
            {
                RemoveEventHandler(LabelEditEvents.AfterKey, value);
            }
        }

        private void OnBeforeLabelEditing(BeforeLabelEditingEventArgs e)
        {
            RaiseEvent(LabelEditEvents.BeforeKey, e);
        }

        private void OnAfterLabelEditing(AfterLabelEditingEventArgs e)
        {
            RaiseEvent(LabelEditEvents.AfterKey, e);
        }

        #region ListViewColumnWidthChanged

        public event EventHandler<ListViewColumnEventArgs> ListViewColumnWidthChanged
        {
            add { AddEventHandler(ListViewColumnWidthChangedKey, value); }
            remove { RemoveEventHandler(ListViewColumnWidthChangedKey, value); }
        }

        private void OnListViewColumnWidthChanged(ListViewColumn column)
        {
            // The event carries the column's current position; a column no longer found in the
            // collection raises nothing.
            var index = columns.IndexOf(column);
            if (0 <= index && index < columns.Count)
            {
                OnListViewColumnWidthChanged(new ListViewColumnEventArgs(index, column));
            }
        }

        private void OnListViewColumnWidthChanged(ListViewColumnEventArgs e)
        {
            RaiseEvent(ListViewColumnWidthChangedKey, e);
        }

        #endregion ListViewColumnWidthChanged

        #region ListViewColumnOrderChanged

        public event EventHandler<ListViewColumnEventArgs> ListViewColumnOrderChanged
        {
            add { AddEventHandler(ListViewColumnOrderChangedKey, value); }
            remove { RemoveEventHandler(ListViewColumnOrderChangedKey, value); }
        }

        private void OnListViewColumnOrderChanged(ListViewColumnEventArgs e)
        {
            RaiseEvent(ListViewColumnOrderChangedKey, e);
        }

        #endregion ListViewColumnOrderChanged

        #region ListViewMouseMove

        public event EventHandler<ListViewMouseMoveEventArgs> ListViewMouseMove
        {
            add
            {
                AddEventHandler(ListViewMouseMoveKey, value);
            }
            remove
            {
                RemoveEventHandler(ListViewMouseMoveKey, value);
            }
        }

        private void RaiseListViewMouseMove(MouseEventArgs e, IWin32Window sender, bool leave)
        {
            // Leaving the header reports no row, no column, no cell area and the current cursor
            // position in this control's client coordinates.
            if (leave)
            {
                OnListViewMouseMove(
                    new ListViewMouseMoveEventArgs(false, -1, -1, null, ListViewCellArea.NoWhere, PointToClient(Control.MousePosition), Control.MouseButtons));
            }
            else
            {
                var clientPoint = e.Location;
                // The point is mapped with NativeMethods.MapPoint from the sender to this control;
                // the column lookup uses the mapped point, while the row lookup uses the
                // sender-local point.
                var screenPoint = NativeMethods.MapPoint(sender, this, clientPoint);
                var isHeader = Equals(sender, header);

                int index;
                // Movements over the header never hit a row; over the pane a miss gives -1.
                index = isHeader ? -1 : (itemsView.TryGetItemFromPoint(clientPoint, out index) ? index : -1);
                int column;
                // The column is looked up even over the header, so header moves report the column
                // under the pointer.
                column = itemsView.TryGetColumnFromPoint(screenPoint, out column) ? column : -1;
                var cellArea = isHeader ? ListViewCellArea.NoWhere : itemsView.GetCellArea(clientPoint);
                // The row object is read only when a row was hit, so index -1 never indexes the
                // store.
                OnListViewMouseMove(
                    new ListViewMouseMoveEventArgs(isHeader, column, index, index == -1 ? null : store[index].Obj, cellArea, screenPoint, e.Button));
            }
        }

        private void OnListViewMouseMove(ListViewMouseMoveEventArgs e)
        {
            RaiseEvent(ListViewMouseMoveKey, e);
        }

        #endregion ListViewMouseMove

        #endregion Public Events

        #region Protected Methods

        protected override bool CanTranslateAccelerator(IKeyboardConsumer keyboardConsumer)
        {
            // Accelerators are not translated while the label editor is open, so its keystrokes
            // reach the editor.
            return base.CanTranslateAccelerator(keyboardConsumer) && !LabelEditing;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Layout requests that arrive before the constructor has assigned layoutEngine are
            // skipped.
            if (layoutEngine != null)
            {
                base.OnLayout(levent);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // After a resize the pane's content width is set again from the header and the view
            // repaints.
            UpdateContentWidth();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus goes straight on to the items pane, which draws focus-dependent selection and
            // handles keys.
            itemsView.Focus();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            var font = Font;
            // While FontChanging is set the new font is stored as an override, and ApplyAppearance
            // then prefers it over the appearance font.
            if (FontChanging)
            {
                PropertyStore.OverrideProperty(propertyStore, AppearanceKey.Font, font);
            }
            // Dropped so the next EmSizeConverter read builds a converter for the new font size.
            emSizeConverter = null;

            // Both children get the font explicitly, so header height, row height and the
            // autoscroll step are recalculated.
            header.ApplyFont(font);
            itemsView.ApplyFont(font);

            base.OnFontChanged(e);
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            // The pane forwards its padding to the scroll view in its own OnPaddingChanged.
            itemsView.Padding = Padding;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the background is painted here; header and rows paint in their own controls.
            DrawBackground(e.Graphics, e.ClipRectangle);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // The two non-client messages reserve and paint a border around the client area; every
            // other message goes to the base control.
            switch (m.Msg)
            {
                case WindowMessage.NcCalcSize:
                    OnNcCalcSize(ref m);
                    break;
                case WindowMessage.NcPaint:
                    OnNcPaint(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        #region Overrides of ListItemsControl

        protected override void InsertListItem(int index, ListItem item)
        {
            // Grows the scroll content by one row and repaints from the inserted row down; the
            // selection ranges are left unchanged.
            itemsView.ProcessInsertListItem(index);
        }

        protected override void RemoveListItem(int index, ListItem item)
        {
            // When the removed index is selected it is dropped and later selected indices shift
            // down by one; the pane then clears hot, active and anchor rows at that index and
            // shrinks the content.
            store.RemoveFromSelection(index);
            itemsView.ProcessRemoveListItem(index);
        }

        protected override void SetListItem(int index, ListItem old, ListItem @new)
        {
            var oldItem = (ListViewItem)old;
            var newItem = (ListViewItem)@new;

            // The replacement takes over the old item's state flags so hot and active painting
            // carries over; SelectedItemsChanged is raised when the new object is found in the
            // selection, since the selected objects changed.
            newItem.AssignState(oldItem.State);
            itemsView.ProcessSetListItem(index);
            if (SelectedItems.Contains(newItem.Obj))
            {
                OnSelectionItemsChanged(EventArgs.Empty);
            }
        }

        protected override void MoveListItem(int oldIndex, int newIndex, ListItem item)
        {
            // Both rows repaint; when the old index was selected, the selection flag moves to the
            // new index.
            itemsView.InvalidateItems(oldIndex, oldIndex);
            itemsView.InvalidateItems(newIndex, newIndex);

            if (store.RemoveFromSelection(oldIndex))
            {
                store.AddToSelection(newIndex);
            }
        }

        protected override void ResetListItems(ListItem[] arr)
        {
            // Resets requested by the base class also scroll back to the top.
            ResetListItems(arr, true);
        }

        protected override ListItem CreateListItemCore(object item, CreateListItemParams p)
        {
            // Every row is a ListViewItem; SetListItem and ItemsProvider cast to that type.
            return store.CreateListViewItem(item);
        }

        protected override void AddChild(object child)
        {
            // Columns given as children go to the column collection; any other child goes to the
            // base implementation.
            if (child is ListViewColumn column)
            {
                AddChild(column);
                return;
            }
            base.AddChild(child);
        }

        #endregion Overrides of ListItemsControl

        protected override Size CalculateLayoutSize()
        {
            // With the defaults this gives 300 by 100.
            return new Size(DesiredWidth, DesiredHeight);
        }

        #endregion Protected Methods

        #region Private Properties

        private ListViewColumnCollection ColumnsCore
        {
            get
            {
                return columns;
            }
        }

        private Range ViewRange
        {
            get
            {
                // Rows overlapping the pane, including partly visible ones; used to limit repaints
                // to visible rows.
                return itemsView.GetViewRange(false);
            }
        }

        private int? ActiveIndex
        {
            get
            {
                return itemsView.ActiveIndex;
            }
            set
            {
                // Setting the pane's ActiveIndex also scrolls the row into view, even when the
                // value is unchanged.
                itemsView.ActiveIndex = value;
            }
        }

        private IEmSizeConverter EmSizeConverter
        {
            get
            {
                // Built on first use from the font size in points and cached until the font
                // changes.
                return emSizeConverter ?? (emSizeConverter = new EmSizeConverterImpl(Font.SizeInPoints));
            }
        }

        private int ItemHeight
        {
            get
            {
                return itemsView.ItemHeight;
            }
        }

        private IListViewRenderer CurrentRenderer
        {
            get
            {
                // Falls back to the shared WindowsListViewRenderer.Current when no renderer was
                // assigned.
                return Renderer ?? WindowsListViewRenderer.Current;
            }
        }

        #endregion Private Properties

        #region Private Methods

        private bool TranslateMessageToFilter(ref Message msg)
        {
            // Lets the header forward keys to an open filter drop-down; called from the pane's
            // PreProcessMessage.
            return header.TranslateMessageToFilter(ref msg);
        }

        private void ResetListItems(ListItem[] arr, bool resetScroll)
        {
            // Resets can be requested off the UI thread; they are marshalled with Invoke before
            // touching the store or the pane.
            if (InvokeRequired)
            {
                Invoke(new Action<ListItem[], bool>(ResetListItems), arr, resetScroll);
                return;
            }

            // The store clears selection and checks and reloads checks from the state provider;
            // the pane then optionally scrolls to the top, clears hot, active and anchor rows and
            // recomputes the content size.
            store.Reset();
            itemsView.ProcessResetListItems(resetScroll);
        }

        private void OnNcCalcSize(ref Message m)
        {
            // The default calculation runs first; Tools.NcBorderCalcSize then shrinks the client
            // rectangle to leave the border that OnNcPaint draws.
            base.WndProc(ref m);
            Tools.NcBorderCalcSize(ref m);
        }

        private void OnNcPaint(ref Message m)
        {
            // Without Win32 there is no window DC and no border was reserved (Tools.NcBorderCalcSize).
            if (!NativeMethods.HasWin32Api)
                return;

            Region region = null;
            // A WParam equal to NativeMethods.True means the whole frame; any other value is an
            // update region handle, wrapped so its bounds can serve as the clip.
            if (m.WParam != NativeMethods.True)
            {
                region = Region.FromHrgn(m.WParam);
            }

            // The window rectangle is in screen coordinates; bounds is the same size placed at the
            // origin, so drawing is window-relative.
            var windowRect = NativeMethods.GetWindowRect(this);
            var bounds = new Rectangle(Point.Empty, windowRect.Size);
            var deviceContext = NativeMethods.GetDeviceContext(this);
            try
            {
                using (var graphics = Graphics.FromHdc(deviceContext.DangerousGetHandle()))
                {
                    var clip = bounds;
                    if (region == null)
                    {
                        graphics.SetClip(bounds);
                    }
                    else
                    {
                        // The region is in screen coordinates, so it is shifted by the window
                        // origin and clipped to the window; for example region bounds
                        // (110,210,50,20) with the window at (100,200) give (10,10,50,20).
                        clip = Rectangle.Ceiling(region.GetBounds(graphics));
                        clip.Offset(-windowRect.X, -windowRect.Y);
                        clip = Rectangle.Intersect(clip, bounds);
                        graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
                    }

                    var client = bounds;
                    // Excluding the client area limits drawing to the border strip, leaving rows
                    // and header untouched.
                    BorderHelper.Exclude(ref client);
                    graphics.ExcludeClip(client);

                    CurrentRenderer.RenderBackground(new DrawingContext(graphics, bounds, clip));
                }
            }
            finally
            {
                // The device context is released and the region disposed even when rendering
                // throws.
                deviceContext.Release(this);
                if (region != null)
                {
                    region.Dispose();
                }
            }
        }

        private void UpdateContentWidth()
        {
            // Skips calls that arrive before itemsView is assigned.
            if (itemsView != null)
            {
                // Rows are as wide as the sum of column widths, so horizontal scrolling reaches
                // the last column.
                itemsView.ContentWidth = header.DesiredWidth;
                itemsView.InvalidateView();
            }
        }

        private void SetColumnIndex(int index, ListViewColumn column)
        {
            // Called by the header when a reorder drag ends: the collection records the new
            // position, rows repaint with the new column order and ListViewColumnOrderChanged is
            // raised.
            columns.SetColumnIndex(index, column);
            itemsView.InvalidateView();
            OnListViewColumnOrderChanged(new ListViewColumnEventArgs(index, column));
        }

        private void UpdateHeaderOffset()
        {
            // The header shifts left by the horizontal scroll position so columns line up with the
            // cells; scrolled 40 pixels, the offset becomes -40.
            header.AssignOffset(-itemsView.HorizontalOffset);
        }

        private void DrawBackground(Graphics graphics, Rectangle clip)
        {
            var bounds = ClientRectangle;
            // The same background call as OnNcPaint, with the client rectangle inflated by
            // BorderHelper; the header and the pane also call this to fill their backgrounds.
            BorderHelper.Inflate(ref bounds);
            CurrentRenderer.RenderBackground(new DrawingContext(graphics, bounds, clip));
        }

        private void InvalidateItems(Range range)
        {
            // Ranges that fail IsValid are skipped before being turned into row bounds.
            if (range.IsValid)
            {
                itemsView.InvalidateItems(range.From, range.To);
            }
        }

        private void ApplyAppearance()
        {
            // The font override recorded by OnFontChanged wins; otherwise the appearance
            // provider's font is used.
            var appearance = AppearanceProvider.GetAppearance(this);
            var font = propertyStore.GetProperty<Font>(AppearanceKey.Font, appearance.Font);

            // Layout size updates are suspended while the font is applied and flushed once by
            // UnlockUpdateLayoutSize(true); the property store is locked during the same span, and
            // both are restored even if UpdateFont throws.
            LockUpdateLayoutSize();
            try
            {
                propertyStore.Lock();
                try
                {
                    UpdateFont(font);
                }
                finally
                {
                    propertyStore.Unlock();
                }
            }
            finally
            {
                UnlockUpdateLayoutSize(true);
            }
        }

        #endregion Private Methods

        #region Implicit Implementation

        void IAppearancable.Apply()
        {
            ApplyAppearance();
        }

        void IListViewColumnCollectionOwner.BeginUpdate()
        {
            // Starts a column batch: header layout is deferred until EndUpdate, which lays out
            // once and recalculates the row height.
            header.LockChanged();
        }

        void IListViewColumnCollectionOwner.EndUpdate()
        {
            header.UnlockChanged();
            itemsView.ResetItemHeight(true);
        }

        void IListViewColumnCollectionOwner.NotifyAdded(ListViewColumn column)
        {
            // A new column first receives the converter for the current font, then gets a header
            // item, and row height is recalculated because its renderer can ask for taller rows.
            column.AssignEmSizeConverter(EmSizeConverter);
            header.AddItem(column);
            itemsView.ResetItemHeight(true);
        }

        void IListViewColumnCollectionOwner.NotifyRemoved(ListViewColumn column)
        {
            // The header item is unlinked and its column events detached before the row height is
            // recalculated.
            header.RemoveItem(column);
            itemsView.ResetItemHeight(true);
        }

        void IListViewColumnCollectionOwner.NotifyCleared()
        {
            header.ClearItems();
            itemsView.ResetItemHeight(true);
        }

        #endregion Implicit Implementation

        #region Events

        /// <summary>
        /// Keys identifying handler lists in the base event storage; the strings are labels only.
        /// </summary>
        private static readonly EventKey SelectedItemsChangedKey = new EventKey("SelectedItemsChanged");
        private static readonly EventKey CheckedItemsChangedKey = new EventKey("CheckedItemsChanged");
        private static readonly EventKey ListViewItemClickKey = new EventKey("ListViewItemClick");
        private static readonly EventKey ListViewItemDoubleClickKey = new EventKey("ListViewItemDoubleClick");
        private static readonly EventKey ListViewColumnWidthChangedKey = new EventKey("ListViewColumnWidthChanged");
        private static readonly EventKey ListViewColumnOrderChangedKey = new EventKey("ListViewColumnOrderChanged");
        private static readonly EventKey ListViewMouseMoveKey = new EventKey("ListViewMouseMove");

        #endregion Events

        #region ItemsStore

        /// <summary>
        /// Keeps selection and check state as index ranges and hides whether rows come from
        /// ListItems or from a virtual data provider. Selected and checked share the ItemCollection
        /// type, each reporting changes through its own callback to the owner. The indexer writes
        /// active, selection and check flags onto the provider's item every time a row is read, so
        /// stored items never have to be kept in step with the ranges.
        /// </summary>
        private class ItemsStore
        {
            #region Constants and Fields

            /// <summary>
            /// Tokens tell selected and checked requests apart in the virtual provider, where a new
            /// request aborts an older one with the same token.
            /// </summary>
            private static readonly object SelectedToken = new NamedObject("selected");
            private static readonly object CheckedToken = new NamedObject("checked");

            #endregion Constants and Fields

            #region Constructors and Destructors

            public ItemsStore(ListView owner)
            {
                this.owner = owner;
                accessor = new ObjectAccessor();
                selected = new ItemCollection(this, NotifySelectionChanged, SelectedToken);
                @checked = new ItemCollection(this, NotifyCheckedChanged, CheckedToken);
                // Row source for non-virtual mode, reading the owner's ListItems.
                defaultProvider = new ItemsProvider(owner.ListItems);
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets the accessor.
            /// </summary>
            /// <value>The accessor.</value>
            public ObjectAccessor Accessor
            {
                get
                {
                    return accessor;
                }
            }

            /// <summary>
            /// Gets or sets the items data provider.
            /// </summary>
            /// <value>The items data provider.</value>
            public IItemsDataProvider ItemsDataProvider
            {
                get
                {
                    return itemsDataProvider;
                }
                set
                {
                    // Assigning the same provider does nothing, so no reset happens.
                    if (Equals(itemsDataProvider, value))
                    {
                        return;
                    }

                    itemsDataProvider = value;
                    // A new virtual provider is built for each change, and null returns to
                    // ListItems; both paths reset the rows and scroll to the top.
                    virtualProvider = value == null ? null : new VirtualItemsProvider(value, this);

                    Reset(true);
                }
            }

            /// <summary>
            /// Gets the selected.
            /// </summary>
            /// <value>The selected.</value>
            public ICollection<object> Selected
            {
                get
                {
                    return selected;
                }
            }

            /// <summary>
            /// Gets or sets the item state provider.
            /// </summary>
            /// <value>The item state provider.</value>
            [BindingMode(BindingMode.OneWayToSource)]
            [UpdateMode(UpdateMode.OnPropertyChanged)]
            public IItemStateProvider ItemStateProvider
            {
                get
                {
                    return itemStateProvider;
                }
                set
                {
                    if (Equals(itemStateProvider, value))
                    {
                        return;
                    }

                    // Stops observing the old provider before replacing it, pulls the new
                    // provider's items into Checked, then observes the new one.
                    WireEvents(false);

                    itemStateProvider = value;
                    SyncItemCheckState(false);

                    WireEvents(true);
                }
            }

            /// <summary>
            /// Gets the checked.
            /// </summary>
            /// <value>The checked.</value>
            public ICollection<object> Checked
            {
                get
                {
                    return @checked;
                }
            }

            /// <summary>
            /// Gets the count.
            /// </summary>
            /// <value>The count.</value>
            public int Count
            {
                get
                {
                    // Row count of whichever source DataProvider currently returns.
                    return DataProvider.Count;
                }
            }

            /// <summary>
            /// Gets the <see cref="ListViewItem"/> at the specified index.
            /// </summary>
            public ListViewItem this[int index]
            {
                get
                {
                    // The provider's item is updated in place: Active from the pane's active row,
                    // Selected and CheckState from the ranges. With selection [2..4] and active
                    // row 3, row 3 reads Active and Selected and row 5 reads neither.
                    var result = DataProvider.GetListViewItem(index);
                    result.ChangeState(ListViewItemState.Active, owner.ActiveIndex == index);
                    result.ChangeState(ListViewItemState.Selected, selected.Contains(index));
                    result.CheckState = @checked.Contains(index) ? ThreeState.Yes : ThreeState.No;
                    return result;
                }
            }

            public bool IsVirtualMode
            {
                get
                {
                    // Virtual mode depends on itemsDataProvider, not on virtualProvider.
                    return itemsDataProvider != null;
                }
            }

            #endregion Public Properties

            #region Properties

            private IItemsProvider DataProvider
            {
                get
                {
                    // The virtual provider, when present, takes precedence over ListItems.
                    return virtualProvider ?? defaultProvider;
                }
            }

            private int ItemHeight
            {
                get
                {
                    return owner.ItemHeight;
                }
            }

            public IEnumerable<int> SelectionIndices
            {
                get
                {
                    return selected.Indices;
                }
            }

            private Range ViewRange
            {
                get
                {
                    return owner.ViewRange;
                }
            }

            #endregion Properties

            #region Public Methods

            public void Reset()
            {
                // Each Clear raises its change notification only if the set was non-empty; checks
                // are then reloaded from the state provider, if one is set.
                selected.Clear();
                @checked.Clear();
                SyncItemCheckState(false);
            }

            public void ClearSelection()
            {
                selected.Clear();
            }

            public ListViewItem CreateListViewItem(object item)
            {
                // Every row shares the store's accessor for reading column values.
                return new ListViewItem(item, accessor, owner);
            }

            public ListViewItemState GetItemState(int index)
            {
                return DataProvider.GetListViewItemState(index);
            }

            public bool SetItemState(int index, ListViewItemState state, bool include)
            {
                return DataProvider.SetItemState(index, state, include);
            }

            public bool MouseVisible(int index)
            {
                return DataProvider.MouseVisible(index);
            }

            public void SwitchCheckState(int index)
            {
                // Toggles one index in the checked set; the collection raises CheckedItemsChanged
                // either way.
                if (@checked.Contains(index))
                {
                    @checked.Remove(new Range(index));
                }
                else
                {
                    @checked.Add(new Range(index), false);
                }
            }

            public void AddToSelection(int index, bool clear = false)
            {
                AddToSelection(new Range(index), clear);
            }

            public void AddToSelection(Range range, bool clear = false)
            {
                // With clear the old selection is dropped first; a single notification covers both
                // steps.
                selected.Add(range, clear);
            }

            public void AddToChecked(int index, bool clear = false)
            {
                AddToChecked(new Range(index), clear);
            }

            public void AddToChecked(Range range, bool clear = false)
            {
                @checked.Add(range, clear);
            }

            public bool RemoveFromSelection(int index)
            {
                // Used when a row is deleted: the index is dropped and later selected indices
                // shift down by one.
                return selected.RemoveAndCoerce(new Range(index));
            }

            public bool RemoveFromSelection(Range range)
            {
                // Removes indices without shifting the others.
                return selected.Remove(range);
            }

            public bool RemoveFromChecked(int index)
            {
                return RemoveFromChecked(new Range(index));
            }

            public bool RemoveFromChecked(Range range)
            {
                return @checked.Remove(range);
            }

            public bool ContainsInSelection(int index)
            {
                return selected.Contains(index);
            }

            public bool ContainsInSelection(Range range)
            {
                return selected.Contains(range);
            }

            public bool ContainsInChecked(int index)
            {
                return @checked.Contains(index);
            }

            public bool ContainsInChecked(Range range)
            {
                return @checked.Contains(range);
            }

            public void AddSelectionToChecked()
            {
                // Merges the selection into the checks, keeping existing checks.
                @checked.Add(selected, false);
            }

            public bool RemoveSelectionFromChecked()
            {
                return @checked.Remove(selected);
            }

            public void SelectedItemsToChecked()
            {
                // Replaces the checks with a copy of the selection.
                @checked.Add(selected, true);
            }

            public void CheckedItemsToSelected()
            {
                selected.Add(@checked, true);
            }

            public void NotifyItemHeightChanged()
            {
                // Only the virtual provider reacts, by rebuilding frames for the new row height.
                DataProvider.NotifyItemHeightChanged();
            }

            #endregion Public Methods

            #region Private Methods

            private bool Find(object obj, out int index)
            {
                // Accepted only inside [0, Count); the virtual provider's IndexOf returns -1, so
                // object lookups find nothing in virtual mode.
                index = DataProvider.IndexOf(obj);
                return 0 <= index && index < Count;
            }

            #endregion Private Methods

            #region Internal Methods

            private void InvalidateItems(Range range)
            {
                if (range.IsValid)
                {
                    owner.InvalidateItems(range);
                }
            }

            private void NotifySelectionChanged()
            {
                owner.OnSelectionItemsChanged(EventArgs.Empty);
            }

            private void NotifyCheckedChanged()
            {
                // Pushes the checks to the state provider unless the change came from syncing with
                // it, then raises CheckedItemsChanged in every case.
                if (ItemStateProvider != null && !lockStateChanged)
                {
                    SyncItemCheckState(true);
                }
                owner.OnCheckedItemsChanged(EventArgs.Empty);
            }

            private void ShowProgress(bool lockScroll)
            {
                owner.ShowProgress(lockScroll);
            }

            private void HideProgress(bool unlockScroll, Predicate<int?> shouldScroll)
            {
                // Marshalled to the UI thread; after hiding, shouldScroll decides from the active
                // row whether to scroll it into view.
                if (owner.InvokeRequired)
                {
                    owner.Invoke(new Action<bool, Predicate<int?>>(HideProgress), unlockScroll, shouldScroll);
                }
                else
                {
                    owner.HideProgress(unlockScroll);
                    if (shouldScroll(owner.ActiveIndex))
                    {
                        owner.EnsureVisible();
                    }
                }
            }

            private void Reset(bool resetScroll)
            {
                // The array argument is null; the owner's ResetListItems resets the store and the
                // pane without using it.
                owner.ResetListItems(null, resetScroll);
            }

            private void WireEvents(bool wire)
            {
                // Only state providers implementing IObservableEnumerable are followed; others are
                // read only on assignment and on Reset.
                var observable = itemStateProvider as IObservableEnumerable;
                if (observable != null)
                {
                    if (wire)
                    {
                        observable.Changed += CheckedObservableOnChanged;
                    }
                    else
                    {
                        observable.Changed -= CheckedObservableOnChanged;
                    }
                }
            }

            private void SyncItemCheckState(bool toSource)
            {
                var checkStateProvider = ItemStateProvider;
                // lockStateChanged blocks re-entry: clearing or adding checks below raises
                // NotifyCheckedChanged, which would otherwise call back into this method in the
                // other direction.
                if (checkStateProvider != null && !lockStateChanged)
                {
                    lockStateChanged = true;
                    try
                    {
                        if (toSource)
                        {
                            // Towards the source, the provider's contents are replaced by the
                            // checked objects; in virtual mode enumerating Checked can yield
                            // nothing until those objects have loaded.
                            checkStateProvider.Clear();

                            foreach (var item in Checked)
                            {
                                checkStateProvider.Add(item);
                            }
                        }
                        else
                        {
                            // From the source, the checks are replaced by the rows holding the
                            // provider's items; items not found among the rows are skipped.
                            var provider = DataProvider;

                            Checked.Clear();
                            foreach (var item in checkStateProvider)
                            {
                                var index = provider.IndexOf(item);
                                if (0 <= index && index < provider.Count)
                                {
                                    AddToChecked(index);
                                }
                            }
                        }
                    }
                    finally
                    {
                        lockStateChanged = false;
                    }
                }
            }

            private void CheckedObservableOnChanged(object sender, ObservableEnumerableChangedEventArgs e)
            {
                // Insert and Remove use the event's indices directly as row indices; Reset resyncs
                // everything and other change types are ignored.
                switch (e.ChangedType)
                {
                    case ObservableEnumerableChangedType.Insert:
                        AddToChecked(e.NewIndex);
                        break;
                    case ObservableEnumerableChangedType.Remove:
                        RemoveFromChecked(e.OldIndex);
                        break;
                    case ObservableEnumerableChangedType.Reset:
                        SyncItemCheckState(false);
                        break;
                }
            }

            private void CreateObjectEnumerator(Node indices, Action<IEnumerable<int>, IEnumerable<object>> completed, object token)
            {
                // Completion runs at once for ListItems and can come later for the virtual
                // provider.
                DataProvider.CreateObjectEnumerator(indices, completed, token);
            }

            #endregion Internal Methods

            #region ItemCollection

            /// <summary>
            /// Object collection backed by a Node range list of row indices. Count and
            /// Contains(int) work on indices, while enumeration resolves indices to objects through
            /// the provider and caches them in loaded until the indices change. Adding, removing or
            /// testing an object first looks up its row and does nothing when the row is not found.
            /// </summary>
            private class ItemCollection : ICollection<object>
            {
                #region Constants and Fields

                private static readonly int[] EmptyArray = new int[0];
                private readonly ItemsStore store;
                private readonly Action notifyChanged;
                private readonly object token;
                /// <summary>
                /// Head of the index range list; null means the collection is empty.
                /// </summary>
                private Node node;
                /// <summary>
                /// Objects for the current indices; set to null by every index change and filled by
                /// CreateEnumeratorCompleted.
                /// </summary>
                private IEnumerable<object> loaded;
                /// <summary>
                /// True while GetEnumerator starts a load, so a completion that runs at once fills
                /// loaded without raising a change notification.
                /// </summary>
                private bool lockChanged;

                #endregion Constants and Fields

                #region Constructors and Destructors

                public ItemCollection(ItemsStore store, Action notifyChanged, object token)
                {
                    this.store = store;
                    this.notifyChanged = notifyChanged;
                    this.token = token;
                }

                #endregion Constructors and Destructors

                #region Public Properties

                public IEnumerable<int> Indices
                {
                    get
                    {
                        // A clone, so callers keep a snapshot unaffected by later edits.
                        return node == null ? (IEnumerable<int>)EmptyArray : (Node)node.Clone();
                    }
                }

                #endregion

                #region Public Methods and Operators

                public void Add(Range range, bool clear)
                {
                    // Already exactly this one range: nothing happens, even when clear is
                    // requested, so clicking an already solely selected row raises no event.
                    if (Node.Compare(node, range))
                    {
                        return;
                    }

                    var changed = false;
                    if (clear)
                    {
                        changed = ClearImpl();
                    }

                    // The merge is skipped when one stored range already covers the new range;
                    // only the part of the range inside the view repaints.
                    if (!Node.Contains(node, range))
                    {
                        node = Node.Combine(node, range);
                        store.InvalidateItems(Range.Intersect(range, store.ViewRange));
                        changed = true;
                    }

                    if (changed)
                    {
                        RaiseChangedEvent();
                    }
                }

                public void Add(ItemCollection items, bool clear)
                {
                    if (items == null)
                    {
                        throw new ArgumentNullException("items");
                    }

                    var node = items.node;

                    // resets
                    if (clear)
                    {
                        // Replacing adopts a copy, so the two collections never share nodes.
                        AssignNode(node == null ? null : (Node)node.Clone());
                        return;
                    }

                    // combines
                    while (node != null)
                    {
                        // Merging goes range by range; each Add that changes something raises its
                        // own notification.
                        Add(node.Range, false);
                        node = Node.Next(node);
                    }
                }

                public bool Remove(Range range)
                {
                    return RemoveCore(range, false);
                }

                public bool RemoveAndCoerce(Range range)
                {
                    return RemoveCore(range, true);
                }

                private bool RemoveCore(Range range, bool coerce)
                {
                    if (Node.IntersectsWith(node, range))
                    {
                        node = Node.Remove(node, range);
                        // When rows are removed, indices after the removed span are shifted down,
                        // so the items below keep their state.
                        if (coerce)
                        {
                            // For example selection [1..4] with row 3 removed: Remove gives
                            // [1..2],[4..4] and CoerceIndices(3, 1) gives [1..2],[3..3].
                            node = Node.CoerceIndices(node, range.From, range.To - range.From + 1);
                        }
                        // Only the visible part of the removed range repaints; rows moved by the
                        // shift repaint through the pane's own removal handling.
                        store.InvalidateItems(Range.Intersect(range, store.ViewRange));
                        RaiseChangedEvent();
                        return true;
                    }
                    return false;
                }

                public bool Remove(ItemCollection items)
                {
                    if (items == null)
                    {
                        throw new ArgumentNullException("items");
                    }

                    var result = false;
                    var node = items.node;
                    while (node != null)
                    {
                        // True when any of the given ranges removed something.
                        result |= Remove(node.Range);
                        node = Node.Next(node);
                    }
                    return result;
                }

                public bool Contains(int index)
                {
                    // True only when one stored range covers the index.
                    return Node.Contains(node, new Range(index));
                }

                public bool Contains(Range range)
                {
                    // True when any index in the range is stored, not only when all of them are.
                    return Node.IntersectsWith(node, range);
                }

                #endregion Public Methods and Operators

                #region Private Properties

                private bool ClearImpl()
                {
                    // The list is cleared before the rows repaint, so repainted rows read as
                    // unselected.
                    if (Node.Count(node) > 0)
                    {
                        var temp = node;
                        node = null;
                        Node.InvokeIfIntersect(temp, store.ViewRange, store.InvalidateItems);
                        return true;
                    }
                    return false;
                }

                private void RaiseChangedEvent(bool resetLoaded = true)
                {
                    // resetLoaded is false only when loaded has just been filled and must be kept.
                    if (resetLoaded)
                    {
                        loaded = null;
                    }
                    notifyChanged();
                }

                private void CreateEnumeratorCompleted(IEnumerable<int> indices, IEnumerable<object> e)
                {
                    // A completion is accepted only if its indices still equal the current ones,
                    // so results for an older selection are dropped; outside GetEnumerator the
                    // owner is notified so listeners can enumerate the loaded objects.
                    var node = indices as Node;
                    if (Node.Compare(this.node, node))
                    {
                        loaded = e;
                        if (!lockChanged)
                        {
                            RaiseChangedEvent(false);
                        }
                    }
                }

                #endregion Private Properties

                #region Private Methods

                private void AssignNode(Node value)
                {
                    // Equal lists do nothing; otherwise visible rows of both the old and the new
                    // list repaint before the single notification.
                    if (Node.Compare(node, value))
                    {
                        return;
                    }

                    var temp = node;
                    node = value;

                    var viewRange = store.ViewRange;
                    Invalidate(temp, viewRange);
                    Invalidate(node, viewRange);

                    RaiseChangedEvent();
                }

                private void Invalidate(Node n, Range viewRange)
                {
                    while (n != null)
                    {
                        var range = Range.Intersect(n.Range, viewRange);
                        store.InvalidateItems(range);
                        n = Node.Next(n);
                    }
                }

                #endregion Private Methods

                #region Implicit Interface

                public void Add(object item)
                {
                    int index;
                    // Objects without a row are ignored; in virtual mode this covers every object.
                    if (store.Find(item, out index))
                    {
                        Add(new Range(index), false);
                    }
                }

                public void Clear()
                {
                    if (ClearImpl())
                    {
                        RaiseChangedEvent();
                    }
                }

                public bool Contains(object item)
                {
                    int index;
                    return store.Find(item, out index) && Contains(index);
                }

                public void CopyTo(object[] array, int arrayIndex)
                {
                    // Copies what enumeration yields, which can be fewer than Count while objects
                    // are still loading.
                    foreach (var item in this)
                    {
                        array[arrayIndex++] = item;
                    }
                }

                public int Count
                {
                    get
                    {
                        // Counts indices, not loaded objects; [1..3],[7..7] gives 4.
                        return Node.Count(node);
                    }
                }

                public bool IsReadOnly
                {
                    get
                    {
                        return false;
                    }
                }

                public bool Remove(object item)
                {
                    int index;
                    return store.Find(item, out index) && Remove(new Range(index));
                }

                public IEnumerator<object> GetEnumerator()
                {
                    // The first enumeration after a change asks the provider for the objects of a
                    // snapshot of the indices. With ListItems the callback runs at once and loaded
                    // is ready below; the virtual provider can complete later.
                    if (loaded == null)
                    {
                        lockChanged = true;
                        try
                        {
                            store.CreateObjectEnumerator(node == null ? null : (Node)node.Clone(), CreateEnumeratorCompleted, token);
                        }
                        finally
                        {
                            lockChanged = false;
                        }
                    }

                    // Until the objects are loaded an empty enumerator is returned.
                    return loaded == null ? default(EmptyEnumerator<object>) : loaded.GetEnumerator();
                }

                IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                #endregion Implicit Interface
            }

            #endregion ItemCollection

            #region ItemsProvider

            /// <summary>
            /// Non-virtual row source over the owner's ListItems; each entry is cast to
            /// ListViewItem and state changes write to that item.
            /// </summary>
            private class ItemsProvider : IItemsProvider
            {
                private readonly IListItemCollection items;

                public ItemsProvider(IListItemCollection items)
                {
                    this.items = items;
                }

                private ListViewItem GetListViewItemImpl(int index)
                {
                    return (ListViewItem)items[index];
                }

                #region Implicit Implementation

                int IItemsProvider.Count
                {
                    get
                    {
                        return items.Count;
                    }
                }

                int IItemsProvider.IndexOf(object obj)
                {
                    ListItem listItem;
                    // Finds the ListItem wrapping the object, then its position; -1 when the
                    // object is not present.
                    return items.Find(obj, out listItem) ? items.IndexOf(listItem) : -1;
                }

                bool IItemsProvider.MouseVisible(int index)
                {
                    return ((ListViewItem)items[index]).MouseVisible;
                }

                ListViewItem IItemsProvider.GetListViewItem(int index)
                {
                    return GetListViewItemImpl(index);
                }

                ListViewItemState IItemsProvider.GetListViewItemState(int index)
                {
                    return ((ListViewItem)items[index]).State;
                }

                bool IItemsProvider.SetItemState(int index, ListViewItemState state, bool include)
                {
                    return ((ListViewItem)items[index]).ChangeState(state, include);
                }

                /// <summary>
                /// No frames exist to resize here.
                /// </summary>
                void IItemsProvider.NotifyItemHeightChanged()
                {
                }

                void IItemsProvider.CreateObjectEnumerator(Node indices, Action<Node, IEnumerable<object>> completed, object token)
                {
                    // Completes at once with a lazy view over the index list; null indices give an
                    // empty enumeration.
                    completed(indices, new EnumerableImpl(items, indices));
                }

                #endregion Implicit Implementation

                #region IndicesEnumerable

                /// <summary>
                /// Reads items at enumeration time, so objects reflect ListItems as it is then, not
                /// when the selection changed.
                /// </summary>
                private class EnumerableImpl : IEnumerable<object>
                {
                    private readonly IListItemCollection items;
                    private readonly Node indices;

                    public EnumerableImpl(IListItemCollection items, Node indices)
                    {
                        this.items = items;
                        this.indices = indices;
                    }

                    public IEnumerator<object> GetEnumerator()
                    {
                        var itemsCopy = items;
                        // Each step of the index enumerator is resolved to the row object through
                        // items.
                        var provider = indices == null ? default(EmptyEnumerator<int>) : indices.GetEnumerator();
                        return new EnumeratorImpl(itemsCopy, provider);
                    }

                    IEnumerator IEnumerable.GetEnumerator()
                    {
                        return GetEnumerator();
                    }

                    #region Implicit Implementation

                    private struct EnumeratorImpl : IEnumerator<object>
                    {
                        private readonly IListItemCollection items;
                        private IEnumerator<int> enumerator;

                        public EnumeratorImpl(IListItemCollection items, IEnumerator<int> enumerator)
                        {
                            this.items = items;
                            this.enumerator = enumerator;
                        }

                        #region Implicit Interface

                        object IEnumerator.Current
                        {
                            get
                            {
                                return items[enumerator.Current].Obj;
                            }
                        }

                        #endregion Implicit Interface

                        #region IEnumerator<object> Members

                        public object Current
                        {
                            get
                            {
                                return items[enumerator.Current].Obj;
                            }
                        }

                        public void Dispose()
                        {
                            // Disposes the inner enumerator and drops the reference to it.
                            using (enumerator)
                            {
                                enumerator = null;
                            }
                        }

                        #endregion IEnumerator<object> Members

                        public bool MoveNext()
                        {
                            return enumerator.MoveNext();
                        }

                        public void Reset()
                        {
                            enumerator.Reset();
                        }
                    }

                    #endregion Implicit Implementation
                }

                #endregion IndicesEnumerable
            }

            #endregion ItemsProvider

            #region Node

            /// <summary>
            /// Linked-list node for a set of row indices held as ascending, non-overlapping
            /// inclusive ranges; null stands for the empty set. The static helpers accept null and
            /// return the new head; some paths build new nodes and others relink existing ones, so
            /// callers always replace their head with the result and hand out clones to outside
            /// code.
            /// </summary>
            private class Node : ICloneable, IEnumerable<int>
            {
                private readonly Range range;
                private Node next;

                private Node(Range range)
                {
                    this.range = range;
                }

                public Range Range
                {
                    get
                    {
                        return range;
                    }
                }

                #region Public Methods

                /// <summary>
                /// Adds a range to the set and returns the new head; for example [2..4],[8..9] plus
                /// [5..5] becomes [2..5],[8..9].
                /// </summary>
                public static Node Combine(Node node, Range range)
                {
                    if (node == null)
                    {
                        return new Node(range);
                    }

                    var itemRange = node.range;
                    // Range already inside this node: the list is returned unchanged.
                    if (itemRange.Contains(range))
                    {
                        return node;
                    }
                    else if (range.IntersectsWith(itemRange))
                    {
                        // Overlap: the range is first merged into the rest of the list, and the
                        // first range of that result is fused with this node.
                        var right = Combine(node.next, range);
                        return new Node(Range.Combine(itemRange, right.range))
                               {
                                   next = right.next
                               };
                    }
                    else
                    {
                        // delta relates the range's end to this node's start: negative means the
                        // range lies wholly before it with a gap and is prepended; zero means it
                        // ends just before it and is fused, so [3..4] before [5..7] gives [3..7].
                        var delta = range.To - itemRange.From + 1;
                        if (delta < 0)
                        {
                            return new Node(range)
                                   {
                                       next = node
                                   };
                        }
                        else if (delta == 0)
                        {
                            return new Node(new Range(range.From, itemRange.To))
                                   {
                                       next = node.next
                                   };
                        }
                        else
                        {
                            // Otherwise the range lies after this node and is merged into the
                            // rest; when it starts just after this node and the rest's first range
                            // begins at range.To, the two are fused into one node.
                            var right = Combine(node.next, range);
                            var offset = range.From - itemRange.To - 1;
                            if (offset == 0)
                            {
                                if (range.To == right.range.From)
                                {
                                    return new Node(new Range(itemRange.From, right.range.To))
                                           {
                                               next = right.next
                                           };
                                }
                            }

                            // This node is reused and relinked in place.
                            node.next = right;
                            return node;
                        }
                    }
                }

                /// <summary>
                /// Shifts indices down by count for ranges at or past start; a range straddling
                /// start keeps its start and loses count from its end. With start 3 and count 2,
                /// [5..9] becomes [3..7] and [1..4] becomes [1..2]; nodes wholly before start are
                /// reused.
                /// </summary>
                public static Node CoerceIndices(Node node, int start, int count)
                {
                    if (node == null)
                    {
                        return null;
                    }

                    var range = node.range;
                    if (range.From >= start)
                    {
                        return new Node(new Range(range.From - count, range.To - count))
                               {
                                   next = CoerceIndices(node.next, start, count)
                               };
                    }

                    if (range.To >= start)
                    {
                        return new Node(new Range(range.From, range.To - count))
                               {
                                   next = CoerceIndices(node.next, start, count)
                               };
                    }

                    node.next = CoerceIndices(node.next, start, count);
                    return node;
                }

                /// <summary>
                /// Removes a range from the set and returns the new head; for example [2..8] minus
                /// [4..5] gives [2..3],[6..8], and [2..8] minus [2..8] leaves only the following
                /// nodes.
                /// </summary>
                public static Node Remove(Node node, Range range)
                {
                    if (node == null)
                    {
                        return null;
                    }

                    var itemRange = node.range;
                    if (itemRange.Contains(range))
                    {
                        // Range inside this node: up to two pieces remain, the part before
                        // range.From and the part after range.To.
                        if (itemRange.From < range.From)
                        {
                            if (range.To < itemRange.To)
                            {
                                return new Node(new Range(itemRange.From, range.From - 1))
                                       {
                                           next = new Node(new Range(range.To + 1, itemRange.To))
                                                  {
                                                      next = node.next
                                                  }
                                       };
                            }

                            return new Node(new Range(itemRange.From, range.From - 1))
                                   {
                                       next = node.next
                                   };
                        }
                        else
                        {
                            if (range.To < itemRange.To)
                            {
                                return new Node(new Range(range.To + 1, itemRange.To))
                                       {
                                           next = node.next
                                       };
                            }

                            return node.next;
                        }
                    }
                    else if (range.IntersectsWith(itemRange))
                    {
                        // This node is wholly covered: it is dropped and removal continues with
                        // the rest.
                        if (range.Contains(itemRange))
                        {
                            return Remove(node.next, range);
                        }
                        else
                        {
                            // The range covers this node's start: the node's tail after range.To
                            // is kept.
                            if (range.To < itemRange.To)
                            {
                                return new Node(new Range(range.To + 1, itemRange.To))
                                       {
                                           next = node.next
                                       };
                            }

                            // The range covers this node's end: the head before range.From is kept
                            // and removal continues in later nodes.
                            return new Node(new Range(itemRange.From, range.From - 1))
                                   {
                                       next = Remove(node.next, range)
                                   };
                        }
                    }
                    else if (itemRange.To < range.From)
                    {
                        // This node lies wholly before the range: it stays and removal continues
                        // after it.
                        node.next = Remove(node.next, range);
                    }

                    return node;
                }

                public static Node Next(Node node)
                {
                    return node == null ? null : node.next;
                }

                /// <summary>
                /// Recursive, so each node adds one stack frame.
                /// </summary>
                public static int Count(Node node)
                {
                    if (node == null)
                    {
                        return 0;
                    }

                    var range = node.range;

                    // Inclusive count: [3..5] contributes 3.
                    return range.To - range.From + 1 + Count(node.next);
                }

                public static bool IntersectsWith(Node node, Range range)
                {
                    if (node == null)
                    {
                        return false;
                    }

                    // True when any node overlaps the range.
                    return range.IntersectsWith(node.range) || IntersectsWith(node.next, range);
                }

                public static bool Contains(Node node, Range range)
                {
                    while (node != null)
                    {
                        var from = node.range;
                        // Ascending order lets the scan stop as soon as a node starts past the
                        // range's end.
                        if (range.To < from.From)
                        {
                            return false;
                        }
                        if (from.Contains(range))
                        {
                            return true;
                        }
                        node = node.next;
                    }
                    return false;
                }

                public static bool Compare(Node node, Range range)
                {
                    // True only for a one-node list equal to the range; Add uses it to skip an
                    // unchanged selection.
                    return node != null && node.next == null && range.Equals(node.range);
                }

                public static bool Compare(Node node1, Node node2)
                {
                    if (node1 == null && node2 == null)
                    {
                        return true;
                    }

                    if (node1 == null || node2 == null)
                    {
                        return false;
                    }

                    // Lists are equal when their ranges match one by one and both end together.
                    return node1.range.Equals(node2.range) && Compare(node1.next, node2.next);
                }

                /// <summary>
                /// Calls action with each overlap between the nodes and the range, in order; used
                /// to repaint only the visible part of a set.
                /// </summary>
                public static void InvokeIfIntersect(Node node, Range range, Action<Range> action)
                {
                    if (node == null)
                    {
                        return;
                    }

                    var currentRange = node.range;

                    if (currentRange.IntersectsWith(range))
                    {
                        action(Range.Intersect(currentRange, range));
                        InvokeIfIntersect(node.next, range, action);
                    }
                    else if (currentRange.To < range.From)
                    {
                        InvokeIfIntersect(node.next, range, action);
                    }
                }

                #endregion

                #region Implicit Implementation

                #region ICloneable and IEnumerable

                /// <summary>
                /// Deep copy of this node and every node after it.
                /// </summary>
                public object Clone()
                {
                    var result = new Node(new Range(range.From, range.To));
                    if (next != null)
                    {
                        result.next = (Node)next.Clone();
                    }
                    return result;
                }

                public IEnumerator<int> GetEnumerator()
                {
                    return new EnumeratorImpl(this);
                }

                IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                /// <summary>
                /// Yields every index of every range in order, so [1..2],[5..5] yields 1, 2, 5;
                /// before the first MoveNext Current reads 0.
                /// </summary>
                private struct EnumeratorImpl : IEnumerator<int>
                {
                    private readonly Node root;
                    private Node node;
                    private Range? range;
                    private int index;

                    public EnumeratorImpl(Node node)
                    {
                        root = node;
                        this.node = null;
                        range = null;
                        index = 0;
                    }

                    private bool MoveNextRange()
                    {
                        // The first call starts at the root; later calls move to the next node and
                        // restart the index at its start.
                        node = node == null ? root : Node.Next(node);
                        if (node == null)
                        {
                            range = null;
                        }
                        else
                        {
                            var next = node.Range;
                            index = next.From;
                            range = next;
                        }
                        return range != null;
                    }

                    #region Implicit Implementation

                    #region IEnumerator<int> Members

                    public int Current
                    {
                        get
                        {
                            return index;
                        }
                    }

                    object System.Collections.IEnumerator.Current
                    {
                        get
                        {
                            return index;
                        }
                    }

                    public bool MoveNext()
                    {
                        // No current range yet: load the first one.
                        if (range == null)
                        {
                            return MoveNextRange();
                        }

                        index++;

                        // The next index is checked against the current range; past its end the
                        // walk moves to the next node.
                        if ((range != null) && range.Value.Contains(index))
                        {
                            return true;
                        }

                        return MoveNextRange();
                    }

                    public void Reset()
                    {
                        // The next MoveNext starts again from the root.
                        node = null;
                        range = null;
                    }

                    #region IDisposable Members

                    public void Dispose()
                    {
                    }

                    #endregion IDisposable Members

                    #endregion IEnumerator<int> Members

                    #endregion Implicit Implementation
                }

                #endregion ICloneable and IEnumerable

                #endregion Implicit Implementation
            }

            #endregion Node

            #region VirtualItemsProvider

            /// <summary>
            /// Virtual row source: rows come from the IItemsDataProvider in frames sized to the
            /// screen and loaded asynchronously by the base class. Loads show and hide the owner's
            /// progress through a shared counter, and after a provider reset, rows the provider
            /// still marks as selected are reselected as their frames arrive. Resolving selected or
            /// checked indices to objects goes through EnumeratorBuilder, one live request per
            /// token.
            /// </summary>
            private sealed class VirtualItemsProvider : VirtualItemsProvider<ListViewItem>, IItemsProvider
            {
                private static readonly object[] EmptyArray = new object[0];
                private readonly ItemsStore store;
                private readonly EnumeratorBuilder cache;
                /// <summary>
                /// Number of outstanding loads, updated with Interlocked.
                /// </summary>
                private int loading;
                /// <summary>
                /// Selection and active row captured at a provider reset and used while reloaded
                /// rows arrive; null when no reset is pending.
                /// </summary>
                private ResetCookie resetCookie;

                public VirtualItemsProvider(IItemsDataProvider provider, ItemsStore store)
                    : base(provider, 3)
                {
                    this.store = store;
                    cache = new EnumeratorBuilder();

                    // Frames are built immediately; RecreateFramesCore also clears the store's
                    // selection and checks.
                    RecreateFramesCore(0, -1);
                }

                private bool LockScroll
                {
                    get
                    {
                        return ItemsDataProvider.LockScroll;
                    }
                }

                public override void Cleanup()
                {
                    // Pending object requests are aborted before the base cleanup.
                    cache.Cleanup();
                    base.Cleanup();
                }

                protected override void BeginGetItemsAsync(Cookie cookie)
                {
                    // Progress is shown before the load is started.
                    ShowProgress(cookie);
                    base.BeginGetItemsAsync(cookie);
                }

                protected override void EndGetItemsAsync(Cookie cookie)
                {
                    var listViewCookie = (VirtualListViewCookie)cookie;
                    // Repaints the loaded rows, or the whole view while a reset reload has not yet
                    // covered it.
                    store.InvalidateItems(listViewCookie.ShouldForceLoad ? store.ViewRange : listViewCookie.Range);
                    HideProgress(cookie);
                }

                protected override ListViewItem CreateItemContainer(object obj = null)
                {
                    return store.CreateListViewItem(obj);
                }

                protected override int CalculateFrameSize()
                {
                    var itemHeight = store.ItemHeight;
                    // Rows per frame: one maximum screen height of rows, plus one; with a screen
                    // height of 1080 and rows of 21 pixels, (1080 + 21) / 21 = 52.
                    return (Tools.GetMaxScreenHeight() + itemHeight) / itemHeight;
                }

                protected override void RecreateFramesCore(int offset, int total, ListViewItem[] items = null)
                {
                    base.RecreateFramesCore(offset, total, items);
                    // Rebuilt frames make old indices meaningless, so selection and checks are
                    // cleared, keeping the scroll position.
                    store.Reset(false);
                }

                protected override void ProcessProviderReset(ItemsDataProviderResetEventArgs e)
                {
                    // Captured before the base handling, whose rebuild clears the store's
                    // selection.
                    resetCookie = new ResetCookie(e.Selection, store.owner.ActiveIndex);
                    base.ProcessProviderReset(e);
                }

                protected override void NotifyItemPropertyChanged(int index)
                {
                    InvalidateItems(new Range(index));
                }

                private void InvalidateItems(Range range)
                {
                    store.InvalidateItems(range);
                }

                protected override Cookie CreateGetItemsAsyncCookie(Frame frame)
                {
                    // Each load records whether the data provider asks for scrolling to be locked,
                    // which ShowProgress and HideProgress use.
                    return new VirtualListViewCookie(frame, LockScroll);
                }

                protected override void GetItemsAsyncCompleted(OperationCompletedEventArgs<GetItemsResult> e)
                {
                    base.GetItemsAsyncCompleted(e);

                    // Restoration runs only for successful loads while a reset with a selection
                    // store is pending.
                    if (!e.Cancelled && e.Error == null)
                    {
                        var result = e.Result;
                        var listViewCookie = (VirtualListViewCookie)e.UserState;
                        if (resetCookie != null && resetCookie.HasSelection)
                        {
                            var items = result.Items;
                            if (items != null)
                            {
                                var total = items.Length;
                                for (int index = 0; index < total; index++)
                                {
                                    // Loaded item i sits at row cookie start + i, so with a cookie
                                    // range starting at 40, a selected item 3 selects row 43; each
                                    // reselected row also becomes the active candidate, so the
                                    // last one wins.
                                    if (resetCookie.IsItemSelected(items[index]))
                                    {
                                        var itemIndex = listViewCookie.Range.From + index;
                                        store.AddToSelection(itemIndex);
                                        resetCookie.ActiveIndex = itemIndex;
                                    }
                                }

                                var viewRange = store.ViewRange;
                                // Restoration ends only once both ends of the view are loaded;
                                // otherwise EndGetItemsAsync repaints the whole view and later
                                // loads continue.
                                listViewCookie.ShouldForceLoad = !IsFrameLoaded(viewRange.To) || !IsFrameLoaded(viewRange.From);
                            }

                            if (!listViewCookie.ShouldForceLoad)
                            {
                                var activeIndex = resetCookie.ActiveIndex;
                                if (activeIndex != null)
                                {
                                    var index = activeIndex.Value;
                                    // The active row is clamped to Total - 1, so a saved 12 with
                                    // 10 rows becomes 9; when its frame is not loaded row 0
                                    // becomes active instead, and setting ActiveIndex scrolls it
                                    // into view.
                                    if (index >= result.Total)
                                    {
                                        index = result.Total - 1;
                                    }
                                    if (index >= 0)
                                    {
                                        store.owner.ActiveIndex = IsFrameLoaded(index) ? index : 0;
                                    }
                                }
                                // Reset handling is finished; later loads no longer reselect.
                                resetCookie = null;
                            }
                        }
                    }
                }

                private bool IsFrameLoaded(int index)
                {
                    // Indices at or past Count count as loaded, so short or empty lists let
                    // restoration finish.
                    if (index < Count)
                    {
                        var frame = GetFrame(index, false);
                        return frame != null && frame.Loaded;
                    }
                    return true;
                }

                private void ShowProgress(Cookie cookie)
                {
                    // The first of overlapping loads shows progress, using that load's scroll-lock
                    // choice.
                    if (Interlocked.Increment(ref loading) == 1)
                    {
                        store.ShowProgress(((VirtualListViewCookie)cookie).ScrollLocked);
                    }
                }

                private void HideProgress(Cookie cookie)
                {
                    var listViewCookie = (VirtualListViewCookie)cookie;
                    // The last finishing load hides progress; the loading > 0 test keeps extra
                    // completions from driving the counter below zero.
                    if (loading > 0 && Interlocked.Decrement(ref loading) == 0)
                    {
                        store.HideProgress(listViewCookie.ScrollLocked, listViewCookie.ShouldScroll);
                    }
                }

                #region Implicit Implementation

                int IItemsProvider.Count
                {
                    get
                    {
                        return Count;
                    }
                }

                int IItemsProvider.IndexOf(object obj)
                {
                    // Objects cannot be mapped to rows here; -1 makes object-based Add, Remove and
                    // Contains do nothing in virtual mode.
                    return -1;
                }

                bool IItemsProvider.MouseVisible(int index)
                {
                    // Rows whose objects are not loaded cannot be hit by the mouse.
                    var item = GetItemCore(index, false);
                    return item != null && item.MouseVisible;
                }

                ListViewItem IItemsProvider.GetListViewItem(int index)
                {
                    return GetItemCore(index, true);
                }

                ListViewItemState IItemsProvider.GetListViewItemState(int index)
                {
                    var item = GetItemCore(index, false);
                    // Rows not yet loaded read as Normal and refuse state changes.
                    return item == null ? ListViewItemState.Normal : item.State;
                }

                bool IItemsProvider.SetItemState(int index, ListViewItemState state, bool include)
                {
                    var item = GetItemCore(index, false);
                    return item != null && item.ChangeState(state, include);
                }

                void IItemsProvider.NotifyItemHeightChanged()
                {
                    // A new row height changes the frame size, so frames are rebuilt for the
                    // current count, which also clears selection and checks.
                    ResetFrameSize();
                    RecreateFramesCore(0, Count);
                }

                void IItemsProvider.CreateObjectEnumerator(Node indices, Action<Node, IEnumerable<object>> completed, object token)
                {
                    if (indices == null)
                    {
                        // An empty index set completes at once with no objects.
                        completed(null, EmptyArray);
                    }
                    else
                    {
                        cache.Build(token, this, indices, completed);
                    }
                }

                #endregion Implicit Implementation

                #region VirtualListViewCookie

                /// <summary>
                /// Load cookie that also carries the scroll-lock choice and the force-load flag
                /// used during reset restoration.
                /// </summary>
                private sealed class VirtualListViewCookie : Cookie
                {
                    public readonly bool ScrollLocked;

                    public VirtualListViewCookie(Frame frame, bool scrollLocked)
                        : base(frame)
                    {
                        ScrollLocked = scrollLocked;
                    }

                    /// <summary>
                    /// Set when restoration found unloaded rows at the ends of the view, so the
                    /// whole view repaints after the load.
                    /// </summary>
                    public bool ShouldForceLoad { get; set; }

                    public bool ShouldScroll(int? index)
                    {
                        // Returns false for every index, so hiding progress after virtual loads
                        // does not scroll the active row into view.
                        return false;
                    }
                }

                #endregion VirtualListViewCookie

                #region EnumeratorBuilder

                /// <summary>
                /// Builds object lists for index sets, with at most one live request per token: a
                /// new request for the selection aborts the previous selection request, and
                /// likewise for checks.
                /// </summary>
                private class EnumeratorBuilder
                {
                    private readonly object locker;
                    private readonly IDictionary<object, Request> requests;

                    public EnumeratorBuilder()
                    {
                        locker = new object();
                        requests = new Dictionary<object, Request>(3);
                    }

                    public void Build(object token, VirtualItemsProvider provider, Node indices, Action<Node, IEnumerable<object>> completed)
                    {
                        Request request;
                        // The lock covers only the dictionary; Build runs outside it so completion
                        // callbacks never run while it is held.
                        lock (locker)
                        {
                            Request oldRequest;
                            if (requests.TryGetValue(token, out oldRequest))
                            {
                                oldRequest.Abort();
                            }
                            request = requests[token] = new Request(this, token, provider, indices, completed);
                        }
                        request.Build();
                    }

                    public void Cleanup()
                    {
                        lock (locker)
                        {
                            var length = requests.Count;
                            if (length > 0)
                            {
                                // Requests are copied out and the dictionary cleared, then each is
                                // aborted.
                                var items = new Request[length];
                                requests.Values.CopyTo(items, 0);
                                requests.Clear();
                                Array.ForEach(items, entry =>
                                {
                                    entry.Abort();
                                });
                            }
                        }
                    }

                    private void BuildCompleted(object token)
                    {
                        lock (locker)
                        {
                            requests.Remove(token);
                        }
                    }

                    #region Request

                    /// <summary>
                    /// Resumable loader: walks the index ranges copying loaded objects into data;
                    /// at the first missing object it starts that row's frame load and returns, and
                    /// the load's completion calls DoLoadData again to continue from the saved
                    /// position.
                    /// </summary>
                    private class Request
                    {
                        private readonly EnumeratorBuilder owner;
                        private readonly object token;
                        private readonly Action<Node, IEnumerable<object>> completed;
                        private readonly RequestItemsProvider accessor;
                        private readonly Node indices;
                        private readonly object[] data;
                        private bool aborted;
                        private Node current;
                        /// <summary>
                        /// dataIndex is the next free slot in data; rangeIndex is the next row to
                        /// read in the current range.
                        /// </summary>
                        private int dataIndex;
                        private int rangeIndex;

                        public Request(EnumeratorBuilder owner, object token, VirtualItemsProvider provider, Node indices, Action<Node, IEnumerable<object>> completed)
                        {
                            this.owner = owner;
                            this.token = token;
                            accessor = new RequestItemsProvider(provider, DoLoadData);
                            // One slot per index, so [1..2],[5..5] gives three slots.
                            data = new object[Node.Count(indices)];
                            this.indices = indices;
                            this.completed = completed;
                        }

                        public void Abort()
                        {
                            // Takes effect at the next check inside DoLoadData; after abort
                            // completed is never called.
                            aborted = true;
                        }

                        public void Build()
                        {
                            current = indices;
                            dataIndex = 0;
                            // Only reached with a non-null index list, since
                            // CreateObjectEnumerator handles null before building.
                            rangeIndex = current.Range.From;
                            DoLoadData();
                        }

                        private void DoLoadData()
                        {
                            while (current != null)
                            {
                                var to = current.Range.To;
                                var allPresent = true;
                                // Copies consecutive loaded rows until one is missing or the
                                // request is aborted.
                                while (rangeIndex <= to && allPresent && !aborted)
                                {
                                    object val;
                                    if (accessor.TryGetItem(rangeIndex, out val))
                                    {
                                        data[dataIndex++] = val;
                                        rangeIndex++;
                                    }
                                    else
                                    {
                                        allPresent = false;
                                    }
                                }

                                if (aborted)
                                {
                                    accessor.Cleanup();
                                    return;
                                }
                                else if (allPresent)
                                {
                                    // Current range finished; continue at the start of the next
                                    // one.
                                    current = Node.Next(current);
                                    if (current != null)
                                    {
                                        rangeIndex = current.Range.From;
                                    }
                                }
                                else
                                {
                                    // A row is missing and its frame is loading; the load's
                                    // completion resumes here.
                                    return;
                                }
                            }

                            if (!aborted)
                            {
                                // All indices resolved: the request leaves the builder before the
                                // owner receives the objects in index order.
                                owner.BuildCompleted(token);
                                completed(indices, new EnumerableImpl(data));
                            }
                            accessor.Cleanup();
                        }

                        #region RequestItemsProvider

                        /// <summary>
                        /// Private frame cache used by one request: rows already loaded by the main
                        /// provider are reused, otherwise this cache loads their frame. Its loads
                        /// count in the main provider's progress counter, and each finished load
                        /// resumes the request.
                        /// </summary>
                        private class RequestItemsProvider : VirtualItemsProvider<ListViewItem>
                        {
                            private readonly VirtualItemsProvider innerProvider;
                            private readonly Action completed;

                            public RequestItemsProvider(VirtualItemsProvider provider, Action completed)
                                : base(provider.ItemsDataProvider, 1)
                            {
                                innerProvider = provider;
                                this.completed = completed;
                            }

                            public bool TryGetItem(int index, out object item)
                            {
                                // Rows the main provider already holds are used without fetching
                                // again.
                                var listViewItem = innerProvider.GetItemCore(index, false);
                                if (listViewItem == null || listViewItem.Obj == null)
                                {
                                    listViewItem = GetItemCore(index, false);
                                }
                                if (listViewItem == null || listViewItem.Obj == null)
                                {
                                    // Starts loading the frame holding the row; this call still
                                    // reports false, and the load's completion resumes DoLoadData.
                                    Load(GetFrame(index, true));
                                }
                                item = listViewItem == null ? null : listViewItem.Obj;
                                return item != null;
                            }

                            protected override void BeginGetItemsAsync(Cookie cookie)
                            {
                                innerProvider.ShowProgress(cookie);
                                base.BeginGetItemsAsync(cookie);
                            }

                            protected override void EndGetItemsAsync(Cookie cookie)
                            {
                                base.EndGetItemsAsync(cookie);
                                innerProvider.HideProgress(cookie);
                                // Called after the base end and the progress update, so the
                                // resumed request sees the loaded frame.
                                completed();
                            }

                            protected override Cookie CreateGetItemsAsyncCookie(Frame frame)
                            {
                                // Cookies, item containers and frame size come from the main
                                // provider, so both caches load alike.
                                return innerProvider.CreateGetItemsAsyncCookie(frame);
                            }

                            protected override ListViewItem CreateItemContainer(object obj = null)
                            {
                                return innerProvider.CreateItemContainer(obj);
                            }

                            protected override int CalculateFrameSize()
                            {
                                return innerProvider.CalculateFrameSize();
                            }
                        }

                        #endregion RequestItemsProvider

                        #region Implicit Implementation

                        #region IEnumerable

                        private class EnumerableImpl : IEnumerable<object>
                        {
                            private readonly object[] items;

                            public EnumerableImpl(object[] items)
                            {
                                this.items = items;
                            }

                            public IEnumerator<object> GetEnumerator()
                            {
                                return new ArrayEnumerator<object>(items);
                            }

                            IEnumerator IEnumerable.GetEnumerator()
                            {
                                return GetEnumerator();
                            }
                        }

                        #endregion IEnumerable

                        #endregion Implicit Implementation
                    }

                    #endregion Request
                }

                #endregion EnumeratorBuilder

                #region ResetCookie

                /// <summary>
                /// Selection store received with a provider reset plus the active row to restore
                /// afterwards.
                /// </summary>
                private sealed class ResetCookie
                {
                    private readonly IItemsDataProviderSelectionStore selection;

                    public ResetCookie(IItemsDataProviderSelectionStore selection, int? activeIndex)
                    {
                        this.selection = selection;
                        ActiveIndex = activeIndex;
                    }

                    public bool HasSelection
                    {
                        get
                        {
                            return selection != null;
                        }
                    }

                    public int? ActiveIndex { get; set; }

                    public bool IsItemSelected(object item)
                    {
                        return selection != null && selection.IsItemSelected(item);
                    }
                }

                #endregion ResetCookie
            }

            #endregion VirtualItemsProvider

            #region IItemsProvider

            /// <summary>
            /// Row access used by the store whichever source is active; indices are row positions.
            /// </summary>
            private interface IItemsProvider
            {
                int Count { get; }

                int IndexOf(object obj);

                bool MouseVisible(int index);

                ListViewItem GetListViewItem(int index);

                ListViewItemState GetListViewItemState(int index);

                bool SetItemState(int index, ListViewItemState state, bool include);

                void NotifyItemHeightChanged();

                void CreateObjectEnumerator(Node indices, Action<Node, IEnumerable<object>> completed, object token);
            }

            #endregion IItemsProvider

            #region Fields

            private readonly ListView owner;
            private readonly ObjectAccessor accessor;
            private readonly ItemCollection selected;
            private readonly ItemCollection @checked;
            private readonly IItemsProvider defaultProvider;
            /// <summary>
            /// Null unless an ItemsDataProvider is set.
            /// </summary>
            private IItemsProvider virtualProvider;
            private IItemsDataProvider itemsDataProvider;
            private IItemStateProvider itemStateProvider;
            /// <summary>
            /// Re-entry guard for SyncItemCheckState; NotifyCheckedChanged also checks it.
            /// </summary>
            private bool lockStateChanged;

            #endregion Fields
        }

        #endregion ItemsStore

        #region ItemsView

        /// <summary>
        /// Scrollable pane that paints rows and handles selection, hot tracking, check boxes, label
        /// editing, the progress window and drag autoscroll. Row i starts at i * (ItemHeight - 1)
        /// minus the vertical scroll position and is ItemHeight tall, so neighbours share one pixel
        /// row. Row state changes go through ChangeItemState, which repaints only when the store
        /// reports a visible change.
        /// </summary>
        private class ItemsView : ControlBase, ILabelEditorOwner, IScrollViewOwner
        {
            #region Constants and Fields

            public const bool CheckBoxesDefault = false;
            public const bool ShowLinesDefault = false;
            public const bool ShowBandsDefault = false;

            private readonly ListView owner;
            private readonly ScrollView scrollView;
            private readonly ItemsStore store;

            /// <summary>
            /// Cached row height; null forces recalculation from the font, column renderers, image
            /// size and check box size.
            /// </summary>
            private int? itemHeight;
            /// <summary>
            /// Row indices: hot is under the pointer, mouseDown was pressed, active has the focus,
            /// anchor starts shift and drag ranges.
            /// </summary>
            private int? hotIndex;
            private int? mouseDownIndex;
            private int? activeIndex;
            private int? anchorIndex;
            /// <summary>
            /// Hot cell as (column, row); changing it hides and recomputes the tooltip.
            /// </summary>
            private Point? hotCell;
            /// <summary>
            /// Scroll content width, set from the header's total column width.
            /// </summary>
            private int contentWidth;
            private ProgressWindow progress;
            /// <summary>
            /// Nesting count of ShowProgress; the progress window exists while it is above zero and
            /// an animatable is set.
            /// </summary>
            private int progressCounter;
            private Autoscroller autoscroller;
            /// <summary>
            /// Set by a left press on a row and cleared on release; enables drag selection in
            /// OnMouseMove.
            /// </summary>
            private bool canMultiselect;
            private IImageProvider imageProvider;
            private IFontIconProvider fontIconProvider;
            private IListViewItemGlyphRenderer listViewItemGlyphRenderer;
            private bool checkBoxes;
            private bool showLines;
            private bool showBands;
            /// <summary>
            /// Press position and time kept for click-to-edit at mouse-up.
            /// </summary>
            private LabelEditInfo labelEditInfo;
            /// <summary>
            /// Guards EndLabelEdit against re-entry from AfterLabelEditing handlers.
            /// </summary>
            private bool endingLabelEditing;
            private LabelEditor labelEditor;

            #endregion Constants and Fields

            #region Constructors and Destructors

            public ItemsView(ListView owner, ItemsStore store, Padding padding)
            {
                this.owner = owner;
                this.store = store;

                // Scroll view with both bars, driving this window's scroll positions.
                scrollView = new ScrollView(this, ScrollBars.Both, padding);

                autoscroller = new Autoscroller(this);

                checkBoxes = CheckBoxesDefault;
                showLines = ShowLinesDefault;
                showBands = ShowBandsDefault;

                Padding = padding;
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            #endregion Constructors and Destructors

            #region Public Properties

            public IImageProvider ImageProvider
            {
                get
                {
                    return imageProvider;
                }
                set
                {
                    if (Equals(imageProvider, value))
                    {
                        return;
                    }

                    imageProvider = value;
                    // Font icons take priority: the glyph renderer is built from FontIconProvider
                    // and the font, and only if that returns null from the image provider.
                    ListViewItemGlyphRenderer = ListViewItemGlyphRendererImpl.Create(FontIconProvider, Font) ?? ListViewItemGlyphRendererImpl.Create(value);
                }
            }

            public IFontIconProvider FontIconProvider
            {
                get
                {
                    return fontIconProvider;
                }
                set
                {
                    if (!Equals(fontIconProvider, value))
                    {
                        fontIconProvider = value;
                        ListViewItemGlyphRenderer = ListViewItemGlyphRendererImpl.Create(value, Font) ?? ListViewItemGlyphRendererImpl.Create(ImageProvider);
                    }
                }
            }

            public bool ShowLines
            {
                get
                {
                    return showLines;
                }

                set
                {
                    if (showLines == value)
                    {
                        return;
                    }

                    showLines = value;
                    InvalidateView();
                }
            }

            public bool ShowBands
            {
                get
                {
                    return showBands;
                }

                set
                {
                    if (showBands == value)
                    {
                        return;
                    }

                    showBands = value;
                    InvalidateView();
                }
            }

            public bool CheckBoxes
            {
                get
                {
                    return checkBoxes;
                }

                set
                {
                    if (checkBoxes == value)
                    {
                        return;
                    }

                    checkBoxes = value;
                    // The check glyph counts in the row height, so it is recalculated.
                    ResetItemHeight();
                }
            }

            public ImageAnimatable Animatable { get; set; }

            public int HorizontalOffset
            {
                get
                {
                    // Current horizontal scroll position; the header uses its negation as offset.
                    return ScrollView.GetPositionX(scrollView, true);
                }
            }

            public int ContentWidth
            {
                private get
                {
                    return contentWidth;
                }

                set
                {
                    if (contentWidth == value)
                    {
                        return;
                    }

                    contentWidth = value;
                    // Only the content width changes here; the height stays Count * (ItemHeight -
                    // 1) + 1.
                    UpdateContentSize();
                }
            }

            public bool IsProgressVisible
            {
                get
                {
                    return progressCounter > 0;
                }
            }

            public int? ActiveIndex
            {
                get
                {
                    return activeIndex;
                }
                set
                {
                    // The old row loses Active and the new one gains it, each repainting only if
                    // visible; EnsureVisible runs even when the value is unchanged.
                    if (activeIndex != value)
                    {
                        ChangeItemState(activeIndex, ListViewItemState.Active, false);
                        activeIndex = value;
                        ChangeItemState(activeIndex, ListViewItemState.Active, true);
                    }
                    EnsureVisible();
                }
            }

            public bool SingleSelect { get; set; }

            public bool LabelEditing
            {
                get;
                private set;
            }

            public int ItemHeight
            {
                get
                {
                    // Computed on first read and cached until ResetItemHeight.
                    return itemHeight ?? (itemHeight = CalculateItemHeight()).Value;
                }
            }

            #endregion Public Properties

            #region Protected Properties

            protected override CreateParams CreateParams
            {
                get
                {
                    var result = base.CreateParams;
                    // The scroll view adds its window styles to this window.
                    ScrollView.ApplyWindowStyle(scrollView, ref result);
                    return result;
                }
            }

            protected override LayoutItemType LayoutItemType
            {
                get
                {
                    return LayoutItemType.List;
                }
            }

            #endregion Protected Properties

            #region Private Properties

            private ListViewColumnCollection Columns
            {
                get
                {
                    return owner.ColumnsCore;
                }
            }

            private IListViewRenderer Renderer
            {
                get
                {
                    return owner.CurrentRenderer;
                }
            }

            private int? HotIndex
            {
                get
                {
                    return hotIndex;
                }
                set
                {
                    if (hotIndex == value)
                    {
                        return;
                    }

                    // Leaving a row also clears its hot-check and pressed flags; the new row gets
                    // only Hot.
                    ChangeItemState(hotIndex, ListViewItemState.Hot | ListViewItemState.HotCheck | ListViewItemState.MousePressed, false);
                    hotIndex = value;
                    ChangeItemState(hotIndex, ListViewItemState.Hot, true);
                }
            }

            private bool SupportLabelEdit
            {
                get
                {
                    return owner.SupportLabelEdit;
                }
            }

            private IListViewItemGlyphRenderer ListViewItemGlyphRenderer
            {
                get
                {
                    return listViewItemGlyphRenderer;
                }

                set
                {
                    if (!Equals(listViewItemGlyphRenderer, value))
                    {
                        // The previous glyph renderer is disposed when it is disposable, then the
                        // row height is recalculated for the new glyphs.
                        using (listViewItemGlyphRenderer as IDisposable)
                        {
                            listViewItemGlyphRenderer = value;
                        }
                        ResetItemHeight();
                    }
                }
            }

            #endregion Private Properties

            #region Public Methods

            /// <summary>
            /// Rows overlapping the view; fullVisible drops partial ones. With stride 20, scroll 30
            /// and height 100 this gives 1..6, or 2..5 with fullVisible.
            /// </summary>
            public Range GetViewRange(bool fullVisible)
            {
                var positionY = ScrollView.GetPositionY(scrollView, true);
                var height = scrollView.ViewSize.Height;
                var itemHeight = ItemHeight - 1;

                var from = positionY / itemHeight;
                if (fullVisible && positionY % itemHeight > 0)
                {
                    from++;
                }

                var to = (positionY + height) / itemHeight;
                if (fullVisible && (positionY + height) % itemHeight > 0)
                {
                    to--;
                }

                return new Range(from, to);
            }

            public void ShowProgress(bool lockScroll = false)
            {
                // The window is created, and scrolling locked, only on the transition from zero to
                // one.
                if (progressCounter++ == 0)
                {
                    CreateProgressWindow();
                    if (lockScroll)
                    {
                        scrollView.Lock();
                    }
                }
            }

            public void HideProgress(bool unlockScroll = false)
            {
                // Calls at zero do nothing; scroll unlock and window close happen only when the
                // count returns to zero.
                if (progressCounter > 0)
                {
                    if (--progressCounter == 0)
                    {
                        if (unlockScroll)
                        {
                            scrollView.Unlock();
                        }
                        DestroyProgressWindow();
                    }
                }
            }

            public void ProcessInsertListItem(int index)
            {
                // Only local lists adjust here; virtual providers size content through resets.
                if (!store.IsVirtualMode)
                {
                    var itemHeight = ItemHeight;
                    var stride = itemHeight - 1;

                    var size = scrollView.ContentSize;
                    size.Height += stride;
                    scrollView.ContentSize = size;

                    var positionY = ScrollView.GetPositionY(scrollView, true);

                    // Top of the inserted row in view coordinates; with stride 20, index 10 and
                    // scroll 50 it is 150, and the view repaints from there down, or entirely when
                    // it is above the top.
                    var topPoint = index * stride - positionY;
                    var rect = ClientRectangle;

                    // The inserted row is below the visible area, so nothing visible moves.
                    if (topPoint > rect.Height)
                    {
                        return;
                    }

                    if (topPoint > 0)
                    {
                        rect.Y = topPoint;
                    }
                    Invalidate(rect);
                }
            }

            public void ProcessRemoveListItem(int index)
            {
                if (!store.IsVirtualMode)
                {
                    // Hot, active or anchor rows equal to the removed index are cleared.
                    CoerceHotActiveAndAnchorItems(index);

                    var itemHeight = ItemHeight;
                    var stride = itemHeight - 1;

                    var size = scrollView.ContentSize;
                    size.Height -= stride;
                    scrollView.ContentSize = size;

                    var positionY = ScrollView.GetPositionY(scrollView, true);
                    var rect = ClientRectangle;

                    // If the remaining rows still reach past the bottom, only rows from the
                    // removed one down repaint; otherwise the whole view repaints.
                    if (store.Count * stride - positionY > rect.Height)
                    {
                        var topPoint = index * stride - positionY;
                        if (topPoint > rect.Height)
                        {
                            return;
                        }

                        if (topPoint > 0)
                        {
                            rect.Y = topPoint;
                        }
                    }
                    Invalidate(rect);
                }
            }

            public void ProcessSetListItem(int index)
            {
                if (!store.IsVirtualMode)
                {
                    // The replacement item at this index gets the Hot and Active flags so it
                    // paints like the old one.
                    if (HotIndex == index)
                    {
                        store.SetItemState(index, ListViewItemState.Hot, true);
                    }

                    if (ActiveIndex == index)
                    {
                        store.SetItemState(index, ListViewItemState.Active, true);
                    }

                    InvalidateItems(index, index);
                }
            }

            public void ProcessResetListItems(bool resetScroll)
            {
                if (resetScroll)
                {
                    // Optionally scrolls back to the origin before the view is rebuilt.
                    ScrollView.SetPosition(scrollView, Point.Empty, false);
                }

                // Hot, active and anchor rows are all cleared, since old indices no longer refer
                // to the same rows.
                CoerceHotActiveAndAnchorItems(null);

                UpdateContentSize();
                Invalidate();
            }

            public void EnsureVisible(int? indexToView = null)
            {
                var index = indexToView ?? ActiveIndex;
                if (index != null)
                {
                    // Rows outside [0, Count) are ignored; the scroll view gets the row height and
                    // count through ScrollElementInformation.
                    int first = index.Value, count = store.Count;

                    if (first >= 0 && first < count)
                    {
                        ScrollView.EnsureVisible(scrollView, new ScrollElementInformation(first, ItemHeight, count));
                    }
                }
            }

            public void InvalidateItems(int from, int to)
            {
                // Negative indices throw; reversed bounds are swapped.
                if (from < 0)
                {
                    throw new ArgumentOutOfRangeException("from");
                }
                if (to < 0)
                {
                    throw new ArgumentOutOfRangeException("to");
                }

                if (from > to)
                {
                    var temp = from;
                    from = to;
                    to = temp;
                }

                var itemHeight = ItemHeight;
                var stride = itemHeight - 1;
                var offset = ScrollView.GetPositionY(scrollView, true);
                var client = scrollView.ViewSize;

                // One extra pixel above and below covers borders shared with neighbours; with
                // stride 20 and no scroll, rows 2..3 give the band from 39 to 81.
                var top = from * stride - offset - 1;
                var bottom = (to + 1) * stride - offset + 1;

                // Bands wholly outside the view are skipped.
                if (bottom < 0 || top > client.Height)
                {
                    return;
                }

                var band = new Rectangle(0, top, client.Width, bottom - top);
                // Marshalled to the UI thread when called from another thread.
                if (InvokeRequired)
                {
                    Invoke(new Action<Rectangle?>(InvalidateView), band);
                }
                else
                {
                    InvalidateView(band);
                }
            }

            public void InvalidateView(Rectangle? r = null)
            {
                var client = ClientRectangle;
                // Null means the whole client area; the rectangle is clipped to it and empty
                // results skipped.
                var @new = Rectangle.Intersect(r ?? client, client);
                if (@new.Width > 0 && @new.Height > 0)
                {
                    Invalidate(@new);
                }
            }

            public void ResetItemHeight(bool invalidateView = true)
            {
                // Clearing the cache first lets the store, the content size and the repaint all
                // use the new height.
                itemHeight = null;
                store.NotifyItemHeightChanged();
                UpdateContentSize();
                if (invalidateView)
                {
                    InvalidateView();
                }
            }

            public override bool PreProcessMessage(ref Message msg)
            {
                if (base.PreProcessMessage(ref msg))
                {
                    return true;
                }
                // Messages the base does not handle are offered to the header so an open filter
                // drop-down receives keys.
                return owner.TranslateMessageToFilter(ref msg);
            }

            public void ApplyFont(Font font)
            {
                Font = font;
                // The autoscroll step is twice the row height, so it follows the recalculated
                // height.
                ResetItemHeight();
                if (autoscroller != null)
                {
                    autoscroller.UpdateAutoscrollValue();
                }
            }

            public bool BeginLabelEdit()
            {
                // Only with SupportLabelEdit, no edit open and exactly one selected object;
                // BeforeLabelEditing handlers can cancel, and column 0 is the edited column.
                if (SupportLabelEdit && !LabelEditing)
                {
                    var selected = GetSingleSelectedItem();
                    if (selected != null)
                    {
                        var beforeEventArgs = new BeforeLabelEditingEventArgs(selected, Columns[0].Member);
                        owner.OnBeforeLabelEditing(beforeEventArgs);
                        if (!beforeEventArgs.Cancel)
                        {
                            LabelEditing = true;
                            DoLabelEdit();
                        }
                    }
                }
                return false;
            }

            public void EndLabelEdit(EndLabelEditContext context)
            {
                if (LabelEditing && !endingLabelEditing)
                {
                    endingLabelEditing = true;
                    try
                    {
                        var selected = GetSingleSelectedItem();
                        var afterEventArgs = new AfterLabelEditingEventArgs(selected, Columns[0].Member, labelEditor.Text, context);

                        // AutoCapture is switched off and mouse capture released while
                        // AfterLabelEditing handlers run, then restored even if they throw.
                        labelEditor.AutoCapture = false;
                        try
                        {
                            NativeMethods.ReleaseCapture();
                            owner.OnAfterLabelEditing(afterEventArgs);
                        }
                        finally
                        {
                            labelEditor.AutoCapture = true;
                        }

                        // On cancel the editor is shown again and LabelEditing stays true.
                        if (afterEventArgs.Cancel)
                        {
                            labelEditor.Show(null, Rectangle.Empty, false, true);
                        }
                        else
                        {
                            // Accepted: the editor is removed and disposed, editing ends and focus
                            // returns to the pane.
                            using (labelEditor)
                            {
                                Controls.Remove(labelEditor);
                                labelEditor = null;
                            }

                            LabelEditing = false;
                            Focus();
                        }
                    }
                    finally
                    {
                        endingLabelEditing = false;
                    }
                }
            }

            public bool TryGetItemFromPoint(Point point, out int index)
            {
                if (ScrollView.CheckHorizontalOffset(scrollView, point.X, false))
                {
                    var viewPos = ScrollView.GetPosition(scrollView, true);
                    var absPointY = point.Y + viewPos.Y;

                    if (absPointY >= 0)
                    {
                        var itemHeight = ItemHeight - 1;
                        var provider = store;
                        // Row from the absolute Y divided by the stride; with stride 20, scroll 50
                        // and Y 15 the row is 65 / 20 = 3, and it counts only if its object is
                        // loaded.
                        return (index = absPointY / itemHeight) >= 0 && index < provider.Count && provider.MouseVisible(index);
                    }
                }

                index = -1;
                return false;
            }

            public bool TryGetColumnFromPoint(Point point, out int index)
            {
                var viewPos = ScrollView.GetPosition(scrollView, true);
                var position = -viewPos.X;
                var x = point.X;
                var columns = Columns;
                var count = columns.Count;
                // Adds column widths starting at minus the horizontal scroll; with widths 100 and
                // 80 and scroll 30, column 0 spans -30..70, so X 90 falls in column 1.
                for (var i = 0; i < count && position <= x; i++)
                {
                    position += columns[i].Width;
                    if (point.X < position)
                    {
                        index = i;
                        return true;
                    }
                }
                index = -1;
                return false;
            }

            public ListViewCellArea GetCellArea(Point point)
            {
                var viewPos = ScrollView.GetPosition(scrollView, true);
                var padding = Renderer.CalculateItemPadding(Font);

                // Column 0 is divided left to right into check box, image and text; for example
                // with padding 2 and a 13-pixel glyph, X below 2 + 17 is the check box.
                var x = -viewPos.X + padding.Left;
                if (CheckBoxes)
                {
                    var boxSize = WindowsCheckBoxRenderer.GlyphSize.Width + padding.Horizontal;

                    if (point.X < x + boxSize)
                    {
                        return ListViewCellArea.Check;
                    }
                    x += boxSize;
                }

                var imageProvider = ImageProvider;
                if (imageProvider != null)
                {
                    var imageSize = imageProvider.ImageSize.Width + padding.Horizontal;
                    if (point.X < x + imageSize)
                    {
                        return ListViewCellArea.Image;
                    }
                }

                return ListViewCellArea.Text;
            }

            #endregion Public Methods

            #region Protected Methods

            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (disposing)
                    {
                        // The progress window, autoscroller and glyph renderer are released before
                        // the base dispose, which runs even if one of them throws.
                        DestroyProgressWindow();

                        using (autoscroller)
                        {
                            autoscroller = null;
                        }

                        using (listViewItemGlyphRenderer as IDisposable)
                        {
                            listViewItemGlyphRenderer = null;
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // While editing, keys go only to the base handling and the editor.
                if (LabelEditing)
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }

                if (base.ProcessCmdKey(ref msg, keyData))
                {
                    return true;
                }

                var itemsProvider = store;
                var itemsCount = itemsProvider.Count;
                int? index = null;
                // Modifiers are split off so whichKey is the bare key.
                var shiftOn = (keyData & Keys.Shift) > 0;
                var ctrlOn = (keyData & Keys.Control) > 0;
                var whichKey = keyData & ~(Keys.Shift | Keys.Control);

                if (itemsCount > 0)
                {
                    switch (whichKey)
                    {
                        case Keys.Left:
                        case Keys.Right:
                            // Left and Right do nothing here and return false unless base handled
                            // them.
                            break;
                        case Keys.Space:
                            if (SingleSelect)
                            {
                                // With SingleSelect, Space toggles the active row's check box, row
                                // 0 when there is no active row.
                                itemsProvider.SwitchCheckState(ActiveIndex.GetValueOrDefault());
                            }
                            else
                            {
                                var currentIndex = ActiveIndex.GetValueOrDefault();
                                if (shiftOn)
                                {
                                    // Shift+Space extends the selection from anchor to active row
                                    // without clearing it.
                                    itemsProvider.AddToSelection(new Range(anchorIndex.GetValueOrDefault(), currentIndex));
                                }
                                else
                                {
                                    var range = new Range(currentIndex);
                                    if (ctrlOn)
                                    {
                                        // Ctrl+Space toggles the active row; the anchor moves only
                                        // when the row is added.
                                        if (itemsProvider.ContainsInSelection(range))
                                        {
                                            itemsProvider.RemoveFromSelection(range);
                                        }
                                        else
                                        {
                                            itemsProvider.AddToSelection(range);
                                            AssignAnchorIndex(currentIndex);
                                        }
                                    }
                                    else
                                    {
                                        // Plain Space adds the active row and anchors there; other
                                        // selected rows stay selected.
                                        itemsProvider.AddToSelection(range);
                                        AssignAnchorIndex(currentIndex);
                                    }
                                }
                            }
                            return true;
                        case Keys.A:
                            if (!ctrlOn || SingleSelect)
                            {
                                break;
                            }

                            // Ctrl+A selects every row, except in SingleSelect mode.
                            itemsProvider.AddToSelection(new Range(0, itemsCount - 1));
                            return true;
                        case Keys.End:
                        case Keys.Home:
                            index = whichKey == Keys.Home ? 0 : itemsCount - 1;
                            break;
                        case Keys.Up:
                        case Keys.Down:
                            // Up and Down move from the active row, or from 0 when none; the
                            // result is clamped below.
                            index = ActiveIndex.GetValueOrDefault() + (whichKey == Keys.Up ? -1 : 1);
                            break;
                        case Keys.PageUp:
                        case Keys.PageDown:
                            // The first PageUp or PageDown jumps to the edge of the fully visible
                            // rows; when already there it moves by a page. With view height 200
                            // and rows of 21 pixels a page is 200 / 20 - 1 = 9 rows.
                            var viewRange = GetViewRange(true);
                            var activeIndex = ActiveIndex.GetValueOrDefault();
                            var newIndex = whichKey == Keys.PageUp ? viewRange.From : viewRange.To;
                            if (newIndex == activeIndex)
                            {
                                var count = scrollView.ViewSize.Height / (ItemHeight - 1) - 1;
                                index = activeIndex + (whichKey == Keys.PageUp ? -count : count);
                            }
                            else
                            {
                                index = newIndex;
                            }
                            break;
                        case Keys.F2:
                            // F2 starts label editing; when BeginLabelEdit reports false the key
                            // goes to the base handling.
                            if (!BeginLabelEdit())
                            {
                                return base.ProcessCmdKey(ref msg, keyData);
                            }
                            return true;
                    }
                }

                if (index.HasValue)
                {
                    var newIndex = index.Value;
                    // Clamped into [0, Count - 1] before the selection moves.
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                    if (newIndex >= itemsCount)
                    {
                        newIndex = itemsCount - 1;
                    }

                    SetSelectionCore(newIndex, shiftOn, ctrlOn);
                    return true;
                }

                return false;
            }

            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                if (fontIconProvider != null)
                {
                    // Font icon glyphs depend on the font, so the glyph renderer is rebuilt before
                    // the row height.
                    ListViewItemGlyphRenderer = ListViewItemGlyphRendererImpl.Create(FontIconProvider, Font) ?? ListViewItemGlyphRendererImpl.Create(ImageProvider);
                }
                ResetItemHeight();
                if (autoscroller != null)
                {
                    autoscroller.UpdateAutoscrollValue();
                }
            }

            protected override void OnHandleCreated(EventArgs e)
            {
                base.OnHandleCreated(e);
                // The autoscroller subclasses this window to receive its posted message, and the
                // scroll view attaches as well; both detach in DestroyHandle.
                autoscroller.Attach();
                scrollView.Attach(this);
            }

            protected override void DestroyHandle()
            {
                autoscroller?.Detach();
                scrollView.Detach();
                base.DestroyHandle();
            }

            protected override void OnPaddingChanged(EventArgs e)
            {
                ScrollView.SetPadding(scrollView, Padding);
                base.OnPaddingChanged(e);
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                // Selected and active rows paint differently with focus, so they repaint on focus
                // changes.
                InvalidateSelectedAndActiveItemsInView();
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                InvalidateSelectedAndActiveItemsInView();
            }

            protected override void OnMouseEnterImpl(EventArgs e)
            {
                var hti = HitTest();
                AssignHotIndex(hti);
                AssignHotCell(hti.CellAddress);
                base.OnMouseEnterImpl(e);
            }

            protected override void OnMouseMoveImpl(MouseEventArgs e)
            {
                // While the drag controller is processing a drag, moves go to it only.
                if (!DragDropMove(e.Location))
                {
                    var hti = HitTest(e.Location);
                    var isLeft = e.Button == MouseButtons.Left;
                    // Ctrl is read from the live keyboard state, since MouseEventArgs carries no
                    // modifiers.
                    var ctrlOn = NativeMethods.GetKeyState((int)Keys.ControlKey) < 0;
                    var itemsProvider = store;

                    AssignHotIndex(hti);
                    AssignHotCell(hti.CellAddress);

                    if (isLeft)
                    {
                        if (canMultiselect && !SingleSelect)
                        {
                            if (hti.HasIndex)
                            {
                                // Drag selection spans anchor to the row under the pointer,
                                // replacing the selection unless Ctrl is held.
                                itemsProvider.AddToSelection(new Range(anchorIndex.GetValueOrDefault(), hti.Index), !ctrlOn);
                            }
                            // Autoscroll runs while the pointer is above or below the pane.
                            autoscroller.Change(e.Y < 0 || ClientSize.Height < e.Y);
                        }
                    }

                    owner.RaiseListViewMouseMove(e, this, false);
                }

                base.OnMouseMoveImpl(e);
            }

            protected override void OnMouseDownImpl(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    var hti = HitTest(e.Location);
                    if (hti.HasIndex)
                    {
                        // Pressing a check box changes no selection; it only sets pressed states.
                        if (hti.Area != ListViewCellArea.Check)
                        {
                            var provider = store;
                            var index = hti.Index;
                            var selected = provider.GetItemState(index).IsSelected;

                            // A press on a selected row with a drag controller pins the drag start
                            // and keeps the selection, so several selected rows can be dragged.
                            if (!SetDragDropPinPoint(selected, e.Location))
                            {
                                if (SingleSelect)
                                {
                                    provider.AddToSelection(index, true);
                                    AssignAnchorIndex(index);
                                }
                                else
                                {
                                    var shiftOn = NativeMethods.GetKeyState((int)Keys.ShiftKey) < 0;
                                    var ctrlOn = NativeMethods.GetKeyState((int)Keys.ControlKey) < 0;

                                    if (shiftOn)
                                    {
                                        if (provider.Count > 0)
                                        {
                                            // Shift-click selects anchor to clicked row, replacing
                                            // the selection unless Ctrl is held; the anchor stays.
                                            provider.AddToSelection(new Range(anchorIndex.GetValueOrDefault(), index), !ctrlOn);
                                        }
                                    }
                                    else
                                    {
                                        var range = new Range(index);
                                        // Ctrl-click on a selected row removes it; any other click
                                        // adds the row, replacing the selection unless Ctrl is
                                        // held.
                                        if (ctrlOn && selected)
                                        {
                                            provider.RemoveFromSelection(range);
                                        }
                                        else
                                        {
                                            provider.AddToSelection(range, !ctrlOn);
                                        }

                                        AssignAnchorIndex(index);
                                    }
                                }
                            }

                            // The row becomes active and drag selection is enabled until mouse-up.
                            ActiveIndex = index;
                            canMultiselect = true;
                        }

                        // The pressed row also gets MouseCheckPressed when the press hit its check
                        // box.
                        mouseDownIndex = hti.NullableIndex;
                        ChangeItemState(mouseDownIndex, GetPressedState(hti.Area), true);
                    }
                    else if (AllowDrop)
                    {
                        // Clicking empty space clears the selection only while drops are allowed,
                        // that is while a drag controller is set.
                        store.ClearSelection();
                    }

                    if (!Focused && CanFocus && CanSelect)
                    {
                        Focus();
                    }

                    // Press cell and time kept for click-to-edit at release.
                    labelEditInfo = new LabelEditInfo(hti, DateTime.Now);
                }

                base.OnMouseDownImpl(e);
            }

            protected override void OnMouseUpImpl(MouseEventArgs e)
            {
                autoscroller.Change(false);
                canMultiselect = false;

                // When a drag was in process the controller resets and the rest of mouse-up is
                // skipped.
                if (!ResetDragDrop())
                {
                    var isLeft = e.Button == MouseButtons.Left;
                    var hti = HitTest(e.Location);
                    var provider = store;

                    if (CheckBoxes && mouseDownIndex.HasValue && isLeft)
                    {
                        // The check toggles only when press and release hit the same row's check
                        // box.
                        if (mouseDownIndex == hti.Index)
                        {
                            if (provider.GetItemState(hti.Index).IsMouseCheckPressed && hti.Area == ListViewCellArea.Check)
                            {
                                provider.SwitchCheckState(hti.Index);
                            }
                        }
                    }
                    ChangeItemState(mouseDownIndex, ListViewItemState.MousePressed | ListViewItemState.MouseCheckPressed, false);
                    mouseDownIndex = null;

                    if (isLeft && labelEditInfo != null && SupportLabelEdit)
                    {
                        var pressHti = (HitTestInfo)(labelEditInfo.Info);
                        var cell = hti.CellAddress;
                        if (cell.HasValue && Equals(cell, pressHti.CellAddress))
                        {
                            // Click-to-edit: press and release on the same column-0 text cell, the
                            // delay check passes and this row is the only selected one.
                            if (cell.Value.X == 0 && hti.Area == ListViewCellArea.Text && pressHti.Area == ListViewCellArea.Text && labelEditInfo.CheckDelay())
                            {
                                if (provider.ContainsInSelection(cell.Value.Y) && provider.Selected.Count == 1)
                                {
                                    BeginLabelEdit();
                                }
                            }
                        }
                    }
                }

                base.OnMouseUpImpl(e);
            }

            protected override void OnMouseLeaveImpl(EventArgs e)
            {
                var hti = HitTest();
                AssignHotIndex(hti);
                AssignHotCell(null);
                base.OnMouseLeaveImpl(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var renderer = Renderer;
                var graphics = e.Graphics;
                var clip = e.ClipRectangle;
                var viewPos = ScrollView.GetPosition(scrollView, true);
                var itemHeight = ItemHeight - 1;
                var absY = clip.Top + viewPos.Y;
                // First row touching the clip; with stride 20, scroll 45 and clip top 10, row 55 /
                // 20 = 2.
                var itemIndex = absY > 0 ? absY / itemHeight : 0;
                var itemsProvider = store;
                var count = itemsProvider.Count;
                // Each row rectangle is ItemHeight tall while rows step by ItemHeight - 1, so
                // neighbours overlap by one pixel.
                var rect = new Rectangle(-viewPos.X, itemHeight * itemIndex - viewPos.Y, scrollView.ContentSize.Width, itemHeight + 1);
                var props = new RenderListViewItemProps(Columns, ListViewItemGlyphRenderer, CheckBoxes, Focused, Font, ShowLines, ShowBands, ClientSize.Width, owner.ListViewAppearanceProvider, owner.HideSelection);
                var deferred = new DeferredRenderer(graphics, clip, props, renderer);
                owner.DrawBackground(graphics, clip);

                for (var i = itemIndex; i < count && rect.Y < clip.Bottom; i++)
                {
                    // Rows are read from the store each paint, with current flags, and told their
                    // index for the renderer.
                    var item = itemsProvider[i];
                    item.Index = i;

                    if (rect.IntersectsWith(clip))
                    {
                        // Normal rows draw immediately; rows with other states are deferred, so
                        // they paint over the normal rows they share a border pixel with.
                        if (item.State.IsNormal)
                        {
                            renderer.RenderItem(new DrawingContext(graphics, rect, clip), item, props);
                        }
                        else
                        {
                            deferred.Push(item, rect);
                        }
                    }
                    rect.Y += itemHeight;
                }
                // Deferred rows draw after all normal rows, the active row last.
                deferred.Render();
                base.OnPaint(e);
            }

            protected override void OnClick(EventArgs e)
            {
                // The click is located from the cursor position at the time of the event; only
                // hits on a row and a column raise the owner's event.
                var point = PointToClient(Control.MousePosition);
                var hti = HitTest(point);
                if (hti.HasIndex && hti.HasColumnIndex)
                {
                    var args = new ListViewItemEventArgs(hti.Index, store[hti.Index].Obj, hti.ColumnIndex, Columns[hti.ColumnIndex], hti.Area);
                    owner.OnListViewItemClick(args);
                }
                base.OnClick(e);
            }

            protected override void OnDoubleClick(EventArgs e)
            {
                var point = PointToClient(Control.MousePosition);
                var hti = HitTest(point);
                if (hti.HasIndex && hti.HasColumnIndex)
                {
                    var args = new ListViewItemEventArgs(hti.Index, store[hti.Index].Obj, hti.ColumnIndex, Columns[hti.ColumnIndex], hti.Area);
                    owner.OnListViewItemDoubleClick(args);
                }
                base.OnDoubleClick(e);
            }

            protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
            {
                DoQueryContinueDrag(qcdevent);
                base.OnQueryContinueDrag(qcdevent);
            }

            protected override void OnDragOver(DragEventArgs drgevent)
            {
                DoDragOver(drgevent);
                base.OnDragOver(drgevent);
            }

            protected override void OnDragDrop(DragEventArgs drgevent)
            {
                DoDragDrop(drgevent);
                base.OnDragDrop(drgevent);
            }

            #endregion Protected Methods

            #region Private Methods

            private object GetSingleSelectedItem()
            {
                var selected = store.Selected;
                // Only with exactly one selected index; in virtual mode the object can still be
                // loading, giving null.
                if (selected.Count == 1)
                {
                    using (var enumerator = selected.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            return enumerator.Current;
                        }
                    }
                }
                return null;
            }

            private void DoLabelEdit()
            {
                var viewPoint = ScrollView.GetPosition(scrollView, true);
                var column = Columns[0];

                // First selected index; BeginLabelEdit has already required exactly one selected
                // object.
                var index = store.SelectionIndices.First();
                var text = store[index].GetValue(column);
                var padding = Renderer.CalculateItemPadding(Font);
                // Column-0 cell with left padding only; if it starts left of the view, the view
                // scrolls so the cell begins at X 1.
                var rectangle = CalculateCellRectangle(new Padding(padding.Left, 0, 0, 0), new Point(0, index));

                if (rectangle.X < 0)
                {
                    ScrollView.SetPosition(scrollView, new Point(viewPoint.X + rectangle.X - 1, viewPoint.Y), true);
                    rectangle.X = 1;
                }

                labelEditor = new LabelEditor(this);
                Controls.Add(labelEditor);
                // The editor width is cut to what remains of the client width.
                labelEditor.Show(column.Format(text), new Rectangle(rectangle.X, rectangle.Y, Math.Min(rectangle.Width, ClientSize.Width - rectangle.X), rectangle.Height), true, true);
            }

            private int CalculateItemHeight()
            {
                var font = owner.Font;

                var result = font.Height;

                var columns = owner.Columns;
                if (columns != null)
                {
                    // Column renderers can raise the minimum row height.
                    foreach (var column in columns)
                    {
                        var renderer = column.Renderer;

                        if (renderer != null)
                        {
                            var itemHeight = renderer.DesiredItemHeight;
                            if (result < itemHeight)
                            {
                                result = itemHeight;
                            }
                        }
                    }
                }

                var imageProvider = ImageProvider;
                if (imageProvider != null)
                {
                    result = Math.Max(result, imageProvider.ImageSize.Height + 2);
                }

                if (CheckBoxes)
                {
                    result = Math.Max(result, WindowsCheckBoxRenderer.GlyphSize.Height + 2);
                }

                // Tools combines the font with the largest minimum found into the final row
                // height.
                return Tools.CalculateListViewItemHeight(font, result);
            }

            private HitTestInfo HitTest(Point? point = null)
            {
                var currentPoint = point ?? PointToClient(Control.MousePosition);
                int currentIndex;
                if (TryGetItemFromPoint(currentPoint, out currentIndex))
                {
                    int columnIndex;
                    // The cell area is worked out only for column 0; other columns count as Text,
                    // and a row without a column gives NoWhere.
                    return TryGetColumnFromPoint(currentPoint, out columnIndex)
                        ? new HitTestInfo(currentIndex, columnIndex, columnIndex == 0 ? GetCellArea(currentPoint) : ListViewCellArea.Text)
                        : new HitTestInfo(currentIndex, -1, ListViewCellArea.NoWhere);
                }
                return new HitTestInfo(-1, -1, ListViewCellArea.NoWhere);
            }

            private void AssignHotIndex(HitTestInfo hti)
            {
                var index = hti.NullableIndex;
                HotIndex = index;
                // HotCheck is set only while the pointer is over the check box.
                switch (hti.Area)
                {
                    case ListViewCellArea.Check:
                        ChangeItemState(index, ListViewItemState.HotCheck, true);
                        break;
                    case ListViewCellArea.Image:
                    case ListViewCellArea.Text:
                    case ListViewCellArea.NoWhere:
                        ChangeItemState(index, ListViewItemState.HotCheck, false);
                        break;
                }
            }

            private void AssignAnchorIndex(int? index)
            {
                anchorIndex = index;
            }

            private void AssignHotCell(Point? value)
            {
                // Any cell change hides the tooltip; a new one is shown if needed.
                if (!Equals(hotCell, value))
                {
                    HideToolTip();

                    hotCell = value;
                    if (hotCell != null)
                    {
                        var cellAddress = hotCell.Value;
                        var column = Columns[cellAddress.X];
                        var columnRenderer = column.Renderer;
                        var font = Font;

                        var padding = Renderer.CalculateItemPadding(font);
                        var item = store[cellAddress.Y].GetValue(column);

                        var cellRect = CalculateCellRectangle(padding, cellAddress);
                        bool tooltipRequested;
                        string tooltipText;

                        // Without a column renderer the tooltip appears when the formatted text is
                        // wider than the cell; a renderer decides for its own cells.
                        if (columnRenderer == null)
                        {
                            tooltipText = column.Format(item);
                            using (var graphics = CreateGraphics())
                            {
                                tooltipRequested = cellRect.Width < graphics.MeasureText(tooltipText, font).Width;
                            }
                        }
                        else
                        {
                            using (var graphics = CreateGraphics())
                            {
                                tooltipRequested = columnRenderer.TryGetToolTip(new DrawingContext(graphics, cellRect, cellRect), item, new RenderListViewCellProps(font, Color.Black, owner.ListViewAppearanceProvider), out tooltipText);
                            }
                        }

                        // No tooltips are shown while progress is visible.
                        if (tooltipRequested && progressCounter == 0)
                        {
                            ShowToolTip(tooltipText, cellRect, false);
                        }
                    }
                }
            }

            private void ChangeItemState(int? index, ListViewItemState state, bool include)
            {
                if (index != null)
                {
                    var provider = store;
                    var itemIndex = index.Value;
                    // Out-of-range rows are ignored, and repaint happens only when the store
                    // reports a visible state change.
                    if (itemIndex >= 0 && itemIndex < provider.Count && provider.SetItemState(itemIndex, state, include))
                    {
                        InvalidateItems(itemIndex, itemIndex);
                    }
                }
            }

            private void UpdateContentSize()
            {
                var provider = store;
                var itemHeight = ItemHeight;
                // Height is Count * stride + 1; ten rows of 21 pixels give 201.
                var size = new Size(ContentWidth, provider.Count * (itemHeight - 1) + 1);
                scrollView.ContentSize = size;
            }

            private void InvalidateSelectedAndActiveItemsInView()
            {
                var viewPos = ScrollView.GetPosition(scrollView, true);
                var itemHeight = ItemHeight - 1;
                var itemIndex = viewPos.Y > 0 ? viewPos.Y / itemHeight : 0;
                var itemsProvider = store;
                var count = itemsProvider.Count;
                var height = Height;
                var rect = new Rectangle(-viewPos.X, itemHeight * itemIndex - viewPos.Y, scrollView.ContentSize.Width, itemHeight + 1);

                // Walks the visible rows and repaints only selected or active ones.
                for (var i = itemIndex; i < count && rect.Y < height; i++)
                {
                    var state = itemsProvider.GetItemState(i);
                    if (state.IsSelected || state.IsActive)
                    {
                        InvalidateView(rect);
                    }
                    rect.Y += itemHeight;
                }
            }

            private void CreateProgressWindow()
            {
                // Without an animatable no window is created, though the counter still counts.
                if (Animatable != null)
                {
                    if (progress == null)
                    {
                        progress = new ProgressWindow(this, Animatable);
                    }
                    progress.Run();
                }
            }

            private void DestroyProgressWindow()
            {
                // Closed and disposed, then forgotten, so a later ShowProgress creates a new
                // window.
                using (progress)
                {
                    if (progress != null)
                    {
                        progress.Close();
                    }
                    progress = null;
                }
            }

            private void CoerceHotActiveAndAnchorItems(int? test)
            {
                // Null clears anchor, hot and active rows; an index clears only those equal to it.
                if (test == null || test == anchorIndex)
                {
                    AssignAnchorIndex(null);
                }
                if (test == null || test == HotIndex)
                {
                    HotIndex = null;
                    AssignHotCell(null);
                }
                if (test == null || test == ActiveIndex)
                {
                    ActiveIndex = null;
                }
            }

            private void SetSelectionCore(int index, bool shiftOn, bool ctrlOn)
            {
                // SingleSelect replaces and anchors; Shift selects anchor to index replacing the
                // rest; plain moves replace and anchor; Ctrl alone only moves the active row.
                if (SingleSelect)
                {
                    store.AddToSelection(index, true);
                    AssignAnchorIndex(index);
                }
                else if (shiftOn)
                {
                    store.AddToSelection(new Range(anchorIndex.GetValueOrDefault(), index), true);
                }
                else if (!ctrlOn)
                {
                    store.AddToSelection(new Range(index), true);
                    AssignAnchorIndex(index);
                }
                ActiveIndex = index;
            }

            private Rectangle CalculateCellRectangle(Padding padding, Point cellAddress)
            {
                var columns = Columns;
                var width = columns[cellAddress.X].Width;
                var itemHeight = ItemHeight - 1;
                var viewPoint = ScrollView.GetPosition(scrollView, true);
                var i = 0;
                var x = cellAddress.X;
                var newX = 0;
                // X offset is the sum of widths of the columns before this one.
                for (; i < x; i++)
                {
                    newX += columns[i].Width;
                }

                var rectangle = new Rectangle(-viewPoint.X + padding.Left + newX, itemHeight * cellAddress.Y + padding.Top - viewPoint.Y, width - padding.Horizontal, itemHeight + 1 - padding.Vertical);
                if (cellAddress.X == 0)
                {
                    var imageProvider = ImageProvider;

                    // Column 0 text starts after the check box, with extra left padding when no
                    // image follows, and after the image.
                    if (CheckBoxes)
                    {
                        var glyphSize = WindowsCheckBoxRenderer.GlyphSize;
                        var checkBoxWidth = glyphSize.Width + padding.Horizontal;
                        if (imageProvider == null)
                        {
                            checkBoxWidth += padding.Left;
                        }
                        rectangle.X += checkBoxWidth;
                        rectangle.Width -= checkBoxWidth;
                    }

                    if (imageProvider != null)
                    {
                        var imageSize = imageProvider.ImageSize;
                        var imageWidth = imageSize.Width + padding.Horizontal + padding.Left;
                        rectangle.X += imageWidth;
                        rectangle.Width -= imageWidth;
                    }
                }
                return rectangle;
            }

            private bool SetDragDropPinPoint(bool selected, Point location)
            {
                var dragDropController = owner.DragDropController;
                if (dragDropController != null)
                {
                    // Only presses on selected rows start a drag.
                    if (selected)
                    {
                        dragDropController.SetPinPoint(owner, location);
                        return true;
                    }
                }
                return false;
            }

            private bool ResetDragDrop()
            {
                var dragDropController = owner.DragDropController;
                if (dragDropController != null && dragDropController.Process)
                {
                    dragDropController.Reset();
                    return true;
                }
                return false;
            }

            private bool DragDropMove(Point location)
            {
                var dragDropController = owner.DragDropController;
                if (dragDropController != null && dragDropController.Process)
                {
                    dragDropController.DoDragDrop(location);
                    return true;
                }
                return false;
            }

            private void DoQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
            {
                owner.DragDropController?.QueryContinueDrag(owner, qcdevent);
            }

            private void DoDragOver(DragEventArgs drgevent)
            {
                owner.DragDropController?.DragOver(owner, drgevent);
            }

            private void DoDragDrop(DragEventArgs drgevent)
            {
                owner.DragDropController?.DragDrop(owner, drgevent);
            }

            #endregion Private Methods

            #region Implicit Implementation

            bool IScrollViewOwner.SelfScroll
            {
                get
                {
                    // The scroll view moves the content itself, so Scroll is never called.
                    return false;
                }
            }

            void IScrollViewOwner.Scroll(ScrollTypes type, int value)
            {
                throw new NotSupportedException();
            }

            void IScrollViewOwner.NotifyScroll(ScrollTypes type)
            {
                // Horizontal scrolling moves the header to stay aligned with the cells.
                if ((type & ScrollTypes.Horizontal) == ScrollTypes.Horizontal)
                {
                    owner.UpdateHeaderOffset();
                }
            }

            private static ListViewItemState GetPressedState(ListViewCellArea area)
            {
                var result = ListViewItemState.MousePressed;
                if (area == ListViewCellArea.Check)
                {
                    result |= ListViewItemState.MouseCheckPressed;
                }
                return result;
            }

            #endregion Implicit Implementation

            #region DeferredRenderer

            /// <summary>
            /// Collects rows with non-normal states during a paint and draws them after the normal
            /// rows; one active row is kept apart and drawn last, a second active row replacing the
            /// first.
            /// </summary>
            private class DeferredRenderer
            {
                private readonly Graphics graphics;
                private readonly RenderListViewItemProps props;
                private readonly Rectangle clip;
                private readonly List<Item> items;
                private readonly IListViewRenderer renderer;
                private Item active;

                public DeferredRenderer(Graphics graphics, Rectangle clip, RenderListViewItemProps props, IListViewRenderer renderer)
                {
                    this.graphics = graphics;
                    this.props = props;
                    this.clip = clip;
                    this.renderer = renderer;
                    items = new List<Item>();
                }

                public void Push(IListViewItem item, Rectangle rect)
                {
                    var deferred = new Item(item, rect);

                    if (item.State.IsActive)
                    {
                        active = deferred;
                    }
                    else
                    {
                        items.Add(deferred);
                    }
                }

                public void Render()
                {
                    foreach (var item in items)
                    {
                        renderer.RenderItem(new DrawingContext(graphics, item.Rect, clip), item.Lvi, props);
                    }

                    // With no active row the default Item has a null row and nothing more is
                    // drawn.
                    var lvi = active.Lvi;
                    if (lvi != null)
                    {
                        renderer.RenderItem(new DrawingContext(graphics, active.Rect, clip), lvi, props);
                    }
                }

                #region Item

                private struct Item
                {
                    public readonly IListViewItem Lvi;
                    public readonly Rectangle Rect;

                    public Item(IListViewItem lvi, Rectangle rect)
                    {
                        Lvi = lvi;
                        Rect = rect;
                    }
                }

                #endregion Item
            }

            #endregion DeferredRenderer

            #region Autoscroller

            /// <summary>
            /// Timer-driven scrolling while drag selection goes past the top or bottom: the timer
            /// thread posts a private message to the pane's window, so scrolling and selection run
            /// on the UI thread in WndProc.
            /// </summary>
            private class Autoscroller : NativeWindow, IDisposable
            {
                #region Constants and Fields

                private const int ReflectAutoscroll = 0x2222;
                private const int AutoscrollTimeout = 200;

                private readonly ItemsView owner;
                private System.Threading.Timer timer;
                private bool autoscrolling;
                /// <summary>
                /// Replaced in the constructor by twice the row height.
                /// </summary>
                private int autoscrollValue = 300;

                #endregion

                #region Constructors and Destructors

                public Autoscroller(ItemsView owner)
                {
                    this.owner = owner;
                    UpdateAutoscrollValue();
                }

                ~Autoscroller()
                {
                    Dispose(false);
                }

                #endregion

                #region Public Methods

                public void UpdateAutoscrollValue()
                {
                    // The scroll step per tick; rows of 21 pixels give 42.
                    autoscrollValue = owner.ItemHeight*2;
                }

                public void Attach()
                {
                    AssignHandle(owner.Handle);
                }

                public void Detach()
                {
                    ReleaseHandle();
                }

                public void Change(bool autoscroll)
                {
                    // Repeated requests for the same mode do nothing, so only one timer exists.
                    if (autoscrolling == autoscroll)
                    {
                        return;
                    }

                    autoscrolling = autoscroll;
                    if (autoscrolling)
                    {
                        // AutoscrollTimeout is both the first delay and the period, in
                        // milliseconds.
                        timer = new System.Threading.Timer(AutoscrollCallBack, null, AutoscrollTimeout, AutoscrollTimeout);
                    }
                    else
                    {
                        // Stopping disposes and forgets the timer.
                        using (timer)
                        {
                            timer = null;
                        }
                    }
                }

                #endregion

                #region Private Methods

                protected override void WndProc(ref Message m)
                {
                    if (m.Msg == ReflectAutoscroll)
                    {
                        ProcessAutoscroll();
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                }

                private void Dispose(bool disposing)
                {
                    if (disposing)
                    {
                        using (timer)
                        {
                            timer = null;
                        }
                    }
                }

                private void AutoscrollCallBack(object state)
                {
                    NativeMethods.PostMessage(this, ReflectAutoscroll);
                }

                private void ProcessAutoscroll()
                {
                    var localPoint = owner.PointToClient(Control.MousePosition);
                    var height = owner.ClientSize.Height;
                    // Only while the pointer is outside the pane vertically: scroll one step
                    // toward it, then select anchor to the row now under the pointer, replacing
                    // the selection.
                    if (localPoint.Y < 0 || height < localPoint.Y)
                    {
                        var scrollView = owner.scrollView;
                        var positionY = ScrollView.GetPositionY(scrollView, true);
                        ScrollView.SetPositionY(scrollView, positionY + (localPoint.Y < 0 ? -autoscrollValue : autoscrollValue), true);
                        int index;
                        if (owner.TryGetItemFromPoint(localPoint, out index))
                        {
                            owner.store.AddToSelection(new Range(owner.anchorIndex.GetValueOrDefault(), index), true);
                        }
                    }
                }

                #endregion

                #region Implicit Implementation

                #region IDisposable Members

                public void Dispose()
                {
                    Dispose(true);
                    // Dispose releases the timer and skips the finalizer.
                    GC.SuppressFinalize(this);
                }

                #endregion IDisposable Members

                #endregion Implicit Implementation
            }

            #endregion Autoscroller

            #region ScrollElementInformation

            /// <summary>
            /// Describes one row to ScrollView.EnsureVisible; Overlapped 1 matches the shared pixel
            /// between rows.
            /// </summary>
            private struct ScrollElementInformation : IScrollElementInformation
            {
                #region Constants and Fields

                private readonly int index;

                private readonly int itemHeight;

                private readonly int count;

                #endregion

                #region Constructors and Destructors

                public ScrollElementInformation(int index, int itemHeight, int count)
                {
                    this.index = index;
                    this.itemHeight = itemHeight;
                    this.count = count;
                }

                #endregion

                #region Implicit Implementation

                #region IScrollElementInformation Members

                public int Index
                {
                    get
                    {
                        return index;
                    }
                }

                public int ItemHeight
                {
                    get
                    {
                        return itemHeight;
                    }
                }

                public int Count
                {
                    get
                    {
                        return count;
                    }
                }

                public int Overlapped
                {
                    get
                    {
                        return 1;
                    }
                }

                #endregion IScrollElementInformation Members

                #endregion Implicit Implementation
            }

            #endregion ScrollElementInformation

            #region HitTestInfo

            /// <summary>
            /// Result of a hit test; -1 marks a missing row or column.
            /// </summary>
            private struct HitTestInfo
            {
                private readonly int index;
                private readonly int columnIndex;
                private readonly ListViewCellArea area;

                public HitTestInfo(int index, int columnIndex, ListViewCellArea area)
                {
                    this.index = index;
                    this.columnIndex = columnIndex;
                    this.area = area;
                }

                public int Index
                {
                    get
                    {
                        return index;
                    }
                }

                public bool HasIndex
                {
                    get
                    {
                        return index != -1;
                    }
                }

                public int? NullableIndex
                {
                    get
                    {
                        return HasIndex ? index : (int?)null;
                    }
                }

                public int ColumnIndex
                {
                    get
                    {
                        return columnIndex;
                    }
                }

                public bool HasColumnIndex
                {
                    get
                    {
                        return columnIndex != -1;
                    }
                }

                public ListViewCellArea Area
                {
                    get
                    {
                        return area;
                    }
                }

                public Point? CellAddress
                {
                    get
                    {
                        // Cell address as (column, row), null when either part is missing.
                        return HasIndex && HasColumnIndex
                               ? new Point(columnIndex, index)
                               : (Point?)null;
                    }
                }
            }

            #endregion HitTestInfo
        }

        #endregion ItemsView

        #region Header

        /// <summary>
        /// Column header strip: Items form a singly linked list starting at first, laid out left to
        /// right from offset, which is minus the horizontal scroll. Mouse input goes to one
        /// MouseConsumer at a time: a Resizer near a column's right edge, the Item itself for
        /// hover, sort and filter, or a Reorderer once a pressed column is dragged. Layout changes
        /// report the total width to the owner, so rows span the columns.
        /// </summary>
        private class Header : ControlBase
        {
            #region Constants and Fields

            /// <summary>
            /// The resize zone reaches ResizerSize pixels each side of a right edge; ReordererSize
            /// is half the side of the square the pointer must leave before reordering starts.
            /// </summary>
            private const int ResizerSize = 2;
            private const int ReordererSize = 3;

            private readonly ListView owner;
            private int offset;
            private Item first;
            private MouseConsumer mouseConsumer;
            /// <summary>
            /// Nesting count from column batches; ArrangeHeaders does nothing while it is above
            /// zero.
            /// </summary>
            private int lockChanged;

            #endregion Constants and Fields

            #region Constructors and Destructors

            public Header(ListView owner)
            {
                this.owner = owner;

                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.Selectable, false);
                TabStop = false;
            }

            #endregion Constructors and Destructors

            #region Public Properties

            public int DesiredWidth
            {
                get
                {
                    var width = 0;
                    // Sum of all column widths; the owner uses it as the rows' content width.
                    Enumerate(first, h => { width += h.Width; });
                    return width;
                }
            }

            #endregion Public Properties

            #region Protected Properties

            protected override LayoutItemType LayoutItemType
            {
                get
                {
                    return LayoutItemType.Group;
                }
            }

            #endregion Protected Properties

            #region Private Properties

            private IListViewRenderer Renderer
            {
                get
                {
                    return owner.CurrentRenderer;
                }
            }

            private Point? PinPoint { get; set; }

            #endregion Private Properties

            #region Public Methods

            public void ApplyFont(Font font)
            {
                Font = font;
                ArrangeHeaders(false);
            }

            public void LockChanged()
            {
                lockChanged++;
            }

            public void UnlockChanged()
            {
                if (lockChanged > 0)
                {
                    // The last unlock lays out once and updates the content width.
                    if (--lockChanged == 0)
                    {
                        ArrangeHeaders(true);
                    }
                }
            }

            public void AssignOffset(int value)
            {
                if (offset == value)
                {
                    return;
                }

                offset = value;
                ArrangeHeaders(false);
            }

            #region Items

            public void AddItem(ListViewColumn column)
            {
                if (column == null)
                {
                    throw new ArgumentNullException("column");
                }

                // Adding the same column twice throws.
                if (GetHeaderBy(first, column) != null)
                {
                    throw new ArgumentException("column");
                }

                Append(ref first, new Item(this, column));

                ArrangeHeaders(true);
            }

            public void RemoveItem(ListViewColumn column)
            {
                var header = GetHeaderBy(first, column);
                if (header != null)
                {
                    // Column events are detached before the item is unlinked.
                    header.DetachEvents();
                    Remove(ref first, header);
                    ArrangeHeaders(true);
                }
            }

            public void ClearItems()
            {
                var items = first;
                first = null;

                // The list is detached first, then every item's events.
                Enumerate(items, h => { h.DetachEvents(); });

                ArrangeHeaders(true);
            }

            #region ToolTips

            public bool TranslateMessageToFilter(ref Message msg)
            {
                // Each item's filter gets the message in list order.
                var header = first;
                while (header != null)
                {
                    bool result;
                    if (header.TryTranslateMessageToFilter(ref msg, out result))
                    {
                        return result;
                    }
                    header = header.Next;
                }
                return false;
            }

            #endregion ToolTips

            #endregion

            #endregion Public Methods

            #region Protected Methods

            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                ArrangeHeaders(false);
            }

            protected override void OnMouseEnterImpl(EventArgs e)
            {
                var point = PointToClient(Control.MousePosition);
                var buttons = Control.MouseButtons;

                // A resize zone takes priority over the header under the pointer.
                AssignMouseConsumer(GetResizer(point) ?? GetHeader(point), point, buttons);

                base.OnMouseEnterImpl(e);
            }

            protected override void OnMouseMoveImpl(MouseEventArgs e)
            {
                var point = e.Location;
                var button = e.Button;

                // While capture is held, a hovering Item is replaced by a Reorderer once the
                // pointer leaves the press square; otherwise the consumer is chosen again, and
                // when it is unchanged it gets the move.
                if (Capture && !HasToolTipMessage)
                {
                    if (mouseConsumer != null && !mouseConsumer.CanCapture)
                    {
                        var reorderer = GetReorderer(point);
                        if (reorderer != null)
                        {
                            // The old consumer gets a release with no button, clearing pressed
                            // flags without sorting or opening its filter.
                            mouseConsumer.MouseUp(point, MouseButtons.None);
                            AssignMouseConsumer(reorderer, point, button);
                        }
                    }

                    MouseConsumerMove(point, button);
                }
                else if (!AssignMouseConsumer(GetResizer(point) ?? GetHeader(point), point, button))
                {
                    MouseConsumerMove(point, button);
                }

                owner.RaiseListViewMouseMove(e, this, false);

                base.OnMouseMoveImpl(e);
            }

            protected override void OnMouseDownImpl(MouseEventArgs e)
            {
                var itemsView = owner.itemsView;

                // Pressing the header focuses the items pane.
                if (!itemsView.Focused)
                {
                    itemsView.Focus();
                }

                var point = e.Location;
                var button = e.Button;

                if (button == MouseButtons.Left)
                {
                    // Press point for the reorder threshold.
                    PinPoint = point;
                }

                MouseConsumerDown(point, button);

                base.OnMouseDownImpl(e);
            }

            protected override void OnMouseUpImpl(MouseEventArgs e)
            {
                PinPoint = null;

                MouseConsumerUp(e.Location, e.Button);

                base.OnMouseUpImpl(e);
            }

            protected override void OnMouseLeaveImpl(EventArgs e)
            {
                // Leaving drops the consumer, which ends any reorder, and reports the leave to the
                // owner.
                AssignMouseConsumer(null, PointToClient(Control.MousePosition), Control.MouseButtons);
                owner.RaiseListViewMouseMove(null, this, true);
                base.OnMouseLeaveImpl(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var graphics = e.Graphics;
                var client = ClientRectangle;
                var clip = e.ClipRectangle;

                // Nothing to draw for an empty client area or clip.
                if (client.IsDegenerated() || clip.IsDegenerated() || !client.IntersectsWith(clip))
                {
                    return;
                }

                // Background, header background, each header, then the dragged reorder image on
                // top.
                owner.DrawBackground(graphics, clip);
                Renderer.RenderHeaderBackground(new DrawingContext(graphics, client, clip));

                Enumerate(first, h => RenderHeader(h, graphics, clip));
                RenderMouseConsumer(graphics, clip);
            }

            private void RenderMouseConsumer(Graphics graphics, Rectangle clip)
            {
                var reorderer = mouseConsumer as Reorderer;
                if (reorderer != null)
                {
                    if (reorderer.Bounds.IntersectsWith(clip))
                    {
                        reorderer.Paint(graphics, clip);
                    }
                }
            }

            #endregion Protected Methods

            #region Private Methods

            /// <summary>
            /// Returns false when the consumer is unchanged. The old consumer gets MouseLeave, a
            /// Reorderer is ended (committing its position) and disposed; the new one gets
            /// MouseEnter, and a Reorderer begins by hiding its column. The cursor follows the
            /// consumer.
            /// </summary>
            private bool AssignMouseConsumer(MouseConsumer consumer, Point point, MouseButtons buttons)
            {
                if (Equals(mouseConsumer, consumer))
                {
                    return false;
                }

                var oldConsumer = mouseConsumer;

                mouseConsumer = consumer;

                if (oldConsumer != null)
                {
                    oldConsumer.MouseLeave();
                    using (oldConsumer as IDisposable)
                    {
                        var reorderer = oldConsumer as Reorderer;
                        if (reorderer != null)
                        {
                            reorderer.End();
                        }
                    }
                }
                if (mouseConsumer != null)
                {
                    mouseConsumer.MouseEnter(point, buttons);

                    var reorderer = mouseConsumer as Reorderer;
                    if (reorderer != null)
                    {
                        reorderer.Begin();
                    }
                }
                Cursor = mouseConsumer == null || mouseConsumer.Cursor == null ? DefaultCursor : mouseConsumer.Cursor;
                return true;
            }

            private void MouseConsumerMove(Point point, MouseButtons buttons)
            {
                if (mouseConsumer != null)
                {
                    mouseConsumer.MouseMove(point, buttons);
                }
            }

            private void MouseConsumerDown(Point point, MouseButtons buttons)
            {
                if (mouseConsumer != null)
                {
                    mouseConsumer.MouseDown(point, buttons);
                }
            }

            private void MouseConsumerUp(Point point, MouseButtons buttons)
            {
                if (mouseConsumer != null)
                {
                    mouseConsumer.MouseUp(point, buttons);
                    if (mouseConsumer.CanCapture)
                    {
                        // After a capturing consumer such as a resizer is released, the consumer
                        // is chosen again at the pointer.
                        AssignMouseConsumer(GetResizer(point) ?? GetHeader(point), point, buttons);
                    }
                }
            }

            private Item GetHeader(Point point)
            {
                Item item = null;
                // First header whose bounds contain the point.
                Enumerate(first, h => HeaderFromPoint(h, point, out item));
                return item;
            }

            private MouseConsumer GetResizer(Point point)
            {
                MouseConsumer consumer = null;
                // The scan stops at the first header where the point lies left of it or in its
                // resize zone; only the zone yields a Resizer, so bounds 0..100 give a zone of X
                // 98 to 101.
                Enumerate(first, h => CheckResizeArea(h, point, mouseConsumer, out consumer));
                return consumer;
            }

            private Reorderer GetReorderer(Point point)
            {
                if (PinPoint != null)
                {
                    var pinPoint = PinPoint.Value;
                    // Square of side 6 around the press; a press at (50,10) gives (47,7,6,6).
                    var pinRectangle = new Rectangle(pinPoint.X - ReordererSize, pinPoint.Y - ReordererSize, ReordererSize * 2, ReordererSize * 2);

                    if (!pinRectangle.Contains(point))
                    {
                        var header = GetHeader(point);
                        // Reordering requires AllowColumnReorder and a header under the pointer.
                        if (header != null && owner.AllowColumnReorder)
                        {
                            return new Reorderer(this, header);
                        }
                    }
                }
                return null;
            }

            private void ArrangeHeaders(bool updateContentWidth)
            {
                if (lockChanged > 0)
                {
                    return;
                }

                // With offset -40 and widths 100 and 80, headers start at X -40 and 60.
                var left = offset;
                var height = Tools.CalculateHeaderHeight(Font);

                Enumerate(first, h =>
                                 {
                                     var width = h.Width;
                                     h.Bounds = new Rectangle(left, 0, width, height);
                                     left += width;
                                 });

                Invalidate();

                if (updateContentWidth)
                {
                    // Only changes that alter total width update the content width.
                    owner.UpdateContentWidth();
                }
            }

            private void RaiseListViewColumnChanged(ListViewColumn column)
            {
                owner.OnListViewColumnWidthChanged(column);
            }

            private void SwapItem(Item h1, Item h2)
            {
                // Relayout only when the swap happened.
                if (Swap(ref first, h1, h2))
                {
                    ArrangeHeaders(false);
                }
            }

            private void ReorderItem(Item item)
            {
                var column = item.Column;
                // The item's final list position becomes the column index.
                var index = IndexOf(first, item);
                owner.SetColumnIndex(index, column);
            }

            #endregion Private Methods

            #region Static Methods

            private static bool RenderHeader(Item item, Graphics graphics, Rectangle clip)
            {
                var bounds = item.Bounds;

                // Returns true to stop the walk once a header starts right of the clip.
                if (clip.Right < bounds.Left)
                {
                    return true;
                }

                if (bounds.IntersectsWith(clip))
                {
                    item.Paint(graphics, clip);
                }
                return false;
            }

            private static bool HeaderFromPoint(Item item, Point point, out Item test)
            {
                if (item.Bounds.Contains(point))
                {
                    test = item;
                    return true;
                }
                test = null;
                return false;
            }

            private static bool CheckResizeArea(Item item, Point point, MouseConsumer current, out MouseConsumer @new)
            {
                var bounds = item.Bounds;
                var resizerBounds = new Rectangle(bounds.Right - ResizerSize, bounds.Top, ResizerSize * 2, bounds.Height);
                var resizerContains = resizerBounds.Contains(point);

                if (point.X < bounds.Left || resizerContains)
                {
                    // Reuses the current Resizer for the same item so a drag keeps its start
                    // values.
                    @new = !resizerContains ? null : Resizer.MatchOrCreate(current as Resizer, item);
                    return true;
                }
                @new = null;
                return false;
            }

            #region Collection Helpers

            /// <summary>
            /// Returns the item before child; null when child is first or not in the list.
            /// </summary>
            private static Item GetHeaderBy(Item item, Item child)
            {
                Item previous = null;
                while (item != null)
                {
                    if (Equals(item, child))
                    {
                        return previous;
                    }
                    previous = item;
                    item = item.Next;
                }
                return null;
            }

            private static Item GetHeaderBy(Item item, ListViewColumn column)
            {
                while (item != null)
                {
                    if (item.Column == column)
                    {
                        return item;
                    }
                    item = item.Next;
                }
                return null;
            }

            private static void Enumerate(Item item, Action<Item> action)
            {
                while (item != null)
                {
                    action(item);
                    item = item.Next;
                }
            }

            private static void Enumerate(Item item, Predicate<Item> predicate)
            {
                while (item != null)
                {
                    if (predicate(item))
                    {
                        break;
                    }
                    item = item.Next;
                }
            }

            private static int IndexOf(Item item, Item child)
            {
                var index = 0;
                while (item != null)
                {
                    if (Equals(item, child))
                    {
                        return index;
                    }
                    index++;
                    item = item.Next;
                }
                return -1;
            }

            private static void Append(ref Item first, Item child)
            {
                Item last = null;
                var item = first;
                while (item != null)
                {
                    last = item;
                    item = item.Next;
                }

                if (last == null)
                {
                    first = child;
                }
                else
                {
                    last.Next = child;
                }
            }

            private static void Remove(ref Item first, Item child)
            {
                Item previous = null;
                var item = first;
                while (item != null && item != child)
                {
                    previous = item;
                    item = item.Next;
                }

                if (previous == null)
                {
                    first = child.Next;
                }
                else
                {
                    previous.Next = child.Next;
                }
            }

            /// <summary>
            /// Swaps two items in the list, fixing links for adjacent cases, so A,B,C with A and B
            /// swapped becomes B,A,C; returns false for the same item, null or items not in the
            /// list.
            /// </summary>
            private static bool Swap(ref Item first, Item h1, Item h2)
            {
                if (h1 == h2)
                {
                    return false;
                }
                if (h1 == null || h2 == null)
                {
                    return false;
                }

                var left = GetHeaderBy(first, h1);
                var right = GetHeaderBy(first, h2);

                // An item without a predecessor must be first, otherwise it is not in the list.
                if ((left == null && right == null) || (left == null && h1 != first) || (right == null && h2 != first))
                {
                    return false;
                }

                // leftEqualRight means h1 directly precedes h2; rightEqualLeft means h2 directly
                // precedes h1.
                var leftEqualRight = h1 == right;
                var rightEqualLeft = h2 == left;

                var temp = leftEqualRight ? h1 : h1.Next;
                h1.Next = rightEqualLeft ? h2 : h2.Next;
                h2.Next = temp;

                if (left == null)
                {
                    first = h2;

                    if (!leftEqualRight)
                    {
                        right.Next = h1;
                    }
                }
                else
                {
                    if (!rightEqualLeft)
                    {
                        left.Next = h2;
                    }

                    if (right == null)
                    {
                        first = h1;
                    }
                    else if (!leftEqualRight)
                    {
                        right.Next = h1;
                    }
                }
                return true;
            }

            #endregion Collection Helpers

            #endregion Static Methods

            #region Item

            /// <summary>
            /// One column header: wraps its column, holds hover, press, sort and filter flags, and
            /// acts as a mouse consumer. It subscribes to caption, width, sort and filter changes
            /// on creation, so DetachEvents must run when it is removed.
            /// </summary>
            private class Item : MouseConsumer, IListViewHeader
            {
                #region Constants and Fields

                private readonly Header header;
                private readonly ListViewColumn column;
                private readonly Filter filter;
                /// <summary>
                /// Counter batching several state changes into one repaint.
                /// </summary>
                private int lockInvalidate;
                private ListViewHeaderState state;
                private bool isVisible;

                #endregion Constants and Fields

                #region Constructors and Destructors

                public Item(Header header, ListViewColumn column)
                {
                    this.header = header;
                    this.column = column;
                    isVisible = true;
                    // Starts with the column's current sort direction.
                    state = SortState | ListViewHeaderState.Normal;
                    filter = new Filter(column.Filterable, this);

                    AttachEvents();
                }

                #endregion Constructors and Destructors

                #region Public Properties

                public ListViewColumn Column
                {
                    get
                    {
                        return column;
                    }
                }

                public int Width
                {
                    get
                    {
                        return column.Width;
                    }

                    set
                    {
                        column.Width = value;
                    }
                }

                public bool IsVisible
                {
                    private get
                    {
                        return isVisible;
                    }
                    set
                    {
                        if (isVisible == value)
                        {
                            return;
                        }

                        isVisible = value;
                        Invalidate();
                    }
                }

                public Rectangle Bounds { get; set; }

                public Item Next { get; set; }

                /// <summary>
                /// False, so while a button is held the header can replace this item with a
                /// Reorderer.
                /// </summary>
                public override bool CanCapture
                {
                    get
                    {
                        return false;
                    }
                }

                #endregion Public Properties

                #region Private Properties

                private ListViewHeaderState SortState
                {
                    get
                    {
                        var sortable = column.Sortable;
                        if (sortable != null)
                        {
                            switch (sortable.Order)
                            {
                                case SortOrder.Ascending:
                                    return ListViewHeaderState.SortedUp;
                                case SortOrder.Descending:
                                    return ListViewHeaderState.SortedDown;
                            }
                        }
                        return ListViewHeaderState.Normal;
                    }
                }

                private IListViewRenderer Renderer
                {
                    get
                    {
                        return header.Renderer;
                    }
                }

                #endregion Private Properties

                #region Public Methods

                public bool TryTranslateMessageToFilter(ref Message msg, out bool result)
                {
                    return filter.TryTranslateMessageToFilter(ref msg, out result);
                }

                public override void MouseEnter(Point point, MouseButtons buttons)
                {
                    // Tooltip only with no button down and a truncated caption.
                    if (buttons == MouseButtons.None && ShouldShowToolTip())
                    {
                        header.ShowToolTip(Text);
                    }
                    MouseMove(point, buttons);
                }

                public override void MouseMove(Point point, MouseButtons buttons)
                {
                    var invalidate = false;

                    LockInvalidate();
                    try
                    {
                        // Hot over the header, FilterHot over the filter button with no buttons
                        // down; one repaint covers both.
                        invalidate |= ChangeState(ListViewHeaderState.Hot, IsPointWithIn(point));
                        invalidate |= ChangeState(ListViewHeaderState.FilterHot, buttons == MouseButtons.None && IsPointWithInButton(point));
                    }
                    finally
                    {
                        UnlockInvalidate(invalidate);
                    }
                }

                public override void MouseDown(Point point, MouseButtons buttons)
                {
                    if (buttons == MouseButtons.Left)
                    {
                        if (IsPointWithInButton(point))
                        {
                            ChangeState(ListViewHeaderState.FilterPressed, true);
                        }
                        else if (IsPointWithIn(point))
                        {
                            ChangeState(ListViewHeaderState.Pressed, true);
                        }
                    }
                }

                public override void MouseUp(Point point, MouseButtons buttons)
                {
                    // Both press flags are cleared first; a left release over the filter button
                    // after pressing it opens the filter, otherwise a release over the header
                    // after a press sorts.
                    var filterWasPressed = ChangeState(ListViewHeaderState.FilterPressed, false);
                    var pressed = ChangeState(ListViewHeaderState.Pressed, false);

                    if (buttons == MouseButtons.Left)
                    {
                        if (!ShowFilterCore(point, filterWasPressed))
                        {
                            ApplySortCore(point, pressed || filterWasPressed);
                        }
                    }
                }

                public override void MouseLeave()
                {
                    var invalidate = false;

                    LockInvalidate();
                    try
                    {
                        invalidate |= ChangeState(ListViewHeaderState.Hot, false);
                        invalidate |= ChangeState(ListViewHeaderState.FilterHot, false);
                    }
                    finally
                    {
                        UnlockInvalidate(invalidate);
                    }

                    // Leaving also hides the caption tooltip.
                    header.HideToolTip();
                }

                public override string ToString()
                {
                    return Text;
                }

                private bool ShowFilterCore(Point point, bool btnWasPressed)
                {
                    return IsPointWithInButton(point) && btnWasPressed && filter.Show();
                }

                private void ApplySortCore(Point point, bool wasPressed)
                {
                    if (IsPointWithIn(point) && wasPressed)
                    {
                        column.ApplySort();
                    }
                }

                private void AttachEvents()
                {
                    WireEvents(true);
                }

                public void DetachEvents()
                {
                    WireEvents(false);
                }

                public void Paint(Graphics graphics, Rectangle clip)
                {
                    var bounds = Bounds;
                    if (IsVisible && bounds.IntersectsWith(clip))
                    {
                        Renderer.RenderHeader(new DrawingContext(graphics, bounds, clip), this);
                    }
                }

                #endregion Public Methods

                #region Private Methods

                private void WireEvents(bool wire)
                {
                    if (wire)
                    {
                        column.CaptionChanged += ColumnCaptionChanged;
                        column.WidthChanged += ColumnWidthChanged;
                    }
                    else
                    {
                        column.CaptionChanged -= ColumnCaptionChanged;
                        column.WidthChanged -= ColumnWidthChanged;
                    }
                    WireSortableEvents(wire);
                    WireFilterableEvents(wire);
                }

                private void WireSortableEvents(bool wire)
                {
                    var sortable = column.Sortable;
                    if (sortable != null)
                    {
                        if (wire)
                        {
                            sortable.OrderChanged += SortableOrderChanged;
                        }
                        else
                        {
                            sortable.OrderChanged -= SortableOrderChanged;
                        }
                    }
                }

                private void WireFilterableEvents(bool wire)
                {
                    var filterable = column.Filterable;
                    if (filterable != null)
                    {
                        if (wire)
                        {
                            filterable.FilteredChanged += FilterableFilteredChanged;
                        }
                        else
                        {
                            filterable.FilteredChanged -= FilterableFilteredChanged;
                        }
                    }
                }

                private bool ChangeState(ListViewHeaderState buttonState, bool include)
                {
                    var oldState = state;
                    if (include)
                    {
                        // Pressed flags are set only on sortable columns; other flags are always
                        // set.
                        if (Sortable || !buttonState.IsPressed)
                        {
                            state |= buttonState;
                        }
                    }
                    else
                    {
                        state &= ~buttonState;
                    }
                    if (oldState != state)
                    {
                        // Repaints only when the renderer reports the changed flags as visible;
                        // returns whether anything changed.
                        if (Renderer.ShouldHeaderInvalidate(oldState ^ state))
                        {
                            Invalidate();
                        }
                        return true;
                    }
                    return false;
                }

                private void LockInvalidate()
                {
                    lockInvalidate++;
                }

                private void UnlockInvalidate(bool invalidate = false)
                {
                    // The last unlock repaints once if any change asked for it.
                    if (lockInvalidate > 0)
                    {
                        if (--lockInvalidate == 0)
                        {
                            if (invalidate)
                            {
                                Invalidate();
                            }
                        }
                    }
                }

                private void Invalidate()
                {
                    if (lockInvalidate == 0)
                    {
                        header.Invalidate(Bounds);
                    }
                }

                private void UpdateSortState()
                {
                    var invalidate = false;

                    LockInvalidate();
                    try
                    {
                        // Sort flags are cleared, then the column's current direction is set.
                        invalidate |= ChangeState(ListViewHeaderState.SortedDown | ListViewHeaderState.SortedUp, false);

                        invalidate |= ChangeState(SortState, true);
                    }
                    finally
                    {
                        UnlockInvalidate(invalidate);
                    }
                }

                private void UpdateFilteredState()
                {
                    var filterable = column.Filterable;
                    ChangeState(ListViewHeaderState.Filtered, filterable != null && filterable.Filtered);
                }

                private bool IsPointWithIn(Point point)
                {
                    var bounds = Bounds;
                    return bounds.Contains(point);
                }

                private bool IsPointWithInButton(Point point)
                {
                    return WindowsListViewRenderer.CalculateHeaderButtonBounds(Bounds).Contains(point);
                }

                private bool ShouldShowToolTip()
                {
                    var font = Font;
                    // Caption is measured against bounds minus header padding.
                    var bounds = Bounds.Exclude(WindowsListViewRenderer.CalculateHeaderPadding(font));
                    int textWidth;
                    using (var graphics = header.CreateGraphics())
                    {
                        textWidth = graphics.MeasureText(Text, font).Width;
                    }
                    return bounds.Width < textWidth;
                }

                #endregion Private Methods

                #region Event Handlers

                private void ColumnCaptionChanged(object sender, EventArgs e)
                {
                    Invalidate();
                }

                private void ColumnWidthChanged(object sender, EventArgs e)
                {
                    // Only real width changes relayout and raise the owner's width event.
                    if (Bounds.Width != Width)
                    {
                        header.ArrangeHeaders(true);
                        header.RaiseListViewColumnChanged(column);
                    }
                }

                private void SortableOrderChanged(object sender, EventArgs e)
                {
                    UpdateSortState();
                }

                private void FilterableFilteredChanged(object sender, EventArgs e)
                {
                    UpdateFilteredState();
                }

                #endregion Event Handlers

                #region Implicit Implementation

                #region IListViewHeader

                public bool Sortable
                {
                    get
                    {
                        return column.Sortable != null;
                    }
                }

                public bool Filterable
                {
                    get
                    {
                        return column.Filterable != null;
                    }
                }

                public ListViewHeaderState State
                {
                    get
                    {
                        return state;
                    }
                }

                public Font Font
                {
                    get
                    {
                        return header.Font;
                    }
                }

                public ContentAlignment? Alignment
                {
                    get
                    {
                        return column.HeaderAlignment;
                    }
                }

                public string Text
                {
                    get
                    {
                        return column.Caption;
                    }
                }

                #endregion IListViewHeader

                #endregion Implicit Implementation

                #region Filter

                /// <summary>
                /// Drop-down for a filterable column: Show toggles it, while open its control
                /// receives forwarded keyboard messages, and closing applies the filter and
                /// disposes the control and drop-down.
                /// </summary>
                private class Filter : IDropDownConsumer
                {
                    private readonly IFilterable filterable;
                    private readonly Item item;
                    private IDropDown dropDown;
                    private Control ctrl;

                    public Filter(IFilterable filterable, Item item)
                    {
                        this.filterable = filterable;
                        this.item = item;
                    }

                    public bool Show()
                    {
                        if (filterable != null)
                        {
                            if (dropDown != null)
                            {
                                // A second click closes the open drop-down.
                                dropDown.Close(null);
                            }
                            else
                            {
                                dropDown = DropDownService.Create(this);
                                ctrl = filterable.CreateControl(dropDown);

                                var bounds = WindowsListViewRenderer.CalculateHeaderButtonBounds(item.Bounds);
                                var header = item.header;
                                // Opens under the filter button, sized to the control's preferred
                                // size.
                                var dropPoint = header.PointToScreen(new Point(bounds.X, bounds.Bottom));
                                var size = ctrl.GetPreferredSize(Size.Empty);
                                var rect = DropDownService.CreateDropBounds(header, dropPoint, size, bounds.Height);

                                dropDown.Show(null, ctrl, new DropDownHint(rect));
                            }
                            return true;
                        }
                        return false;
                    }

                    public bool TryTranslateMessageToFilter(ref Message msg, out bool result)
                    {
                        result = false;

                        if (ctrl != null)
                        {
                            // Keyboard messages from KeyFirst to the upper bound are re-targeted
                            // to the filter control and dispatched to its window target.
                            if (msg.Msg >= WindowMessage.KeyFirst && msg.Msg <= 0x0109)
                            {
                                var target = ctrl.WindowTarget;

                                var forwardedMsg = Message.Create(ctrl.Handle, msg.Msg, msg.WParam, msg.LParam);
                                target.OnMessage(ref forwardedMsg);
                                result = true;
                            }
                        }

                        return false;
                    }

                    public void NotifyClose(object cookie)
                    {
                        using (ctrl)
                        {
                            using (dropDown)
                            {
                                // The filter is applied before the control and drop-down are
                                // disposed.
                                filterable.Filter();
                                dropDown = null;
                            }
                            ctrl = null;
                        }
                    }
                }

                #endregion Filter
            }

            #endregion Item

            #region MouseConsumer

            /// <summary>
            /// Base consumer with no-op handlers and CanCapture true.
            /// </summary>
            private class MouseConsumer
            {
                public virtual Cursor Cursor
                {
                    get
                    {
                        return null;
                    }
                }

                public virtual bool CanCapture
                {
                    get
                    {
                        return true;
                    }
                }

                public virtual void MouseEnter(Point point, MouseButtons button) { }

                public virtual void MouseMove(Point point, MouseButtons button) { }

                public virtual void MouseDown(Point point, MouseButtons button) { }

                public virtual void MouseUp(Point point, MouseButtons button) { }

                public virtual void MouseLeave() { }
            }

            #endregion MouseConsumer

            #region Reorderer

            /// <summary>
            /// Shows the dragged column as a translucent image following the pointer and swaps it
            /// with headers it passes; Begin hides the real header, End shows it and commits its
            /// final position.
            /// </summary>
            private class Reorderer : MouseConsumer, IDisposable
            {
                private readonly Header strip;
                private readonly Item item;
                private Bitmap bitmap;
                private Rectangle bounds;
                private Processor processor;
                private System.Drawing.Imaging.ImageAttributes attr;

                public Reorderer(Header strip, Item item)
                {
                    this.strip = strip;
                    this.item = item;
                    bounds = item.Bounds;
                }

                ~Reorderer()
                {
                    Dispose(false);
                }

                public Rectangle Bounds
                {
                    get
                    {
                        return bounds;
                    }
                    private set
                    {
                        if (bounds == value)
                        {
                            return;
                        }

                        // Both old and new bounds repaint.
                        var old = bounds;
                        bounds = value;

                        Invalidate(old);
                        Invalidate();
                    }
                }

                private Bitmap Bitmap
                {
                    get
                    {
                        // The header is rendered once into a bitmap of its size and cached for
                        // later paints.
                        if (bitmap == null)
                        {
                            var size = item.Bounds.Size;
                            bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                var hdc = graphics.GetHdc();

                                try
                                {
                                    using (var hdcGraphics = Graphics.FromHdc(hdc))
                                    {
                                        hdcGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                        hdcGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                                        var rectangle = new Rectangle(Point.Empty, size);

                                        hdcGraphics.FillRectangle(SystemBrushes.Window, rectangle);

                                        var renderer = Renderer;

                                        renderer.RenderHeaderBackground(new DrawingContext(hdcGraphics, rectangle, rectangle));
                                        renderer.RenderHeader(new DrawingContext(hdcGraphics, rectangle, rectangle), item);
                                    }
                                }
                                finally
                                {
                                    graphics.ReleaseHdc(hdc);
                                }
                            }
                        }
                        return bitmap;
                    }
                }

                private System.Drawing.Imaging.ImageAttributes ImageAttributes
                {
                    get
                    {
                        if (attr == null)
                        {
                            attr = new System.Drawing.Imaging.ImageAttributes();
                            // Matrix33 scales alpha, so the image draws at 75 percent opacity.
                            attr.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix
                                                {
                                                    Matrix33 = 0.75f
                                                }, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                        }
                        return attr;
                    }
                }

                private IListViewRenderer Renderer
                {
                    get
                    {
                        return strip.Renderer;
                    }
                }

                #region Public Methods

                public void Begin()
                {
                    item.IsVisible = false;
                }

                public void End()
                {
                    item.IsVisible = true;
                    // Committing reports the item's current list position to the owner.
                    strip.ReorderItem(item);
                    Invalidate();
                }

                public override void MouseEnter(Point point, MouseButtons button)
                {
                    // Remembers the start bounds and pointer X.
                    processor = new Processor(bounds, point.X);
                }

                public override void MouseMove(Point point, MouseButtons button)
                {
                    // Bounds follow the pointer; started at X 200 with bounds at 100, pointer 230
                    // moves them to 130.
                    Bounds = processor.Get(point.X);
                    Swap(point.X);
                }

                public void Paint(Graphics graphics, Rectangle clip)
                {
                    var rect = Bounds;
                    if (rect.IntersectsWith(clip))
                    {
                        graphics.DrawImage(Bitmap, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, ImageAttributes);
                    }
                }

                private void Swap(int value)
                {
                    var header = strip.first;
                    var isCurrent = false;

                    while (header != null)
                    {
                        if (Equals(header, item))
                        {
                            isCurrent = true;
                        }
                        else
                        {
                            // A header's interior excludes ResizerSize at both ends; headers after
                            // the dragged one swap on entry, those before only when the pointer is
                            // within the dragged width past their left threshold.
                            var bounds = header.Bounds;
                            var threshold = bounds.Left + ResizerSize;
                            if (threshold < value && value < bounds.Right - ResizerSize)
                            {
                                if (isCurrent || (threshold < value && value < threshold + this.bounds.Width - ResizerSize * 2))
                                {
                                    strip.SwapItem(item, header);
                                }
                                break;
                            }
                        }
                        header = header.Next;
                    }
                }

                private void Invalidate(Rectangle? rect = null)
                {
                    strip.Invalidate(rect ?? bounds);
                }

                private void Dispose(bool disposing)
                {
                    if (disposing)
                    {
                        // Bitmap and attributes are disposed and forgotten.
                        using (bitmap)
                        {
                            bitmap = null;
                        }

                        using (attr)
                        {
                            attr = null;
                        }
                    }
                }

                #endregion

                #region Processor

                private class Processor
                {
                    private readonly Rectangle rect;
                    private readonly int pin;

                    public Processor(Rectangle rect, int pin)
                    {
                        this.rect = rect;
                        this.pin = pin;
                    }

                    public Rectangle Get(int value)
                    {
                        var result = rect;
                        // Start rectangle shifted by the pointer's horizontal travel.
                        result.X += value - pin;
                        return result;
                    }
                }

                #endregion Processor

                #region Implicit Implementation

                #region IDisposable Members

                public void Dispose()
                {
                    GC.SuppressFinalize(this);
                    Dispose(true);
                }

                #endregion IDisposable Members

                #endregion Implicit Implementation
            }

            #endregion Reorderer

            #region Resizer

            /// <summary>
            /// Resizes one column while the left button is held in its resize zone.
            /// </summary>
            private class Resizer : MouseConsumer
            {
                private readonly Item item;
                private Processor processor;

                private Resizer(Item item)
                {
                    this.item = item;
                }

                public override Cursor Cursor
                {
                    get
                    {
                        return Cursors.SizeWE;
                    }
                }

                #region Public Methods

                public override void MouseMove(Point point, MouseButtons button)
                {
                    if (processor != null)
                    {
                        item.Width = processor.Get(point.X);
                    }
                }

                public override void MouseDown(Point point, MouseButtons button)
                {
                    if (button == MouseButtons.Left)
                    {
                        // Width and pointer at press time.
                        processor = new Processor(item.Width, point.X);
                    }
                }

                public override void MouseUp(Point point, MouseButtons button)
                {
                    processor = null;
                }

                #endregion

                #region Static Methods

                public static Resizer MatchOrCreate(Resizer r, Item h)
                {
                    if (h == null)
                    {
                        return null;
                    }

                    if (r == null || r.item != h)
                    {
                        return new Resizer(h);
                    }
                    return r;
                }

                #endregion Static Methods

                private class Processor
                {
                    private readonly int baseValue;
                    private readonly int pin;

                    public Processor(int baseValue, int pin)
                    {
                        this.baseValue = baseValue;
                        this.pin = pin;
                    }

                    public int Get(int value)
                    {
                        // New width is start width plus travel: width 100 pressed at 200 and moved
                        // to 230 gives 130.
                        return value + baseValue - pin;
                    }
                }
            }

            #endregion Resizer
        }

        #endregion Header

        #region ListViewItem

        /// <summary>
        /// Row container holding state flags and check state; Index is set during painting. It also
        /// serves as the check box button for rendering.
        /// </summary>
        private class ListViewItem : ListItem, IListViewItem, ICheckBox, IButton, IVirtualItem
        {
            #region Constants and Fields

            private ListViewItemState state;
            private readonly ObjectAccessor accessor;
            private readonly ListView owner;

            #endregion Constants and Fields

            #region Constructors and Destructors

            public ListViewItem(object obj, ObjectAccessor accessor, ListView owner)
                : base(obj)
            {
                this.accessor = accessor ?? throw new ArgumentNullException("accessor");
                state = ListViewItemState.Normal;
                this.owner = owner;
                CheckState = ThreeState.No;
            }

            #endregion Constructors and Destructors

            #region Public Properties

            public bool MouseVisible
            {
                get
                {
                    return Obj != null;
                }
            }

            #endregion Public Properties

            #region Public Methods

            public void AssignSource(object obj)
            {
                Obj = obj;
            }

            public void AssignState(ListViewItemState value)
            {
                state = value;
            }

            public bool ChangeState(ListViewItemState value, bool include)
            {
                var oldState = state;
                if (include)
                {
                    state |= value;
                }
                else
                {
                    state &= ~value;
                }

                // Reports a change only when flags differ and the renderer says the difference
                // needs a repaint.
                return oldState != state && owner.CurrentRenderer.ShouldItemInvalidate(oldState ^ state);
            }

            #endregion Public Methods

            #region Internal Properties

            public int Index { get; set; }

            #endregion Internal Properties

            #region Implicit Implementation

            #region IListViewItem

            object IListViewItem.Obj
            {
                get
                {
                    return Obj;
                }
            }

            public ListViewItemState State
            {
                get
                {
                    return state;
                }
            }

            public object GetValue(ListViewColumn column)
            {
                var obj = Obj;
                // Column value through the shared accessor; null while the row object is not
                // loaded.
                return obj == null ? null : accessor.Get(obj, column.Member);
            }

            public ICheckBox ToCheckBox()
            {
                return this;
            }

            #endregion IListViewItem

            #region ICheckBox

            int ICheckBox.Spacing
            {
                get
                {
                    return 0;
                }
            }

            public ThreeState CheckState { get; set; }

            #endregion ICheckBox

            #region IButton

            Padding IButton.Padding
            {
                get
                {
                    return new Padding();
                }
            }

            Font IButton.Font
            {
                get
                {
                    return null;
                }
            }

            Color IButton.ForeColor
            {
                get
                {
                    return ControlBase.DefaultColor;
                }
            }

            ButtonState IButton.State
            {
                get
                {
                    var result = ButtonState.Normal;

                    // Check box hot and pressed looks come from the row's check flags.
                    if (state.IsHotCheck)
                    {
                        result |= ButtonState.Hot;
                    }

                    if (state.IsMouseCheckPressed)
                    {
                        result |= ButtonState.MousePressed;
                    }

                    return result;
                }
            }

            Image IButton.Image
            {
                get
                {
                    return null;
                }
            }

            string IButton.Text
            {
                get
                {
                    return string.Empty;
                }
            }

            Size IButton.TextSize
            {
                get
                {
                    return new Size();
                }
            }

            #endregion IButton

            #region IVirtualItem

            object IVirtualItem.Obj
            {
                get
                {
                    return Obj;
                }
                set
                {
                    Obj = value;
                }
            }

            #endregion IVirtualItem

            #endregion Implicit Implementation
        }

        #endregion ListViewItem

        #region ListViewLayoutEngine

        private sealed class ListViewLayoutEngine : System.Windows.Forms.Layout.LayoutEngine
        {
            private readonly ListView listview;

            public ListViewLayoutEngine(ListView listview)
            {
                this.listview = listview;
            }

            /// <summary>
            /// Header spans the full width with a font-based height; the rows get the rest, never
            /// negative.
            /// </summary>
            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                var header = listview.header;
                var itemsView = listview.itemsView;

                if (header == null || itemsView == null)
                {
                    return false;
                }

                var clientRect = listview.ClientRectangle;

                var headerHeight = Tools.CalculateHeaderHeight(header.Font);

                var itemsHeight = clientRect.Height - headerHeight;
                if (itemsHeight < 0)
                {
                    itemsHeight = 0;
                }

                header.SetBounds(0, 0, clientRect.Width, headerHeight);
                itemsView.SetBounds(0, headerHeight, clientRect.Width, itemsHeight);

                // Returns false, so the parent is not asked for another layout.
                return false;
            }
        }

        #endregion ListViewLayoutEngine
    }
}
