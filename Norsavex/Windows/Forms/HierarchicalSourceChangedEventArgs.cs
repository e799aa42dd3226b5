#region

using System;
using System.Diagnostics.Contracts;

#endregion


namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Contains infomation about structural change in hierarchical source. 
	/// </summary>
	public sealed class HierarchicalSourceChangedEventArgs: EventArgs
	{
		private readonly object                      oldNode;
		private readonly object                      newNode;
		private readonly int?                        index;
		private readonly HierarchicalSourceChangedType type;

		/// <summary>
		/// At least one of the two nodes must be non-null, except for a reset; the factory methods
		/// below are the only way to build an instance.
		/// </summary>
		private HierarchicalSourceChangedEventArgs(object oldNode, object newNode, int? index, HierarchicalSourceChangedType type)
		{
			Contract.Requires(oldNode != null || newNode != null || type == HierarchicalSourceChangedType.Reset);

			this.oldNode = oldNode;
			this.newNode = newNode;
			this.index = index;
			this.type = type;
		}

		public object OldNode { get { return this.oldNode; } }
		public object NewNode { get { return this.newNode; } }
		public int? Index { get { return this.index; } }
		public HierarchicalSourceChangedType Type { get { return this.type; } }
		
		/// <summary>
		/// Index may stay null when the position of the inserted node is not known.
		/// </summary>
		public static HierarchicalSourceChangedEventArgs CreateInsert(object node, int? index = null)
		{
			return new HierarchicalSourceChangedEventArgs(null, node, index, HierarchicalSourceChangedType.Insert);
		} //:HierarchicalSourceChangedEventArgs CreateInsert

		/// <summary>
		/// When only one node is given it fills both OldNode and NewNode, so handlers can read
		/// either side without a null check.
		/// </summary>
		public static HierarchicalSourceChangedEventArgs CreateModify(object oldNode, object newNode = null)
		{
			return new HierarchicalSourceChangedEventArgs(oldNode ?? newNode, newNode ?? oldNode, null, HierarchicalSourceChangedType.Modify);
		} //:HierarchicalSourceChangedEventArgs CreateModify

		public static HierarchicalSourceChangedEventArgs CreateDelete(object node)
		{
			return new HierarchicalSourceChangedEventArgs(node, null, null, HierarchicalSourceChangedType.Delete);
		} //:HierarchicalSourceChangedEventArgs CreateDelete

		/// <summary>
		/// Here OldNode carries the parent, not a previous node; at least one of parent or index
		/// must be given to say where the node went.
		/// </summary>
		public static HierarchicalSourceChangedEventArgs CreateMove(object parent, object node, int? index = null)
		{
			if (null == parent && null == index)
			{
				throw new ArgumentException("parent or index must have value.");
			}
			return new HierarchicalSourceChangedEventArgs(parent, node, index, HierarchicalSourceChangedType.Move);
		} //:HierarchicalSourceChangedEventArgs CreateMove

		/// <summary>
		/// A reset with no node passes two nulls and stands for a reset of the whole source.
		/// </summary>
		public static HierarchicalSourceChangedEventArgs CreateReset(object node = null)
		{
			return new HierarchicalSourceChangedEventArgs(node, null, null, HierarchicalSourceChangedType.Reset);
		} //:HierarchicalSourceChangedEventArgs CreateReset
	}
}
