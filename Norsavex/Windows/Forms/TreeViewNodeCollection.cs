/*
 * Holds the child nodes of one host and keeps each node's Host set to that host while the node is
 * in the list. Each insert, remove or clear goes through one of three core methods, which update
 * Host, change the list and then call host.NotifyNodesChanged with the change type. The public
 * interface members pass checkReadOnly true, so they throw InvalidOperationException when
 * host.IsReadOnly. The internal methods pass false and skip that check. Indexer setters throw, so
 * a node is replaced only by removing it and inserting another.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.Windows.Forms
{
	internal sealed class TreeViewNodeCollection: IList<TreeViewNode>, IList
	{
		/// <summary>
		/// Contains and IndexOf treat a node as a member when its Host equals this value.
		/// </summary>
		private readonly ITreeViewNodeHost host;
		private readonly List<TreeViewNode> items;

		public TreeViewNodeCollection(ITreeViewNodeHost host)
		{
			this.host = host ?? throw new ArgumentNullException(nameof(host));

			items = new List<TreeViewNode>();
		}

		internal TreeViewNode this[int index] => items[index];

		/// <summary>
		/// A null index appends the node at the end.
		/// </summary>
		internal void InsertInternal(int? index, TreeViewNode node) => InsertCore(index, node, false);

		internal void RemoveInternal(int? index, TreeViewNode node) => RemoveCore(index, node, false);

		internal void ClearInternal() => ClearCore(false);

		private void InsertCore(int? index, TreeViewNode node, bool checkReadOnly)
		{
			if (node == null)
			{
				throw new ArgumentNullException(nameof(node));
			}
			// A node still attached to a host must be removed there first, so one node is never
			// placed in two lists.
			if (node.Host != null)
			{
				throw new ArgumentException();
			}

			if (checkReadOnly && IsReadOnly)
			{
				throw new InvalidOperationException();
			}

			node.Host = host;

			items.Insert(index ?? Count, node);

			host.NotifyNodesChanged(host, TreeViewNodeCollectionChangeType.Insert, node);
		}

		private bool RemoveCore(int? index, TreeViewNode node, bool checkReadOnly)
		{
			// With a null index the node is looked up; IndexOf gives -1 for a null or foreign
			// node, and that falls through to return false.
			int listIndex = index ?? IndexOf(node);
			if ((0 <= listIndex) && (listIndex < Count))
			{
				if (checkReadOnly && IsReadOnly)
				{
					throw new InvalidOperationException();
				}

				// RemoveAt passes a null node, so the node is read from the list before it is
				// removed and detached.
				TreeViewNode n = node ?? this[listIndex];
				n.Host = null;
				items.RemoveAt(listIndex);
				host.NotifyNodesChanged(host, TreeViewNodeCollectionChangeType.Remove, n);
				return true;
			}

			return false;
		}

		private void ClearCore(bool checkReadOnly)
		{
			if (items.Count > 0)
			{
				if (checkReadOnly && IsReadOnly)
				{
					throw new InvalidOperationException();
				}

				// A snapshot is taken so each old node can still be detached after the list is
				// emptied.
				TreeViewNode[] oldItems = items.ToArray();

				items.Clear();

				oldItems.ForEach(o => o.Host = null);

				// One notification with a null node stands for all removed nodes.
				host.NotifyNodesChanged(host, TreeViewNodeCollectionChangeType.Clear, null);
			}
		}

		#region IList<TreeViewNode> Members

		public int IndexOf(TreeViewNode item)
		{
			// The Host check rejects foreign nodes without scanning the list.
			if ((item == null) || !Equals(item.Host, host))
			{
				return -1;
			}
			return items.IndexOf(item);
		}

		public void Insert(int index, TreeViewNode item)
		{
			InsertCore(index, item, true);
		}

		public void RemoveAt(int index)
		{
			RemoveCore(index, null, true);
		}

		TreeViewNode IList<TreeViewNode>.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region ICollection<TreeViewNode> Members

		public void Add(TreeViewNode item)
		{
			Insert(Count, item);
		}

		public void Clear()
		{
			ClearCore(true);
		}

		public bool Contains(TreeViewNode item)
		{
			// Answers from Host alone, with no scan of items.
			return ((item != null) && Equals(item.Host, host));
		}

		public void CopyTo(TreeViewNode[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public int Count => items.Count;

		public bool IsReadOnly => host.IsReadOnly;

		public bool Remove(TreeViewNode item)
		{
			return RemoveCore(null, item, true);
		}

		#endregion

		#region IEnumerable<TreeViewNode>

		public IEnumerator<TreeViewNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion

		#region IList Members

		int IList.Add(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			if (value is TreeViewNode node)
			{
				// The count before the insert is the new node's index; with 3 items the node lands
				// at 3 and 3 is returned.
				int count = Count;
				InsertCore(count, node, true);
				return count;
			}
			else
			{
				// A non-null value that is not a TreeViewNode is rejected as out of range.
				throw new ArgumentOutOfRangeException(nameof(value));
			}
		}

		bool IList.Contains(object value)
		{
			return (value is TreeViewNode node) && Contains(node);
		}

		int IList.IndexOf(object value)
		{
			if (!(value is TreeViewNode node))
			{
				return -1;
			}
			return IndexOf(node);
		}

		void IList.Insert(int index, object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (value is TreeViewNode node)
			{
				InsertCore(index, node, true);
				return;
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(value));
			}
		}

		bool IList.IsFixedSize => false;

		void IList.Remove(object value)
		{
			// A non-node value becomes null, IndexOf returns -1, and nothing is removed and no
			// exception is thrown.
			RemoveCore(null, value as TreeViewNode, true);
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			Array.Copy(items.ToArray(), 0, array, index, items.Count);
		}

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => this;

		#endregion

		#region IEnumerable members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
