namespace Norsavex.Windows.Forms
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Norsavex.Collections.Generic;
	using Norsavex.ComponentModel;
	using Norsavex.Drawing;

	/// <summary>
	/// Shows the items of an IHierarchicalSource as a tree. Nodes are made from the source's
	/// children and follow its change notifications; they open and close by their button or by
	/// the arrow keys, and the selected node's item is the bindable SelectedItem. Drawing goes
	/// through Renderer, images come from ImageProvider.
	/// </summary>
	public class TreeView : ControlBase, ITreeViewNodeHost, ITreeView
	{
		private const int BorderWidth = 2;
		private const int ItemSpacingDefault = 2;

		private static readonly EventKey SelectedItemChangedKey = new EventKey(nameof(SelectedItemChanged));

		private readonly TreeViewNodeCollection nodes;
		private readonly VScrollBar scrollBar;
		private readonly List<TreeViewNode> checkedItems = new List<TreeViewNode>();

		private IHierarchicalSource itemsSource;
		private IImageProvider imageProvider;
		private ITreeViewRenderer renderer;
		private TreeViewStyle style = TreeViewStyle.Default;
		private IFormatter formatter;
		private int itemSpacing = ItemSpacingDefault;
		private bool loaded;

		private object selectedItem;
		private TreeViewNode selected;
		private TreeViewNode hotNode;
		private TreeViewHitTestArea hotArea;

		/// <summary>
		/// The nodes shown, top to bottom; null when it has to be built again.
		/// </summary>
		private List<TreeViewNode> rows;
		private TreeViewMeasureContext measureContext;

		public TreeView()
		{
			nodes = new TreeViewNodeCollection(this);
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			scrollBar = new VScrollBar { Visible = false, TabStop = false };
			scrollBar.ValueChanged += (s, e) => Invalidate();
			Controls.Add(scrollBar);
		}

		[DefaultValue(null)]
		public IHierarchicalSource ItemsSource
		{
			get { return itemsSource; }
			set
			{
				if (itemsSource == value)
				{
					return;
				}
				if (itemsSource != null)
				{
					itemsSource.Changed -= OnSourceChanged;
				}
				Reset();
				itemsSource = value;
				if (itemsSource != null)
				{
					itemsSource.Changed += OnSourceChanged;
					Load();
				}
			}
		}

		[DefaultValue(null)]
		public IImageProvider ImageProvider
		{
			get { return imageProvider; }
			set
			{
				imageProvider = value;
				ResetMeasures();
			}
		}

		/// <summary>
		/// Without a renderer of its own the tree draws with the current Windows renderer.
		/// </summary>
		[DefaultValue(null)]
		public ITreeViewRenderer Renderer
		{
			get { return renderer ?? WindowsTreeViewRenderer.Current; }
			set
			{
				renderer = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		public TreeViewStyle Style
		{
			get { return style; }
			set
			{
				style = value ?? TreeViewStyle.Default;
				ResetMeasures();
			}
		}

		[DefaultValue(null)]
		public IFormatter Formatter
		{
			get { return formatter; }
			set
			{
				formatter = value;
				ResetMeasures();
			}
		}

		[DefaultValue(ItemSpacingDefault)]
		public int ItemSpacing
		{
			get { return itemSpacing; }
			set
			{
				itemSpacing = value;
				ResetMeasures();
			}
		}

		/// <summary>
		/// Room for the text or the image, whichever is taller, with the spacing above and below.
		/// </summary>
		[Browsable(false)]
		public int ItemHeight => Math.Max(Font.Height + 2, imageProvider?.ImageSize.Height ?? 0) + (itemSpacing << 1);

		/// <summary>
		/// The item of the selected node. Setting an item that is in the tree selects its node and
		/// opens its parents; an item not in the tree is kept and selected once its node appears.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BindingMode(BindingMode.TwoWay), UpdateMode(UpdateMode.Immediately)]
		public object SelectedItem
		{
			get { return selectedItem; }
			set
			{
				if (Equals(selectedItem, value))
				{
					return;
				}
				selectedItem = value;
				selected = value == null ? null : FindNode(value);
				ShowNode(selected);
				Invalidate();
				RaiseEvent(SelectedItemChangedKey, EventArgs.Empty);
			}
		}

		public event EventHandler SelectedItemChanged
		{
			add { AddEventHandler(SelectedItemChangedKey, value); }
			remove { RemoveEventHandler(SelectedItemChangedKey, value); }
		}

		protected override LayoutItemType LayoutItemType => LayoutItemType.List;

		private List<TreeViewNode> Rows
		{
			get
			{
				if (rows == null)
				{
					rows = new List<TreeViewNode>();
					AddRows(rows, nodes);
				}
				return rows;
			}
		}

		/// <summary>
		/// The client area inside the border, left of the scroll bar.
		/// </summary>
		private Rectangle RowsArea
		{
			get
			{
				Rectangle area = ClientRectangle;
				area.Inflate(-BorderWidth, -BorderWidth);
				if (scrollBar.Visible)
				{
					area.Width -= scrollBar.Width;
				}
				return area;
			}
		}

		/// <summary>
		/// Tells what is under a point given in client coordinates.
		/// </summary>
		public TreeViewHitTestInfo HitTest(Point point)
		{
			Rectangle area = RowsArea;
			int index;
			if (!area.Contains(point) || (index = (point.Y - area.Y + scrollBar.Value) / ItemHeight) >= Rows.Count)
			{
				return TreeViewHitTestInfo.NoWhere;
			}
			TreeViewNode node = Rows[index];
			int x = point.X - area.X - GetOffset(node);
			if (!node.IsRoot || style.ShowRootLines)
			{
				int buttonWidth = Renderer.ButtonWidth;
				if (x < buttonWidth)
				{
					return x >= 0 && node.HasChildren && style.ShowPlusMinus ? new TreeViewHitTestInfo(TreeViewHitTestArea.Button, node) : TreeViewHitTestInfo.NoWhere;
				}
				x -= buttonWidth;
			}
			if (style.CheckBoxes && x < WindowsCheckBoxRenderer.GlyphSize.Width + (itemSpacing << 1))
			{
				return new TreeViewHitTestInfo(TreeViewHitTestArea.CheckBox, node);
			}
			return x < node.TextWidth || style.FullRowSelect ? new TreeViewHitTestInfo(TreeViewHitTestArea.Text, node) : TreeViewHitTestInfo.NoWhere;
		}

		/// <summary>
		/// Opens or closes a node and redraws the rows.
		/// </summary>
		private void SetExpanded(TreeViewNode node, bool expanded)
		{
			node.SetExpanded(expanded);
			RowsChanged();
		}

		internal bool SourceHasChildren(object item)
		{
			return itemsSource != null && (itemsSource.CanHasChildrenQuery ? itemsSource.HasChildren(item) : itemsSource.LazyLoad);
		}

		internal TreeViewNodeState GetNodeState(TreeViewNode node)
		{
			TreeViewNodeState state = TreeViewNodeState.Normal;
			if (node.Expanded)
			{
				state |= TreeViewNodeState.Expanded;
			}
			if (node == selected)
			{
				state |= TreeViewNodeState.Selected;
			}
			if (node == hotNode)
			{
				state |= TreeViewNodeState.Hot;
				if (hotArea == TreeViewHitTestArea.Button)
				{
					state |= TreeViewNodeState.HotButton;
				}
				else if (hotArea == TreeViewHitTestArea.Text)
				{
					state |= TreeViewNodeState.HotText;
				}
			}
			return state;
		}

		/// <summary>
		/// Adds a node for each child the source gives; a source that does not load lazily has the
		/// whole subtree loaded at once, and with AutoExpand new nodes start open.
		/// </summary>
		internal void LoadChildren(ITreeViewNodeHost host, object parent)
		{
			foreach (object child in itemsSource?.GetChildren(parent) ?? new object[0])
			{
				host.Nodes.InsertInternal(null, CreateNode(child));
			}
		}

		private TreeViewNode CreateNode(object item)
		{
			var node = new TreeViewNode(this, item);
			if (!itemsSource.LazyLoad)
			{
				node.Load();
			}
			if (itemsSource.AutoExpand)
			{
				node.SetExpanded(true);
			}
			return node;
		}

		private static void AddRows(List<TreeViewNode> list, TreeViewNodeCollection collection)
		{
			foreach (TreeViewNode node in collection)
			{
				list.Add(node);
				if (node.Expanded)
				{
					AddRows(list, node.Nodes);
				}
			}
		}

		private TreeViewNode FindNode(object item)
		{
			return FindNode(nodes, item);
		}

		private static TreeViewNode FindNode(TreeViewNodeCollection collection, object item)
		{
			foreach (TreeViewNode node in collection)
			{
				if (Equals(node.Item, item))
				{
					return node;
				}
				TreeViewNode found = FindNode(node.Nodes, item);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The parent item is the step before the item on the source's path; null for a top-level item.
		/// </summary>
		private ITreeViewNodeHost FindHost(object item)
		{
			object parent = null;
			for (Node<object> step = itemsSource.GetPath(item); step != null && !step.IsLast; step = step.Next)
			{
				parent = step.Value;
			}
			return parent == null ? this : (ITreeViewNodeHost)FindNode(parent);
		}

		private int GetOffset(TreeViewNode node)
		{
			return Math.Max(0, node.Level - (style.ShowRootLines ? 0 : 1)) * Renderer.ButtonWidth;
		}

		private void ResetMeasures()
		{
			ResetMeasures(nodes);
			RowsChanged();
		}

		private static void ResetMeasures(TreeViewNodeCollection collection)
		{
			foreach (TreeViewNode node in collection)
			{
				node.ResetMeasure();
				ResetMeasures(node.Nodes);
			}
		}

		private void RowsChanged()
		{
			rows = null;
			UpdateScrollBar();
			Invalidate();
		}

		private void UpdateScrollBar()
		{
			Rectangle client = ClientRectangle;
			int view = Math.Max(0, client.Height - (BorderWidth << 1));
			int content = Rows.Count * ItemHeight;
			scrollBar.Bounds = new Rectangle(client.Right - BorderWidth - scrollBar.Width, BorderWidth, scrollBar.Width, view);
			if (content > view && view > 0)
			{
				scrollBar.Maximum = content - 1;
				scrollBar.LargeChange = view;
				scrollBar.SmallChange = ItemHeight;
				scrollBar.Value = Math.Min(scrollBar.Value, content - view);
				scrollBar.Visible = true;
			}
			else
			{
				scrollBar.Value = 0;
				scrollBar.Visible = false;
			}
		}

		/// <summary>
		/// Opens the parents of a node and scrolls it into view.
		/// </summary>
		private void ShowNode(TreeViewNode node)
		{
			if (node == null)
			{
				return;
			}
			for (TreeViewNode parent = node.Parent as TreeViewNode; parent != null; parent = parent.Parent as TreeViewNode)
			{
				if (!parent.Expanded)
				{
					parent.SetExpanded(true);
					rows = null;
				}
			}
			UpdateScrollBar();
			int top = Rows.IndexOf(node) * ItemHeight;
			int view = RowsArea.Height;
			if (scrollBar.Visible && top >= 0)
			{
				if (top < scrollBar.Value)
				{
					scrollBar.Value = top;
				}
				else if (top + ItemHeight > scrollBar.Value + view)
				{
					scrollBar.Value = Math.Min(scrollBar.Maximum - view + 1, top + ItemHeight - view);
				}
			}
		}

		private void Select(TreeViewNode node)
		{
			if (node != null)
			{
				SelectedItem = node.Item;
			}
		}

		private static bool IsAttached(TreeViewNode node)
		{
			ITreeViewNodeHost host = node.Host;
			while (host is TreeViewNode parent)
			{
				host = parent.Host;
			}
			return host is TreeView;
		}

		private void OnSourceChanged(object sender, HierarchicalSourceChangedEventArgs e)
		{
			switch (e.Type)
			{
				case HierarchicalSourceChangedType.Insert:
					InsertNode(e.NewNode, e.Index, FindHost(e.NewNode));
					break;
				case HierarchicalSourceChangedType.Modify:
					TreeViewNode modified = FindNode(e.OldNode);
					if (modified != null && !Equals(e.OldNode, e.NewNode))
					{
						ITreeViewNodeHost host = modified.Host;
						int index = host.Nodes.IndexOf(modified);
						host.Nodes.RemoveInternal(index, modified);
						InsertNode(e.NewNode, index, host);
					}
					else if (modified != null)
					{
						modified.ResetMeasure();
						Invalidate();
					}
					break;
				case HierarchicalSourceChangedType.Delete:
					RemoveNode(FindNode(e.OldNode));
					break;
				case HierarchicalSourceChangedType.Move:
					RemoveNode(FindNode(e.NewNode));
					InsertNode(e.NewNode, e.Index, e.OldNode == null ? FindHost(e.NewNode) : FindNode(e.OldNode));
					break;
				case HierarchicalSourceChangedType.Reset:
					ITreeViewNodeHost reset = e.OldNode == null ? this : (ITreeViewNodeHost)FindNode(e.OldNode);
					if (reset != null)
					{
						reset.Reset();
						if (reset == this || reset.IsExpanded || !itemsSource.LazyLoad)
						{
							reset.Load();
						}
					}
					break;
			}
		}

		/// <summary>
		/// A parent whose children are not loaded yet gets the item when it loads; with AutoExpand
		/// the parent opens to show it.
		/// </summary>
		private void InsertNode(object item, int? index, ITreeViewNodeHost host)
		{
			if (host == null || !host.IsLoaded)
			{
				Invalidate();
				return;
			}
			TreeViewNodeCollection collection = host.Nodes;
			collection.InsertInternal(Math.Min(index ?? collection.Count, collection.Count), CreateNode(item));
			if (itemsSource.AutoExpand && host is TreeViewNode parent)
			{
				SetExpanded(parent, true);
			}
		}

		private static void RemoveNode(TreeViewNode node)
		{
			node?.Host?.Nodes.RemoveInternal(null, node);
		}

		protected override Size CalculateLayoutSize()
		{
			int size = ItemHeight * 8;
			return new Size(size, size);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			ResetMeasures();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateScrollBar();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			ITreeViewRenderer treeRenderer = Renderer;
			treeRenderer.RenderBackground(new DrawingContext(graphics, ClientRectangle, e.ClipRectangle), this);

			Rectangle area = RowsArea;
			Rectangle clip = Rectangle.Intersect(area, e.ClipRectangle);
			int itemHeight = ItemHeight;
			ITreeViewNodeGlyphRenderer glyphRenderer = imageProvider == null ? null : new ImageGlyphRenderer(imageProvider);
			var props = new TreeViewRenderProps(treeRenderer.ButtonWidth, itemHeight, itemSpacing, Focused, Enabled, Font, glyphRenderer, style, area.Width);
			List<TreeViewNode> shown = Rows;

			ITreeViewNodeHost host = this;
			measureContext = host.CreateMeasureContext();
			try
			{
				for (int i = Math.Max(0, (clip.Top - area.Y + scrollBar.Value) / itemHeight); i < shown.Count; i++)
				{
					var rect = new Rectangle(area.X, area.Y + i * itemHeight - scrollBar.Value, area.Width, itemHeight);
					if (rect.Top >= clip.Bottom)
					{
						break;
					}
					TreeViewNode node = shown[i];
					NodeFlags flags = NodeFlags.Default;
					if (i == 0)
					{
						flags |= NodeFlags.First | NodeFlags.Last;
					}
					if (node.IsLast)
					{
						flags |= NodeFlags.LastInParent;
					}
					if ((i & 1) == 0)
					{
						flags |= NodeFlags.Even;
					}
					if (Focused)
					{
						flags |= NodeFlags.Focused;
					}
					if (!Enabled)
					{
						flags |= NodeFlags.Disabled;
					}
					treeRenderer.RenderTreeViewNode(new DrawingContext(graphics, rect, clip), node, props.ToTreeViewNodeRenderProps(node, GetOffset(node), flags));
				}
			}
			finally
			{
				TreeViewMeasureContext context = measureContext;
				measureContext = null;
				host.ReleaseMeasureContext(context);
			}
		}

		protected override void OnMouseDownImpl(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Focus();
				TreeViewHitTestInfo info = HitTest(e.Location);
				var node = info.Node as TreeViewNode;
				if (info.Area == TreeViewHitTestArea.Button)
				{
					SetExpanded(node, !node.Expanded);
				}
				else if (info.Area != TreeViewHitTestArea.NoWhere)
				{
					Select(node);
				}
			}
			base.OnMouseDownImpl(e);
		}

		protected override void OnMouseMoveImpl(MouseEventArgs e)
		{
			TreeViewHitTestInfo info = HitTest(e.Location);
			if (info.Node != hotNode || info.Area != hotArea)
			{
				hotNode = info.Node as TreeViewNode;
				hotArea = info.Area;
				Invalidate();
			}
			base.OnMouseMoveImpl(e);
		}

		protected override void OnMouseLeaveImpl(EventArgs e)
		{
			if (hotNode != null)
			{
				hotNode = null;
				Invalidate();
			}
			base.OnMouseLeaveImpl(e);
		}

		protected override void OnMouseWheelImpl(MouseEventArgs e)
		{
			if (scrollBar.Visible)
			{
				int value = scrollBar.Value - Math.Sign(e.Delta) * 3 * ItemHeight;
				scrollBar.Value = Math.Max(0, Math.Min(scrollBar.Maximum - scrollBar.LargeChange + 1, value));
			}
			base.OnMouseWheelImpl(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Up and Down move the selection; Right opens the selected node or goes to its first child,
		/// Left closes it or goes to its parent.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			List<TreeViewNode> shown = Rows;
			int index = selected == null ? -1 : shown.IndexOf(selected);
			switch (e.KeyCode)
			{
				case Keys.Down:
					Select(index + 1 < shown.Count ? shown[index + 1] : null);
					break;
				case Keys.Up:
					Select(index > 0 ? shown[index - 1] : null);
					break;
				case Keys.Right:
					if (selected != null && selected.HasChildren)
					{
						if (selected.Expanded)
						{
							Select(selected.Nodes[0]);
						}
						else
						{
							SetExpanded(selected, true);
						}
					}
					break;
				case Keys.Left:
					if (selected != null && selected.Expanded)
					{
						SetExpanded(selected, false);
					}
					else
					{
						Select(selected?.Parent as TreeViewNode);
					}
					break;
				default:
					base.OnKeyDown(e);
					return;
			}
			e.Handled = true;
			base.OnKeyDown(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && itemsSource != null)
			{
				itemsSource.Changed -= OnSourceChanged;
			}
			base.Dispose(disposing);
		}

		#region ITreeViewNodeHost

		TreeViewNodeCollection ITreeViewNodeHost.Nodes => nodes;

		bool ITreeViewNodeHost.IsLoaded => loaded;

		bool ITreeViewNodeHost.IsExpanded => true;

		bool ITreeViewNodeHost.IsReadOnly => true;

		int ITreeViewNodeHost.ButtonWidth => Renderer.ButtonWidth;

		/// <summary>
		/// While the tree paints, contexts share the one made for painting.
		/// </summary>
		TreeViewMeasureContext ITreeViewNodeHost.CreateMeasureContext()
		{
			return measureContext != null
				? TreeViewMeasureContext.Create(measureContext)
				: TreeViewMeasureContext.Create(this, imageProvider?.ImageSize.Width ?? 0, style.CheckBoxes ? WindowsCheckBoxRenderer.GlyphSize.Width : 0);
		}

		void ITreeViewNodeHost.ReleaseMeasureContext(TreeViewMeasureContext context)
		{
			context?.Dispose();
		}

		TreeViewMeasureResult ITreeViewNodeHost.MeasureNode(object obj)
		{
			ITreeViewNodeHost host = this;
			TreeViewMeasureContext context = host.CreateMeasureContext();
			try
			{
				return context.CalculateWidth(obj);
			}
			finally
			{
				host.ReleaseMeasureContext(context);
			}
		}

		void ITreeViewNodeHost.InvalidateNodes(TreeViewNode node, bool andBelow)
		{
			Invalidate();
		}

		/// <summary>
		/// A removal that takes the selected node out of the tree clears the selection.
		/// </summary>
		void ITreeViewNodeHost.NotifyNodesChanged(ITreeViewNodeHost owner, TreeViewNodeCollectionChangeType changeType, TreeViewNode node)
		{
			if (changeType == TreeViewNodeCollectionChangeType.Insert && node.Item != null && Equals(node.Item, selectedItem) && (selected == null || !IsAttached(selected)))
			{
				selected = node;
			}
			else if (changeType != TreeViewNodeCollectionChangeType.Insert && selected != null && !IsAttached(selected))
			{
				selected = null;
				SelectedItem = null;
			}
			if (hotNode != null && !IsAttached(hotNode))
			{
				hotNode = null;
			}
			RowsChanged();
		}

		void ITreeViewNodeHost.NotifyChildSizeChanged()
		{
			Invalidate();
		}

		void ITreeViewNodeHost.AddToCheckedItems(TreeViewNode node)
		{
			checkedItems.Add(node);
		}

		void ITreeViewNodeHost.RemoveFromCheckedItems(TreeViewNode node)
		{
			checkedItems.Remove(node);
		}

		private bool Load()
		{
			if (!loaded && itemsSource != null)
			{
				loaded = true;
				LoadChildren(this, null);
			}
			return loaded;
		}

		bool ITreeViewNodeHost.Load() => Load();

		private void Reset()
		{
			loaded = false;
			nodes.ClearInternal();
		}

		void ITreeViewNodeHost.Reset() => Reset();

		#endregion

		/// <summary>
		/// Draws the image the provider gives for a node's item.
		/// </summary>
		private sealed class ImageGlyphRenderer : ITreeViewNodeGlyphRenderer
		{
			private readonly IImageProvider provider;

			public ImageGlyphRenderer(IImageProvider provider)
			{
				this.provider = provider;
			}

			public Size GlyphSize => provider.ImageSize;

			public void Render(DrawingContext drawingContext, ITreeViewNode node, Color foreColor, Rectangle rectangle)
			{
				Image image = provider.GetImageFor(node.ImageKey);
				if (image != null)
				{
					drawingContext.DrawImage(image, rectangle);
				}
			}
		}
	}
}
