/*
 * An abstract tree node for settings, each backed by a StableObject store. Children are kept in an
 * OptionCollection, which mirrors every insert, removal and replacement into the owner's store
 * Properties at the same index and keeps each child's Parent current. Clone builds a new instance
 * with Create and copies this one into it with Assign, so derived types must implement both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Norsavex.Windows.Forms
{
	public abstract class Option : ComponentModel.NotifyPropertyChangedImpl, IAssignable, ICloneable
	{
		class OptionCollection : Collection<Option>
		{
			readonly Option owner;
			readonly ComponentModel.PropertyCollection props;
			public OptionCollection(Option owner, ComponentModel.PropertyCollection props)
			{
				this.owner = owner;
				this.props = props ?? throw new ArgumentNullException("props");
			}
			protected override void ClearItems()
			{
				// Items are copied before clearing so their Parent can be reset after the lists
				// are emptied.
				var items = this.ToArray();
				this.props.Clear();
				base.ClearItems();
				items.ForEach(o => o.Parent = null);
			}
			protected override void InsertItem(int index, Option item)
			{
				// The store list is changed first at the same index, so the two lists stay
				// aligned, and a failure there leaves the collection unchanged.
				this.props.Insert(index, item.StableObject);
				base.InsertItem(index, item);
				item.Parent = this.owner;
			}
			protected override void RemoveItem(int index)
			{
				var o = this[index];
				this.props.RemoveAt(index);
				base.RemoveItem(index);
				o.Parent = null;
			}
			protected override void SetItem(int index, Option item)
			{
				var oldItem = this[index];
				this.props[index] = item.StableObject;
				base.SetItem(index, item);
				// The replaced option is detached before the new one is attached.
				oldItem.Parent = null;
				item.Parent = this.owner;
			}
		}
		readonly ComponentModel.StableObject store;
		readonly string caption;
		readonly string comment;
		readonly bool storable;
		readonly bool visible;
		readonly Type editorType;
		readonly Collection<Option> items;
		protected abstract Option Create();
		public abstract void Assign(object item);
		protected Option(ComponentModel.StableObject store, string caption,
			string comment = null,
			bool storable = false, bool visible = true,
			Type editorType = null)
		{
			// An empty caption is rejected too, with ArgumentNullException.
			if (string.IsNullOrEmpty(caption))
			{
				throw new ArgumentNullException("caption");
			}
			this.store = store ?? throw new ArgumentNullException("store");
			this.caption = caption;
			this.comment = comment;
			this.storable = storable;
			this.visible = visible;
			this.editorType = editorType;
			this.items = new OptionCollection(this, this.store.Properties);
		}
		public string Caption
		{
			get { return this.caption; }
		}
		public string Comment
		{
			get { return this.comment ?? this.caption; }
		}
		public Type EditorType
		{
			get { return this.editorType; }
		}
		public ComponentModel.StableObject StableObject
		{
			get { return this.store; }
		}
		public bool Storable
		{
			get { return this.storable; }
		}
		public bool Visible
		{
			get { return this.visible; }
		}
		public IEnumerable<Option> Children
		{
			get { return this.items; }
		}
		public Option Parent { get; private set; }
		public override string ToString()
		{
			return this.Caption;
		}
		public virtual void Reset()
		{
			this.store.Reset();
		}
		protected void AddChild(Option child)
		{
			this.items.Add(child);
		}
		#region ICloneable
		public object Clone()
		{
			var o = this.Create();
			o.Assign(this);
			return o;
		}
		#endregion
	}
}
