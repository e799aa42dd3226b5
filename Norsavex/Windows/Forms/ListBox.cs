/*
 * Shows a scrollable list of fixed-height rows, each a ListBoxItem whose width is measured from
 * its formatted text plus an optional glyph. The scroll view's content size follows the rows: the
 * height is the row count times the item height, and the width is the widest item. When an item is
 * inserted, removed, replaced or moved, the content size is adjusted and only the rows that
 * shifted are invalidated. Item height and glyph size are cached and cleared when the font, item
 * spacing or image provider changes. Lock counters let several changes recompute item widths and
 * layout only once. Mouse and keyboard input move the connection position, and a tooltip shows an
 * item's full text when the item is wider than the view and horizontal scrolling is off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	[ToolboxBitmap(typeof(ListBox), "Images.ListBox.bmp")]
	[ToolboxItem(true)]
	public class ListBox : Selector, IAppearancable
	{
		/// <summary>
		/// Default for DesiredWidth, which CalculateLayoutSize converts to pixels with EmToPixel
		/// against the current font.
		/// </summary>
		private const Int32 DesiredWidthDefaultValue = 7;
		/// <summary>
		/// Default number of rows used for the preferred height: 10 rows of 16 px give 160 px,
		/// before any border is added.
		/// </summary>
		private const Int32 DesiredRowCountDefault = 10;
		private const Boolean ActiveDefault = false;
		private const Boolean AutoActivateDefault = true;
		private const Boolean HasBorderDefault = true;
		/// <summary>
		/// Records which appearance values were set explicitly, such as the font and
		/// ItemSpacingKey, so font-derived defaults can tell an override from a computed value.
		/// </summary>
		private readonly PropertyStore store;
		private readonly ScrollView scrollView;
		/// <summary>
		/// Cached row height; null means the next ItemHeight read recomputes it from the glyph
		/// renderer, font and spacing.
		/// </summary>
		private Int32? itemHeight;
		private Int32 desiredRowCount;
		private Boolean active;
		private Boolean hasBorder;
		private IListBoxRenderer renderer;
		/// <summary>
		/// Nesting counter; while it is above zero, InvalidateItem does nothing.
		/// </summary>
		private Int32 lockInvalidateItem;
		/// <summary>
		/// Filled on the first read of GlyphSize from the virtual ListBoxGlyphRenderer.
		/// </summary>
		private Size? glyphSize;
		private IImageProvider imageProvider;
		/// <summary>
		/// Set only when an image provider is assigned; it combines the provider's image with the
		/// virtual ListBoxGlyphRenderer.
		/// </summary>
		private ListBoxGlyphRendererImpl glyphRenderer;
		/// <summary>
		/// The item the tooltip belongs to, so repeated mouse moves over the same row don't show
		/// the tip again.
		/// </summary>
		private ListBoxItem toolTipItem;
		private Int32 itemSpacing;
		/// <summary>
		/// Nesting counter; while it is above zero, UpdateListBoxItemWidth skips remeasuring.
		/// </summary>
		private Int32 lockUpdateItemWidth;
		private static readonly AppearanceKey ItemSpacingKey =
			new AppearanceKey("ItemSpacing");

		/// <summary>
		/// Sets up the scroll view and store before ApplyAppearance, because the font, spacing and
		/// width updates it triggers read both.
		/// </summary>
		public ListBox()
		{
			scrollView = new ScrollView(
				null,
				ScrollBars.Both,
				Padding
			);
			store = new PropertyStore();
			desiredRowCount = DesiredRowCountDefault;
			active = ActiveDefault;
			hasBorder = HasBorderDefault;
			// AutoActivate starts on, so activation follows focus rather than the Active setter.
			AutoActivate = AutoActivateDefault;

			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			// Applies the appearance font last, once every field it depends on holds its default.
			ApplyAppearance();
		}

		[DefaultValue(ActiveDefault)]
		public Boolean Active
		{
			get { return ActiveImpl; }
			// While AutoActivate is on, assignments are ignored because OnGotFocus and OnLostFocus
			// drive the state.
			set
			{
				if (AutoActivate)
					return;

				ActiveImpl = value;
			}
		}

		[DefaultValue(AutoActivateDefault)]
		protected Boolean AutoActivate { get; set; }

		[DefaultValue(HasBorderDefault)]
		public Boolean HasBorder
		{
			get { return hasBorder; }
			set
			{
				if (hasBorder == value)
					return;

				hasBorder = value;
				// CalculateLayoutSize adds the border height, so the preferred size changes with
				// this flag.
				UpdateLayoutSize();
			}
		}

		[DefaultValue(DesiredRowCountDefault)]
		public Int32 DesiredRowCount
		{
			get { return desiredRowCount; }
			set
			{
				if (desiredRowCount == value)
					return;

				desiredRowCount = value;
				// The preferred height is this row count times ItemHeight, so layout is
				// recomputed.
				UpdateLayoutSize();
			}
		}

		[DefaultValue(ScrollBars.Both)]
		public ScrollBars ScrollBars
		{
			get { return ScrollView.GetScrollBars(scrollView); }
			// SetScrollBars reports whether anything changed. UpdateStyles re-reads CreateParams,
			// where the scroll view applies its window style. The tooltip is hidden because
			// ShouldShowTip depends on horizontal scrolling.
			set
			{
				if (ScrollView.SetScrollBars(scrollView, value))
				{
					HideToolTip();
					UpdateStyles();
				}
			}
		}

		[DefaultValue(null)]
		public IListBoxRenderer Renderer
		{
			get { return renderer; }
			// A null renderer falls back to WindowsListBoxRenderer.Current through RendererImpl.
			set
			{
				if (object.Equals(renderer, value))
					return;

				renderer = value;
				UpdateLayoutSize();
				Invalidate();
			}
		}

		[DefaultValue(null)]
		public IImageProvider ImageProvider
		{
			get { return imageProvider; }
			set
			{
				if (object.Equals(imageProvider, value))
					return;

				// The old provider must be compared before the field is overwritten.
				var recreate = ShouldRecreateListItems(imageProvider, value);
				imageProvider = value;
				// Built after the assignment because the glyph renderer's constructor reads
				// listBox.ImageProvider to size its glyph.
				glyphRenderer = value == null ? null : new ListBoxGlyphRendererImpl(this);

				// Only a change between null and non-null, or a different ImageSize, alters row
				// height and item widths. Otherwise a repaint is enough.
				if (recreate)
				{
					ResetItemHeight(true);
					UpdateListBoxItemWidth();
				}

				Invalidate();
			}
		}

		/// <summary>
		/// Gap added around text and glyph in each item's width, and passed to the item height
		/// calculation. Setting it marks it as explicitly overridden.
		/// </summary>
		public Int32 ItemSpacing
		{
			get { return itemSpacing; }
			set
			{
				if (itemSpacing == value)
					return;

				itemSpacing = value;
				OnItemSpacingChanged();
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		protected override Int32 DesiredWidthDefault
		{
			get { return DesiredWidthDefaultValue; }
		}

		protected override LayoutItemType LayoutItemType
		{
			get { return LayoutItemType.List; }
		}

		protected virtual IListBoxGlyphRenderer ListBoxGlyphRenderer
		{
			get { return null; }
		}

		/// <summary>
		/// Computed lazily and cached in itemHeight until ResetItemHeight clears it.
		/// </summary>
		protected Int32 ItemHeight
		{
			get
			{
				return itemHeight ??
					(itemHeight = Tools.CalculateListBoxItemHeight(GlyphRendererImpl, Font, ItemSpacing)).Value;
			}
		}

		protected Boolean ShouldProcessMouseWheel
		{
			get { return scrollView.ShouldProcessMouseWheel; }
			set { scrollView.ShouldProcessMouseWheel = value; }
		}

		/// <summary>
		/// Lets the scroll view add its scroll bar window styles to the base parameters.
		/// </summary>
		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
			[SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				var p = base.CreateParams;
				ScrollView.ApplyWindowStyle(scrollView, ref p);
				return p;
			}
		}

		protected Boolean InvalidateItemLocked
		{
			get { return lockInvalidateItem > 0; }
		}

		protected Size GlyphSize
		{
			get
			{
				return glyphSize ??
					(glyphSize = CalculateGlyphSize()).Value;
			}
		}

		protected ScrollView ScrollView
		{
			get { return scrollView; }
		}

		/// <summary>
		/// Bypasses the AutoActivate guard on Active, and repaints only the current item's row when
		/// the state flips.
		/// </summary>
		private Boolean ActiveImpl
		{
			get { return active; }
			set
			{
				if (active == value)
					return;

				active = value;
				InvalidateItem(CurrentListItem);
			}
		}

		private IListBoxRenderer RendererImpl
		{
			get { return renderer ?? WindowsListBoxRenderer.Current; }
		}

		private IListBoxGlyphRenderer GlyphRendererImpl
		{
			// Prefers the combined image renderer; without an image provider it falls back to the
			// overridable ListBoxGlyphRenderer, which is null here.
			get { return glyphRenderer ?? (IListBoxGlyphRenderer)ListBoxGlyphRenderer; }
		}

		private Boolean EnabledHScroll
		{
			get { return ScrollBarsHelper.EnabledHScroll(ScrollView.GetScrollBars(scrollView)); }
		}

		private Boolean EnabledVScroll
		{
			get { return ScrollBarsHelper.EnabledVScroll(ScrollView.GetScrollBars(scrollView)); }
		}

		/// <summary>
		/// True only when spacing was set explicitly, not derived from the font.
		/// </summary>
		public Boolean ShouldSerializeItemSpacing()
		{
			return PropertyStore.IsOverriddenProperty(store, ItemSpacingKey);
		}

		/// <summary>
		/// Order matters: the assignment records an override through OnItemSpacingChanged, and
		/// ResetProperty then clears that override so spacing follows the font again.
		/// </summary>
		public void ResetItemSpacing()
		{
			ItemSpacing = Tools.CalculateListBoxItemSpacing(Font);
			PropertyStore.ResetProperty(store, ItemSpacingKey);
		}

		/// <summary>
		/// The row top is index times height minus the vertical scroll offset. For example, index
		/// 5, height 16 and offset 40 give y = 40. X stays 0 and the width spans the bounds
		/// rectangle.
		/// </summary>
		public Rectangle GetItemBounds(Int32 index, Rectangle? clientRectangle = null)
		{
			var boundsRect = clientRectangle ?? ClientRectangle;
			var itemHeight = ItemHeight;
			var offsetY = ScrollView.GetPositionY(scrollView, true);
			return new Rectangle(0, index * itemHeight - offsetY, boundsRect.Width, itemHeight);
		}

		/// <summary>
		/// The width comes from DesiredWidth in font units, and the height from the row count. For
		/// example, 10 rows of 16 px with a border adds twice the border height, once for the top
		/// and once for the bottom.
		/// </summary>
		protected override Size CalculateLayoutSize()
		{
			var desiredWidth = DesiredWidth.EmToPixel(Font);
			var desiredHeight = DesiredRowCount * ItemHeight;

			if (HasBorder)
			{
				var borderSize = BorderHelper.BorderSize;
				desiredHeight += (borderSize.Height << 1);
			}

			return new Size(desiredWidth, desiredHeight);
		}


		/// <summary>
		/// Sealed so the base gets the key first. Subclasses change navigation through
		/// ProcessCmdKeyImpl instead.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		[SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected sealed override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (base.ProcessCmdKey(ref msg, keyData))
				return true;

			return ProcessCmdKeyImpl(keyData);
		}

		/// <summary>
		/// The scroll view is attached only once a window handle exists, and DestroyHandle detaches
		/// it before the handle goes.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			scrollView.Attach(this);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Activating before base.OnGotFocus lets focus handlers already see the active state.
			if (AutoActivate)
				ActiveImpl = true;

			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			if (AutoActivate)
				ActiveImpl = false;
		}

		/// <summary>
		/// Both locks defer width remeasuring and layout until the finally block, so the spacing
		/// and height changes below trigger each only once.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			var prevFont = Font;
			LockUpdateLayoutSize();
			LockUpdateListBoxItemWidth();

			try
			{
				if (FontChanging)
					PropertyStore.OverrideProperty(store, AppearanceKey.Font, prevFont);

				// The store stays locked while the font-derived spacing is assigned, so the
				// setter's OverrideProperty call runs inside the lock.
				PropertyStore.Lock(store);
				try
				{
					// Spacing follows the font only if no one has set it explicitly.
					if (!PropertyStore.IsOverriddenProperty(store, ItemSpacingKey))
						ItemSpacing = Tools.CalculateListBoxItemSpacing(prevFont);
				}
				finally
				{
					PropertyStore.Unlock(store);
				}

				// Row height depends on the font, so the cached value is dropped and recomputed on
				// next use.
				ResetItemHeight();
			}
			finally
			{
				UnlockUpdateListBoxItemWidth(true);
				UnlockUpdateLayoutSize(true);
			}
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			// The scroll view keeps its own copy of the padding, used when painting and for
			// tooltip width checks.
			ScrollView.SetPadding(scrollView, Padding);
			base.OnPaddingChanged(e);
		}

		[SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		[UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
		protected override void DestroyHandle()
		{
			// Detached before the base destroys the handle, mirroring the attach in
			// OnHandleCreated.
			scrollView.Detach();
			base.DestroyHandle();
		}

		protected override void OnMouseEnterImpl(EventArgs e)
		{
			AssignToolTipItem(GetItemForToolTip(PointToClient(MousePosition)));

			base.OnMouseEnterImpl(e);
		}

		protected override void OnMouseMoveImpl(MouseEventArgs e)
		{
			AssignToolTipItem(GetItemForToolTip(e.Location));

			base.OnMouseMoveImpl(e);
		}

		/// <summary>
		/// Only the left button focuses and selects. Focusing first lets AutoActivate mark the list
		/// active before the selection changes.
		/// </summary>
		protected sealed override void OnMouseDownImpl(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (!Focused && CanFocus && CanSelect)
					Focus();

				OnMouseDownCore(e);
			}

			base.OnMouseDownImpl(e);
		}

		/// <summary>
		/// Clicking the selected item with Ctrl held clears the selection; GetKeyState returns a
		/// negative value while the key is down. Clicking another row selects it, and clicks
		/// outside any row do nothing.
		/// </summary>
		protected virtual void OnMouseDownCore(MouseEventArgs e)
		{
			ListItem item;
			if (TryGetItemFromPoint(e.Location, out item))
			{
				if (object.Equals(SelectedItem, item.Obj))
				{
					if (NativeMethods.GetKeyState((Int32)Keys.ControlKey) < 0)
						SelectedItem = null;
				}
				else
				{
					SelectedItem = item.Obj;
				}
			}
		}

		protected override void OnMouseLeaveImpl(EventArgs e)
		{
			AssignToolTipItem(null);

			base.OnMouseLeaveImpl(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			ListItem item;
			// The double-click event carries no point, so the current mouse position is mapped
			// into client coordinates.
			if (TryGetItemFromPoint(PointToClient(MousePosition), out item))
				OnListItemDoubleClick(new ListItemEventArgs(item));
		}

		/// <summary>
		/// Paints only rows that meet the clip. The first row index comes from the clip top plus
		/// the scroll offset: clip top 0, offset 50 and height 16 give index 3 with y = 48 - 50 =
		/// -2.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			var clip = e.ClipRectangle;
			var offset = ScrollView.GetPosition(scrollView, true);
			var padding = ScrollView.GetPadding(scrollView);
			var itemHeight = ItemHeight;
			var offsetY = clip.Top + offset.Y;
			var firstVisibleIndex = offsetY > 0 ? offsetY / itemHeight : 0;
			var items = ListItems;
			var itemsCount = items.Count;
			var controlSize = ClientSize;
			// Rows are at least as wide as the client area minus padding, and as wide as the
			// content when horizontal scrolling is on.
			var defaultWidth = Math.Max(EnabledHScroll ? 
				scrollView.ContentSize.Width : 
				controlSize.Width - padding.Horizontal, 
				controlSize.Width - padding.Horizontal);
			var itemBounds = new Rectangle(-offset.X, itemHeight * firstVisibleIndex - offset.Y, defaultWidth, itemHeight);
			var rendererRect = new Rectangle(Point.Empty, controlSize);
			BorderHelper.Inflate(ref rendererRect);

			RendererImpl.RenderBackground(
				new Norsavex.Drawing.DrawingContext(g, rendererRect, clip));

			var currentListItem = CurrentListItem;
			var glyphRendererImpl = GlyphRendererImpl;
			var font = Font;
			var itemSpacing = ItemSpacing;
			var formatter = FormatterImpl;
			var active = Active;
			var renderer = RendererImpl;
			var foreColor = ForeColor;

			// Stops at the last item or once a row starts below the clip.
			for (var i = firstVisibleIndex; i < itemsCount && itemBounds.Y < clip.Bottom; i++)
			{
				var item = items[i];

				if (itemBounds.IntersectsWith(clip))
					renderer.RenderItem(
						new Norsavex.Drawing.DrawingContext(g, itemBounds, clip), 
						(ListBoxItem)item,
						new ListBoxItemRenderProps(
							object.Equals(currentListItem, item),
							active,
							formatter,
							font,
							itemSpacing,
							foreColor,
							glyphRendererImpl));

				itemBounds.Y += itemHeight;
			}
		}


		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		[SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// After the default calculation, the border thickness is reserved from the client
				// area when HasBorder is set.
				case NativeMethods.WM_NCCALCSIZE:
				{
					base.WndProc(ref m);

					if (HasBorder)
						Tools.NcBorderCalcSize(ref m);
				}
				break;
				// The default handler paints first, then the border is drawn over the non-client
				// area.
				case NativeMethods.WM_NCPAINT:
				{
					base.WndProc(ref m);

					if (HasBorder)
						OnNcPaint();
				}
				break;
				default:
				{
					base.WndProc(ref m);
				}
				break;
			}
		}

		protected override void OnCurrentListItemChanged(ListItem old, ListItem @new)
		{
			// Scrolls before invalidating, so both row rectangles are computed with the new scroll
			// offset.
			base.OnCurrentListItemChanged(old, @new);
			EnsureVisible();
			InvalidateItem(old);
			InvalidateItem(@new);
		}

		protected override void InsertListItem(Int32 index, ListItem item)
		{
			AssignToolTipItem(null);

			var boxItem = (ListBoxItem)item;

			// Each insert adds one row of height, and widens the content if the new item is the
			// widest.
			var itemHeight = ItemHeight;
			var size = scrollView.ContentSize;
			size.Width = Math.Max(size.Width, boxItem.Width);
			size.Height += itemHeight;
			scrollView.ContentSize = size;

			// Rows from the insertion point down shift, so the area from the new row's top to the
			// bottom is repainted. A top at or above 0 repaints the whole client area.
			var itemTop = index * itemHeight - ScrollView.GetPositionY(scrollView, true);
			var clientBounds = ClientRectangle;

			// Rows inserted below the visible area skip invalidation but still reach
			// base.InsertListItem.
			if (itemTop > clientBounds.Height)
			{
				base.InsertListItem(index, item);
				return;
			}

			if (itemTop > 0)
				clientBounds.Y = itemTop;

			Invalidate(clientBounds);

			base.InsertListItem(index, item);
		}

		protected override void RemoveListItem(Int32 index, ListItem item)
		{
			AssignToolTipItem(null);

			var boxItem = (ListBoxItem)item;

			var itemHeight = ItemHeight;
			var size = scrollView.ContentSize;

			// A narrower item can't have set the content width, so only the height shrinks.
			// Otherwise the widest item may be going, and the full size is recalculated.
			if (boxItem.Width < size.Width)
			{
				size.Height -= itemHeight;
				scrollView.ContentSize = size;
			}
			else
			{
				UpdateContentSize();
			}

			var offsetY = ScrollView.GetPositionY(scrollView, true);
			var clientBounds = ClientRectangle;
			// When rows extend past the bottom of the view, only the area from the removed row
			// down is repainted. Otherwise the whole client area is.
			if (ListItems.Count * itemHeight - offsetY > clientBounds.Height)
			{
				var itemTop = index * itemHeight - offsetY;

				// Rows removed below the visible area skip invalidation but still reach
				// base.RemoveListItem.
				if (itemTop > clientBounds.Height)
				{
					base.RemoveListItem(index, item);
					return;
				}

				if (itemTop > 0)
					clientBounds.Y = itemTop;
			}
			Invalidate(clientBounds);

			base.RemoveListItem(index, item);
		}

		protected override void SetListItem(Int32 index, ListItem old, ListItem @new)
		{
			AssignToolTipItem(null);

			var oldItem = (ListBoxItem)old;
			var newItem = (ListBoxItem)@new;

			var size = scrollView.ContentSize;
			// The new item widens the content, so only its row needs repainting.
			if (size.Width < newItem.Width)
			{
				size.Width = newItem.Width;
				scrollView.ContentSize = size;

				InvalidateItem(null, index);
			}
			else if (oldItem.Width == size.Width)
			{
				UpdateContentSize();
				Invalidate();
			}
			else
			{
				InvalidateItem(null, index);
			}

			base.SetListItem(index, old, @new);
		}

		protected override void MoveListItem(Int32 oldIndex, Int32 newIndex, ListItem item)
		{
			AssignToolTipItem(null);

			base.MoveListItem(oldIndex, newIndex, item);

			// Both rows are repainted after the base applies the move, so each shows its new
			// occupant.
			InvalidateItem(null, oldIndex);
			InvalidateItem(null, newIndex);
		}

		protected override void ResetListItems(ListItem[] arr)
		{
			AssignToolTipItem(null);
			// Content size is rebuilt from the current items, and the whole control is repainted.
			UpdateContentSize();
			Invalidate();
			base.ResetListItems(arr);
		}

		/// <summary>
		/// Width is the text width plus spacing, plus the glyph width and spacing again when there
		/// is a glyph. Text 60, spacing 4 and glyph 16 give 84. UpdateListBoxItemWidth repeats this
		/// measurement and must stay in step.
		/// </summary>
		protected sealed override ListItem CreateListItemCore(Object item, CreateListItemParams p)
		{
			var text = p.Format(item);
			var boxParams = (CreateListBoxItemParams)p;
			var spacing = ItemSpacing;
			var g = p.Graphics;
			var w = g.MeasureText(
					text,
					p.Font,
					null,
					TextFormatFlags.SingleLine |
					TextFormatFlags.TextBoxControl |
					TextFormatFlags.NoPadding,
					boxParams.StringFormat).Width + spacing;

			var glyphRendererImpl = GlyphRendererImpl;
			if (glyphRendererImpl != null)
				w += glyphRendererImpl.GlyphSize.Width + spacing;

			return CreateListItemCoreInstance(item, w);
		}

		protected virtual ListItem CreateListItemCoreInstance(Object item, Int32 width)
		{
			return new ListBoxItem(item, width);
		}

		protected override CreateListItemParams CreateListItemParams()
		{
			return new CreateListBoxItemParams(this);
		}

		protected override void OnFormatterImplChanged()
		{
			// A different formatter changes every item's text, so all widths are remeasured.
			UpdateListBoxItemWidth();
		}

		/// <summary>
		/// Returns true for navigation keys even when the position doesn't move, so they count as
		/// handled.
		/// </summary>
		protected virtual Boolean ProcessCmdKeyImpl(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Home:
				case Keys.End:
				{
					var c = Connection;
					// End sets Count - 1, which is -1 for an empty list.
					c.Position = (keyData == Keys.Home) ? 0 : c.Count - 1;
					return true;
				}
				case Keys.Up:
				case Keys.Down:
				{
					var c = Connection;
					var newIndex = c.Position + ((keyData == Keys.Up) ? -1 : 1);

					if (0 <= newIndex && newIndex < c.Count)
						c.Position = newIndex;
					return true;
				}
				case Keys.Prior:
				case Keys.Next:
				{
					var c = Connection;
					var count = c.Count;
					if (count > 0)
					{
						// Moves by one row less than fit in the client area: 165 px at 16 px per
						// row gives 10 - 1 = 9. The result is clamped to the valid index range.
						var delta = ClientSize.Height / ItemHeight - 1;
						var newIndex = c.Position + ((keyData == Keys.Prior) ? -delta : delta);

						if (newIndex < 0)
							newIndex = 0;

						if (newIndex >= count)
							newIndex = count - 1;

						c.Position = newIndex;
					}

					return true;
				}
				default:
					return false;
			}
		}

		/// <summary>
		/// The cache is cleared only. Pass true when the layout size should be recomputed at once.
		/// </summary>
		protected void ResetItemHeight(Boolean updateLayout = false)
		{
			itemHeight = null;

			if (updateLayout)
				UpdateLayoutSize(true);
		}

		protected Boolean TryGetItemFromPoint(Point point, out ListItem item)
		{
			// The row is the sum of y and the vertical offset divided by the height, but only when
			// the scroll view accepts the x position.
			if (ScrollView.CheckHorizontalOffset(scrollView, point.X, true))
			{
				var itemHeight = ItemHeight;
				var offsetY = ScrollView.GetPositionY(scrollView, true);
				var index = (point.Y + offsetY) / itemHeight;

				if (index >= 0 && index < ListItems.Count)
				{
					item = ListItems[index]; 
					return true;
				}
			}

			item = null;
			return false;
		}

		protected void LockInvalidateItem()
		{
			lockInvalidateItem++;
		}

		/// <summary>
		/// The whole control is repainted only when the outermost lock is released and invalidate
		/// is true.
		/// </summary>
		protected void UnlockInvalidateItem(Boolean invalidate)
		{
			if (lockInvalidateItem > 0 && --lockInvalidateItem == 0 && invalidate)
				Invalidate();
		}

		/// <summary>
		/// Does nothing when there is no valid current position, such as -1.
		/// </summary>
		protected void EnsureVisible()
		{
			var position = Connection.Position;

			if (position < 0 || position >= Connection.Count)
				return;

			ScrollView.EnsureVisible(scrollView, new ScrollElementInformation(position, ItemHeight, ListItems.Count));
		}

		private void UpdateContentSize()
		{
			scrollView.ContentSize = CalculateContentSize();
		}

		private void LockUpdateListBoxItemWidth()
		{
			lockUpdateItemWidth++;
		}

		private void UnlockUpdateListBoxItemWidth(Boolean update)
		{
			// Remeasures only when the outermost lock is released and update is true.
			if (lockUpdateItemWidth > 0 && --lockUpdateItemWidth == 0 && update)
				UpdateListBoxItemWidth();
		}

		/// <summary>
		/// Remeasures every item with the same formula as CreateListItemCore, then rebuilds the
		/// content size. The params object is disposed when done.
		/// </summary>
		private void UpdateListBoxItemWidth()
		{
			if (lockUpdateItemWidth == 0)
			{
				using (var p = CreateListItemParams())
				{
					var boxParams = (CreateListBoxItemParams)p;
					var glyphRenderer = GlyphRendererImpl;
					var spacing = ItemSpacing;
					var g = p.Graphics;
					foreach (ListBoxItem item in ListItems)
					{
						var text = p.Format(item.Obj);
						var w = g.MeasureText(
									text,
									p.Font,
									null,
									TextFormatFlags.SingleLine |
									TextFormatFlags.TextBoxControl |
									TextFormatFlags.NoPadding,
									boxParams.StringFormat).Width + spacing;

						if (glyphRenderer != null)
							w += glyphRenderer.GlyphSize.Width + spacing;

						item.Width = w;
					}
				}

				UpdateContentSize();
			}
		}

		/// <summary>
		/// Height is the row count times ItemHeight; width is the widest item, or 0 for an empty
		/// list.
		/// </summary>
		private Size CalculateContentSize()
		{
			var contentSize = new Size(0, ListItems.Count * ItemHeight);

			foreach (ListBoxItem item in ListItems)
				contentSize.Width = Math.Max(contentSize.Width, item.Width);

			return contentSize;
		}

		private Size CalculateGlyphSize()
		{
			var glyphRenderer = ListBoxGlyphRenderer;
			return glyphRenderer != null ? glyphRenderer.GlyphSize : Size.Empty;
		}

		/// <summary>
		/// Returns null when the pointer is over the glyph column: with a glyph 16 wide and spacing
		/// 4, the first 20 content pixels show no tip.
		/// </summary>
		private ListBoxItem GetItemForToolTip(Point point)
		{
			ListItem item;
			if (TryGetItemFromPoint(point, out item))
			{
				var x = ScrollView.GetPositionX(scrollView, true) + point.X;
				var glyphRendererImpl = GlyphRendererImpl;
				var delta = glyphRendererImpl == null ? 0 : glyphRendererImpl.GlyphSize.Width + ItemSpacing;

				return x < delta ? null : (ListBoxItem)item;
			}

			return null;
		}

		/// <summary>
		/// Called with null on mouse leave and on every item change, to drop a tip that may no
		/// longer match its row.
		/// </summary>
		private void AssignToolTipItem(ListBoxItem item)
		{
			if (object.Equals(toolTipItem, item))
				return;

			toolTipItem = item;

			if (item != null && ShouldShowTip(item))
			{
				var obj = item.Obj;
				var text = FormatterImpl.Format(obj);

				// An item that formats to empty text hides the tip rather than showing a blank
				// one.
				if (String.IsNullOrEmpty(text))
				{
					HideToolTip();
				}
				else
				{
					ShowToolTip(text);
				}
			}
			else
			{
				HideToolTip();
			}
		}

		/// <summary>
		/// True only with horizontal scrolling off and the item wider than the view minus padding.
		/// For example, view 120, padding 4 and item 130 give 116 - 130 &lt; 0, so the tip shows.
		/// </summary>
		private Boolean ShouldShowTip(ListBoxItem item)
		{
			if (!EnabledHScroll)
			{
				var viewSize = scrollView.ViewSize;
				var itemWidth = item.Width;

				return (viewSize.Width - ScrollView.GetPadding(scrollView).Horizontal - itemWidth) < 0;
			}

			return false;
		}

		/// <summary>
		/// An explicit index takes precedence over looking up the item. Rows outside the client
		/// area are not invalidated.
		/// </summary>
		private void InvalidateItem(ListItem listItem, Int32? index = null)
		{
			if (InvalidateItemLocked || (listItem == null && !index.HasValue))
				return;

			var items = ListItems;
			var idx = index ?? items.IndexOf(listItem);

			if (idx >= 0 && idx < items.Count)
			{
				var clientRect = ClientRectangle;
				var itemBounds = GetItemBounds(idx, clientRect);

				if (itemBounds.IntersectsWith(clientRect))
					Invalidate(itemBounds);
			}
		}

		private void OnNcPaint()
		{
			// Without Win32 there is no window DC and no border was reserved (Tools.NcBorderCalcSize).
			if (!NativeMethods.HasWin32Api)
				return;

			// The window rectangle is moved to the origin because the device context covers the
			// whole window.
			var rect = NativeMethods.GetWindowRect(this);
			rect.Location = Point.Empty;

			var deviceContext = NativeMethods.GetDeviceContext(this);
			try
			{
				using (var gr = Graphics.FromHdc(deviceContext.DangerousGetHandle()))
				{
					gr.SetClip(rect);

					var viewSize = scrollView.ViewSize;
					var contentSize = scrollView.ContentSize;
					// When both scroll bars are visible, the square where they meet is filled with
					// the control color.
					if (viewSize.Width < contentSize.Width && viewSize.Height < contentSize.Height && EnabledHScroll && EnabledVScroll)
					{
						var hScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
						var vScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
						var border = SystemInformation.Border3DSize;

						var cornerRect = new Rectangle(
							rect.Right - vScrollBarWidth - border.Width,
							rect.Bottom - hScrollBarHeight - border.Height,
							vScrollBarWidth,
							hScrollBarHeight
						);

						gr.FillRectangle(SystemBrushes.Control, cornerRect);
					}

					// Clipping out the interior leaves only the border ring for RenderBackground
					// to paint.
					var innerRect = rect;
					BorderHelper.Exclude(ref innerRect);
					gr.ExcludeClip(innerRect);

					RendererImpl.RenderBackground(
						new Norsavex.Drawing.DrawingContext(gr, rect, rect));
				}
			}
			finally
			{
				// Released in finally, so the context is returned even if painting throws.
				deviceContext.Release(this);
			}
		}

		/// <summary>
		/// Order matters: spacing is recorded as overridden and the height cache cleared, then the
		/// glyph size is recomputed with the new spacing before item widths and layout use it.
		/// </summary>
		private void OnItemSpacingChanged()
		{
			PropertyStore.OverrideProperty(store, ItemSpacingKey, ItemSpacing);
			ResetItemHeight();
			if (glyphRenderer != null)
				glyphRenderer.UpdateGlyphSize();
			UpdateListBoxItemWidth();
			UpdateLayoutSize();
		}

		private void ApplyAppearance()
		{
			var appearance = AppearanceProvider.GetAppearance(this);
			// A font stored as an override wins over the appearance's font.
			var font = store.GetProperty(AppearanceKey.Font, appearance.Font);

			LockUpdateLayoutSize();
			LockUpdateListBoxItemWidth();
			try
			{
				store.Lock();
				try
				{
					UpdateFont(font);
				}
				finally
				{
					store.Unlock();
				}
			}
			finally
			{
				UnlockUpdateListBoxItemWidth(true);
				UnlockUpdateLayoutSize(true);
			}
		}

		void IAppearancable.Apply()
		{
			ApplyAppearance();
		}

		/// <summary>
		/// Both null gives false; exactly one null gives true; otherwise only a different ImageSize
		/// needs new sizes.
		/// </summary>
		private static Boolean ShouldRecreateListItems(IImageProvider p1, IImageProvider p2)
		{
			var p1IsNull = p1 == null;
			var p2IsNull = p2 == null;

			if (p1IsNull & p2IsNull)
				return false;

			if (p1IsNull ^ p2IsNull)
				return true;

			return p1.ImageSize != p2.ImageSize;
		}


		#region Nested Types

		/// <summary>
		/// Describes the current row for ScrollView.EnsureVisible. Rows never overlap, so
		/// Overlapped is 0.
		/// </summary>
		private struct ScrollElementInformation : IScrollElementInformation
		{
			private readonly Int32 index;
			private readonly Int32 itemHeight;
			private readonly Int32 count;

			public ScrollElementInformation(Int32 index, Int32 itemHeight, Int32 count)
			{
				this.index = index;
				this.itemHeight = itemHeight;
				this.count = count;
			}

			public Int32 Index
			{
				get { return index; }
			}

			public Int32 ItemHeight
			{
				get { return itemHeight; }
			}

			public Int32 Count
			{
				get { return count; }
			}

			public Int32 Overlapped
			{
				get { return 0; }
			}
		}


		/// <summary>
		/// Draws the overridable glyph and the provider's image side by side within the glyph area.
		/// The combined size is cached until UpdateGlyphSize is called.
		/// </summary>
		private class ListBoxGlyphRendererImpl : IListBoxGlyphRenderer
		{
			private readonly ListBox listBox;
			private Size glyphSize;

			public ListBoxGlyphRendererImpl(ListBox listBox)
			{
				this.listBox = listBox;

				UpdateGlyphSize();
			}

			public void UpdateGlyphSize()
			{
				var imageProvider = listBox.ImageProvider;
				var innerRenderer = listBox.ListBoxGlyphRenderer;
				var spacing = listBox.ItemSpacing;

				glyphSize = CalcGlyphSize(imageProvider, innerRenderer, spacing);
			}

			public Size GlyphSize
			{
				get
				{
					return glyphSize;
				}
			}

			/// <summary>
			/// The inner glyph is aligned middle-left and the image middle-right within the given
			/// rectangle. Each is drawn only if it falls within the drawable or clip area.
			/// </summary>
			public void Render(Norsavex.Drawing.DrawingContext drawingContext, ListBoxItem item)
			{
				var originalRect = drawingContext.Rect;
				var innerRenderer = listBox.ListBoxGlyphRenderer;

				if (innerRenderer != null)
				{
					var glyphContext = drawingContext.Create(
						originalRect.Extract(innerRenderer.GlyphSize, ContentAlignment.MiddleLeft, true), null);

					if (glyphContext.CanDraw)
						innerRenderer.Render(glyphContext, item);
				}

				var imageProvider = listBox.ImageProvider;
				if (imageProvider != null)
				{
					var glyphImage = imageProvider.GetImageFor(item.Obj);

					if (glyphImage != null)
					{
						var imageRect = originalRect.Extract(glyphImage.Size, ContentAlignment.MiddleRight, true);
						if (drawingContext.IsIntersectWithClip(imageRect))
							drawingContext.DrawImage(glyphImage, imageRect);
					}
				}
			}

			/// <summary>
			/// With only one source, that source's size is used. With both, the widths add with
			/// spacing between, and the height is the larger: image 16x16, glyph 13x13 and spacing
			/// 4 give 33x16.
			/// </summary>
			private static Size CalcGlyphSize(IImageProvider imageProvider, IListBoxGlyphRenderer innerRenderer, Int32 spacing)
			{
				var imageProviderIsNull = imageProvider == null;
				var glyphRendererIsNull = innerRenderer == null;

				if (imageProviderIsNull && glyphRendererIsNull)
					return Size.Empty;

				if (imageProviderIsNull ^ glyphRendererIsNull)
				{
					if (!imageProviderIsNull)
						return imageProvider.ImageSize;

					return innerRenderer.GlyphSize;
				}

				var imageSize = imageProvider.ImageSize;
				var glyphSize = innerRenderer.GlyphSize;
				return new Size(
					imageSize.Width + glyphSize.Width + spacing,
					Math.Max(imageSize.Height, glyphSize.Height)
				);
			}
		}

		#endregion

	}
}
