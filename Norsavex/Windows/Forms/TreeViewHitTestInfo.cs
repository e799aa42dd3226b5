namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// The part of a tree view under a point, and the node it belongs to; Node is null when
	/// nothing was hit.
	/// </summary>
	public sealed class TreeViewHitTestInfo
	{
		public static readonly TreeViewHitTestInfo NoWhere = new TreeViewHitTestInfo(TreeViewHitTestArea.NoWhere, null);

		private readonly TreeViewHitTestArea area;
		private readonly ITreeViewNode node;

		public TreeViewHitTestInfo(TreeViewHitTestArea area, ITreeViewNode node)
		{
			this.area = area;
			this.node = node;
		}

		public TreeViewHitTestArea Area => area;

		public ITreeViewNode Node => node;
	}
}
