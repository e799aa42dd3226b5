using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// One item of a tree view's source. Its children are loaded from the source on first need;
	/// its text and width are measured by the tree on first use and kept until reset.
	/// </summary>
	public sealed class TreeViewNode : ITreeViewNode, ITreeViewNodeHost
	{
		private readonly TreeView tree;
		private readonly object item;
		private readonly TreeViewNodeCollection nodes;
		private TreeViewMeasureResult? measure;
		private bool expanded;
		private bool loaded;
		private ThreeState checkState = ThreeState.False;

		internal TreeViewNode(TreeView tree, object item)
		{
			this.tree = tree;
			this.item = item;
			nodes = new TreeViewNodeCollection(this);
		}

		/// <summary>
		/// The tree or the parent node whose list holds this node; null once removed.
		/// </summary>
		internal ITreeViewNodeHost Host { get; set; }

		internal TreeViewNodeCollection Nodes => nodes;

		/// <summary>
		/// 0 for top-level nodes.
		/// </summary>
		internal int Level => Host is TreeViewNode parent ? parent.Level + 1 : 0;

		private ITreeViewNodeHost TreeHost => tree;

		private TreeViewMeasureResult Measure => (measure ?? (measure = TreeHost.MeasureNode(item))).Value;

		/// <summary>
		/// Opens the node, loading its children first when needed.
		/// </summary>
		internal void SetExpanded(bool value)
		{
			if (value && !loaded)
			{
				Load();
			}
			expanded = value;
		}

		internal void ResetMeasure()
		{
			measure = null;
		}

		public object Item => item;

		public string Text => Measure.Text;

		/// <summary>
		/// Includes the check box and the image in front of the text.
		/// </summary>
		public int TextWidth => Measure.Width;

		public bool Expanded => expanded && HasChildren;

		/// <summary>
		/// Before its children are loaded the source is asked, or the node is assumed to have some.
		/// </summary>
		public bool HasChildren => loaded ? nodes.Count > 0 : tree.SourceHasChildren(item);

		public bool IsLast => Host != null && Host.Nodes.Count > 0 && Host.Nodes[Host.Nodes.Count - 1] == this;

		public bool IsRoot => !(Host is TreeViewNode);

		public object ImageKey => item;

		public ITreeViewNode Parent => Host as TreeViewNode;

		public TreeViewNodeState NodeState => tree.GetNodeState(this);

		public int Spacing => tree.ItemSpacing;

		public ThreeState CheckState => checkState;

		public Padding Padding => Padding.Empty;

		public Font Font => tree.Font;

		public Color ForeColor => tree.ForeColor;

		public ButtonState State => ButtonState.Normal;

		public Image Image => tree.ImageProvider?.GetImageFor(ImageKey);

		public Size TextSize => new Size(TextWidth, tree.ItemHeight);

		#region ITreeViewNodeHost

		TreeViewNodeCollection ITreeViewNodeHost.Nodes => nodes;

		bool ITreeViewNodeHost.IsLoaded => loaded;

		bool ITreeViewNodeHost.IsExpanded => expanded;

		bool ITreeViewNodeHost.IsReadOnly => true;

		int ITreeViewNodeHost.ButtonWidth => TreeHost.ButtonWidth;

		TreeViewMeasureContext ITreeViewNodeHost.CreateMeasureContext() => TreeHost.CreateMeasureContext();

		void ITreeViewNodeHost.ReleaseMeasureContext(TreeViewMeasureContext context) => TreeHost.ReleaseMeasureContext(context);

		TreeViewMeasureResult ITreeViewNodeHost.MeasureNode(object obj) => TreeHost.MeasureNode(obj);

		void ITreeViewNodeHost.InvalidateNodes(TreeViewNode node, bool andBelow) => TreeHost.InvalidateNodes(node, andBelow);

		void ITreeViewNodeHost.NotifyNodesChanged(ITreeViewNodeHost owner, TreeViewNodeCollectionChangeType changeType, TreeViewNode node) => TreeHost.NotifyNodesChanged(owner, changeType, node);

		void ITreeViewNodeHost.NotifyChildSizeChanged() => TreeHost.NotifyChildSizeChanged();

		void ITreeViewNodeHost.AddToCheckedItems(TreeViewNode node) => TreeHost.AddToCheckedItems(node);

		void ITreeViewNodeHost.RemoveFromCheckedItems(TreeViewNode node) => TreeHost.RemoveFromCheckedItems(node);

		/// <summary>
		/// Loads the children once; a reset allows loading again.
		/// </summary>
		internal bool Load()
		{
			if (!loaded)
			{
				loaded = true;
				tree.LoadChildren(this, item);
			}
			return loaded;
		}

		bool ITreeViewNodeHost.Load() => Load();

		void ITreeViewNodeHost.Reset()
		{
			loaded = false;
			nodes.ClearInternal();
		}

		#endregion
	}
}
