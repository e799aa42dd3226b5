/*
 * Keeps a private list of ListItem wrappers in step with an enumerable connection and reports each
 * change to overridable hooks on the control. The connection is a default one over the control's
 * own Items list, or one for ItemsSource, preferring the binding's connection when its source
 * equals ItemsSource. Replacing the connection moves the event subscriptions and rebuilds every
 * list item. Connection events pass through private handlers to the ProcessConnection* virtuals,
 * which edit the ListItemCollection. That collection then calls InsertListItem, RemoveListItem,
 * SetListItem or ResetListItems unless its notifications are locked. Formatter and NullString
 * combine into FormatterImpl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
	[ToolboxItem(false)]
	public abstract class ListItemsControl : ControlBase, IAddChild
	{
		#region Events

		/// <summary>
		/// Raised by OnConnectionChanged only after the list items have been rebuilt for the new
		/// connection.
		/// </summary>
		public event EventHandler ConnectionChanged
		{
			add { AddEventHandler(ConnectionChangedEventKey, value); }
			remove { RemoveEventHandler(ConnectionChangedEventKey, value); }
		}

		/// <summary>
		/// Raised only when a subclass calls OnListItemDoubleClick.
		/// </summary>
		public event EventHandler<ListItemEventArgs> ListItemDoubleClick
		{
			add { AddEventHandler(ListItemDoubleClickEventKey, value); }
			remove { RemoveEventHandler(ListItemDoubleClickEventKey, value); }
		}

		public event EventHandler ItemsSourceChanged
		{
			add { AddEventHandler(ItemsSourceChangedKey, value); }
			remove { RemoveEventHandler(ItemsSourceChangedKey, value); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The items list must exist before the default connection is created over it. Fields are
		/// set directly rather than through the setters, so no ConnectionChanged is raised, no list
		/// items are built and UpdateLayoutSize is not called here.
		/// </summary>
		protected ListItemsControl()
		{
			this.desiredWidth	= DesiredWidthDefault;
			this.listItems	= new ListItemCollection(this);
			this.items			= new ObservableList<object>();
			this.defaultConnection	= Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(this.items);
			this.connection		= defaultConnection;
			this.WireConnectionEvents(true);
		}

		#endregion

		#region Properties

		[DefaultValue(null),]
		public IFormatter Formatter
		{
			get { return this.formatter; }
			set
			{
				if(object.Equals(this.formatter, value)) return;
				this.formatter	= value;
				// Rebuilt together with the current NullString, so setting either property keeps
				// both in effect.
				this.FormatterImpl	= CreateFormatterImpl(this.NullString, value);
			}
		}

		[DefaultValue(null),]
		public string NullString
		{
			get { return this.nullString; }
			set
			{
				// Two null values compare equal, so clearing an already null string does nothing.
				if(string.Equals(this.nullString, value, StringComparison.CurrentCulture)) return;
				this.nullString	= value;
				this.FormatterImpl	= CreateFormatterImpl(value, this.Formatter);
			}
		}

		public int DesiredWidth
		{
			get { return this.desiredWidth; }
			set
			{
				if(this.desiredWidth == value) return;
				this.desiredWidth	= value;
				// Only a real change reaches UpdateLayoutSize.
				UpdateLayoutSize();
			}
		}

		/// <summary>
		/// Content serialization makes the designer write the list's entries instead of replacing
		/// the list reference.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),]
		public IList Items { get { return this.items; } }

		[BindingMode(BindingMode.OneWay)]
		[DefaultValue(null)]
		[UpdateMode(UpdateMode.PropertyChanged)]
		public object ItemsSource
		{
			get { return this.itemsSource; }
			set
			{
				// The field is stored before UpdateConnection because CreateConnection and
				// GetConnectionFromBindings both read it. ItemsSourceChanged is raised last, after
				// any connection change and list rebuild.
				if(object.Equals(this.itemsSource, value)) return;
				this.itemsSource	= value;
				this.UpdateConnection();
				this.OnItemsSourceChanged(EventArgs.Empty);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never),]
		[Browsable(false),]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),]
		public IEnumerablePropertyConnection Connection
		{
			get { return this.connection; }
			// Events are unwired before the field changes, because WireConnectionEvents acts on
			// whatever the field holds. OnConnectionChanged then rebuilds the list items from the
			// new connection.
			private set
			{
				if(object.Equals(this.connection, value)) return;
				this.WireConnectionEvents(false);
				this.connection	= value;
				this.WireConnectionEvents(true);
				this.OnConnectionChanged(EventArgs.Empty);
			}
		}

		protected IListItemCollection ListItems { get { return this.listItems; } }

		#region Virtual Props.

		/// <summary>
		/// ShouldSerializeDesiredWidth and ResetDesiredWidth compare against this value.
		/// </summary>
		protected virtual int DesiredWidthDefault { get { return 100; } }

		#endregion

		#region Internals Props.

		protected internal IFormatter FormatterImpl
		{
			// Falls back to the shared default when CreateFormatterImpl produced null. For
			// example, an empty NullString with a null Formatter returns null, so Default is used.
			get { return this.formatterImpl ?? Norsavex.Windows.Forms.FormatterImpl.Default; }
			private set
			{
				if(object.Equals(this.formatterImpl, value)) return;
				this.formatterImpl	= value;
				this.OnFormatterImplChanged();
			}
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Designer ShouldSerialize/Reset pair for DesiredWidth.
		/// </summary>
		public bool ShouldSerializeDesiredWidth() { return this.DesiredWidth != this.DesiredWidthDefault; }
		public void ResetDesiredWidth() { this.DesiredWidth = this.DesiredWidthDefault; }

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes only when disposing, and base disposal runs even if unsubscribing
			// throws.
			try { if(disposing) this.WireConnectionEvents(false); }
			finally { base.Dispose(disposing); }
		}

		#endregion

		#region Virtuals

		/// <summary>
		/// The result is disposed by its callers, either at the end of a rebuild or after a single
		/// item has been created.
		/// </summary>
		protected virtual CreateListItemParams CreateListItemParams() { return new CreateListItemParams(this); }

		/// <summary>
		/// The base version ignores the params and wraps the raw item.
		/// </summary>
		protected virtual ListItem CreateListItemCore(object item, CreateListItemParams p) { return new ListItem(item); }

		#endregion

		#region List Items Notifications

		/// <summary>
		/// These hooks run after the ListItemCollection has changed its own list, and only while
		/// its notifications are unlocked. The base versions do nothing.
		/// </summary>
		protected virtual void InsertListItem(int index, ListItem item) { }
		protected virtual void RemoveListItem(int index, ListItem item) { }
		protected virtual void SetListItem(int index, ListItem old, ListItem @new) { }
		protected virtual void MoveListItem(int oldIndex, int newIndex, ListItem item) { }
		protected virtual void ResetListItems(ListItem[] arr) { }

		#endregion

		void IAddChild.AddChild(object child) { this.AddChild(child); }
		/// <summary>
		/// With the base connection logic, Items is shown only while ItemsSource is null, because
		/// only then is the default connection over Items in use.
		/// </summary>
		protected virtual void AddChild(object child) { this.Items.Add(child); }

		protected virtual void OnFormatterImplChanged() { }

		/// <summary>
		/// Rebuilds under a lock. Clear stores the previous items as the pending snapshot, and the
		/// Add calls raise no InsertListItem. Unlocking with reset then sends one ResetListItems
		/// with the old array. For example, with 3 old items and 5 source entries, ResetListItems
		/// receives the 3 old items and ListItems already holds the 5 new ones. One params object
		/// serves every item and is disposed afterwards.
		/// </summary>
		protected void CreateListItemsCore()
		{
			this.listItems.LockNotifications();
			try
			{
				this.listItems.Clear();

				using(var p			= this.CreateListItemParams())
				{
					var connection	= this.Connection;
					var count		= connection.Count;
					for(var i = 0; i < count; ++i) this.listItems.Add(CreateListItemImpl(connection[i], p));
				}
			}
			finally { this.listItems.UnlockNotifications(true); }
		}

		/// <summary>
		/// Creates a new wrapper at the same index, using a temporary params object.
		/// </summary>
		protected virtual void ProcessConnectionListItemChanged(CollectionItemChangedEventArgs e) { this.listItems[e.Index]	= CreateListItemImpl(e.Item); }

		/// <summary>
		/// Each change type maps to one collection edit, so list item indices stay aligned with the
		/// connection's indices.
		/// </summary>
		protected virtual void ProcessConnectionListChanged(ObservableEnumerableChangedEventArgs e)
		{
			switch(e.ChangedType)
			{
				case ObservableEnumerableChangedType.Insert:	this.listItems.Insert(e.NewIndex, CreateListItemImpl(e.NewItem)); break;
				case ObservableEnumerableChangedType.Replace:	this.listItems[e.OldIndex]	= CreateListItemImpl(e.NewItem); break;
				case ObservableEnumerableChangedType.Remove:	this.listItems.RemoveAt(e.OldIndex); break;
				// The existing wrapper is reused. The lock stops the remove and insert from
				// reaching RemoveListItem and InsertListItem, and unlocking without reset sends no
				// ResetListItems. Subclasses therefore see a single MoveListItem call.
				case ObservableEnumerableChangedType.Move:
					var li	= this.listItems[e.OldIndex];
					this.listItems.LockNotifications();
					try
					{
						this.listItems.RemoveAt(e.OldIndex);
						this.listItems.Insert(e.NewIndex, li);
					}
					finally { this.listItems.UnlockNotifications(false); }
					this.MoveListItem(e.OldIndex, e.NewIndex, li);
					break;
				case ObservableEnumerableChangedType.Reset:	this.CreateListItemsCore(); break;
			}
		}

		protected virtual void ProcessConnectionCurrentChanged() { }

		protected virtual void ProcessConnectionPositionChanged() { }

		protected virtual void OnConnectionChanged(EventArgs e)
		{
			// The rebuild happens before the event, so handlers see the new items.
			this.CreateListItemsCore();
			this.RaiseEvent(ConnectionChangedEventKey, e);
		}

		protected void OnListItemDoubleClick(ListItemEventArgs e) { this.RaiseEvent(ListItemDoubleClickEventKey, e); }

		private void OnItemsSourceChanged(EventArgs e) { this.RaiseEvent(ItemsSourceChangedKey, e); }

		#region CreateListItemParams

		/// <summary>
		/// Lazily creates the params and caches them. ReleaseDefaultListItemParams clears the
		/// cached reference so the next call creates a new object.
		/// </summary>
		protected CreateListItemParams CreateDefaultListItemParams() { return this.defaultCreateParams ?? (this.defaultCreateParams = this.CreateListItemParams()); }

		protected void ReleaseDefaultListItemParams() { this.defaultCreateParams	= null; }

		#endregion

		#region Connection

		/// <summary>
		/// A binding connection wins when its source matches ItemsSource. Otherwise a connection is
		/// built from ItemsSource, or the default one is used.
		/// </summary>
		protected virtual IEnumerablePropertyConnection GetEnumerablePropertyConnection() { return this.GetConnectionFromBindings() ?? this.CreateConnection(); }
		/// <summary>
		/// A non-null ItemsSource gets a new connection on every call.
		/// </summary>
		private IEnumerablePropertyConnection CreateConnection() { return this.itemsSource == null ? this.defaultConnection : Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(this.itemsSource); }

		protected void UpdateConnection() { this.Connection	= this.GetEnumerablePropertyConnection(); }

		/// <summary>
		/// Returns null when there is no ItemsSource binding, when ItemsSource is null, or when the
		/// binding's connection wraps a different source.
		/// </summary>
		private IEnumerablePropertyConnection GetConnectionFromBindings()
		{
			var bind	= this.GetBinding("ItemsSource");
			if(bind == null) return null;

			var connection	= bind.GetEnumerableConnection();
			if(this.itemsSource == null || !object.Equals(connection.Source, this.itemsSource)) return null;
			return connection;
		}

		/// <summary>
		/// Reads the field, so callers unwire before reassigning it and wire after. A null
		/// connection is skipped.
		/// </summary>
		private void WireConnectionEvents(bool wire)
		{
			var cn	= this.connection;
			if(cn == null) return;

			if(wire)
			{
				cn.ListChanged		+= this.ConnectionListChanged;
				cn.ListItemChanged	+= this.ConnectionListItemChanged;
				cn.CurrentChanged	+= this.ConnectionCurrentChanged;
				cn.PositionChanged	+= this.ConnectionPositionChanged;
			}
			else
			{
				cn.ListChanged		-= this.ConnectionListChanged;
				cn.ListItemChanged	-= this.ConnectionListItemChanged;
				cn.CurrentChanged	-= this.ConnectionCurrentChanged;
				cn.PositionChanged	-= this.ConnectionPositionChanged;
			}
		}

		#endregion

		#region ListItem Imple

		/// <summary>
		/// If no params are passed, a temporary object is created and disposed here. Params passed
		/// in belong to the caller and are left open.
		/// </summary>
		private ListItem CreateListItemImpl(object item, CreateListItemParams p = null)
		{
			CreateListItemParams dP	= null;
			if(p == null) dP		= this.CreateListItemParams();
			try { return this.CreateListItemCore(item, p ?? dP); }
			finally { if(dP != null) dP.Dispose(); }
		}

		#endregion

		#region Connection

		/// <summary>
		/// These handlers only forward, so subclasses override the Process methods instead.
		/// </summary>
		private void ConnectionListChanged(object sender, ObservableEnumerableChangedEventArgs e) { this.ProcessConnectionListChanged(e); }

		private void ConnectionListItemChanged(object sender, CollectionItemChangedEventArgs e) { this.ProcessConnectionListItemChanged(e); }

		private void ConnectionCurrentChanged(object sender, EventArgs e) { this.ProcessConnectionCurrentChanged(); }

		private void ConnectionPositionChanged(object sender, EventArgs e) { this.ProcessConnectionPositionChanged(); }

		#endregion

		#endregion

		#region Members

		/// <summary>
		/// Keys that identify each event's delegates in the storage used by AddEventHandler and
		/// RaiseEvent.
		/// </summary>
		private static readonly EventKey ConnectionChangedEventKey	= new EventKey("ConnectionChanged");
		private static readonly EventKey ListItemDoubleClickEventKey	= new EventKey("ListItemDoubleClick");
		private static readonly EventKey ItemsSourceChangedKey		= new EventKey("ItemsSourceChanged");

		private readonly ListItemCollection	listItems;
		private readonly ObservableList<object>	items;
		private readonly IEnumerablePropertyConnection	defaultConnection;
		private CreateListItemParams	defaultCreateParams;
		private object itemsSource;
		private IEnumerablePropertyConnection	connection;
		private int desiredWidth;
		private IFormatter	formatter;
		private string		nullString;
		private IFormatter formatterImpl;

		/// <summary>
		/// A null or empty null string returns the formatter unchanged, which may be null. Any
		/// other string wraps it.
		/// </summary>
		private static IFormatter CreateFormatterImpl(string nullString, IFormatter formatter)
		{
			if(string.IsNullOrEmpty(nullString)) return formatter;
			return new NullStringFormatter(nullString, formatter);
		}

		#endregion

		#region Nested Types

		#region ListItemCollection

		/// <summary>
		/// Wraps a List&lt;ListItem&gt; and reports edits back to the owning control. The counter
		/// holds the lock nesting depth, and locked holds the snapshot taken by Clear while
		/// notifications are suppressed.
		/// </summary>
		private sealed class ListItemCollection : IListItemCollection, IList<ListItem>
		{
			#region Constructors

			public ListItemCollection(ListItemsControl control)
			{
				this.control	= control;
				this.items	= new List<ListItem>();
			}

			#endregion

			#region Methods

			/// <summary>
			/// Locks nest, and each one needs a matching unlock.
			/// </summary>
			public void LockNotifications() { ++this.counter; }

			/// <summary>
			/// Only the unlock that brings the counter to zero acts, and unlocks at zero are
			/// ignored. With reset, ResetListItems receives the stored snapshot, which is null if
			/// nothing was cleared during the lock. The snapshot is dropped in either case.
			/// </summary>
			public void UnlockNotifications(bool reset)
			{
				if(this.counter > 0 && --this.counter == 0)
				{
					if(reset) this.NotifyReset(this.locked);
					this.locked	= null;
				}
			}

			/// <summary>
			/// With an explicit index, an out-of-range value throws. Without one, the item is
			/// searched for and false is returned when it is missing.
			/// </summary>
			private bool RemoveItemCore(ListItem item, int? index = null)
			{
				var idx	= index ?? this.IndexOf(item);
				if(idx < 0 || idx >= this.Count)
				{
					if (index == null) return false;
					throw new IndexOutOfRangeException();
				}
				this.items.RemoveAt(idx);
				this.NotifyRemove(idx, item);
				return true;
			}

			private void NotifyInsert(int index, ListItem item) { if(this.counter == 0) this.control.InsertListItem(index, item); }
			private void NotifyRemove(int index, ListItem item) { if(this.counter == 0) this.control.RemoveListItem(index, item); }
			private void NotifySet(int index, ListItem old, ListItem @new) { if(this.counter == 0) this.control.SetListItem(index, old, @new); }
			/// <summary>
			/// While locked, the array is kept for the outermost unlock instead of being sent.
			/// </summary>
			private void NotifyReset(ListItem[] arr)
			{
				if(this.counter == 0) this.control.ResetListItems(arr);
				else this.locked	= arr;
			}

			#region IList<ListItem>

			public void Insert(int index, ListItem item)
			{
				this.items.Insert(index, item);
				this.NotifyInsert(index, item);
			}

			public void RemoveAt(int index) { this.RemoveItemCore(this[index], index); }

			/// <summary>
			/// Assigning an equal value does nothing. Otherwise SetListItem receives both the old
			/// and the new item.
			/// </summary>
			public ListItem this[int index]
			{
				get { return this.items[index]; }
				set
				{
					var old	= this[index];
					if(object.Equals(old, value)) return;
					this.items[index]	= value;
					this.NotifySet(index, old, value);
				}
			}

			#endregion

			#region ICollection<ListItem>

			public void Add(ListItem item) { this.Insert(this.Count, item); }
			/// <summary>
			/// An existing snapshot is reused, so repeated clears under one lock report the
			/// contents from before the first clear. For example, lock, clear [A,B], add C, clear
			/// again: the snapshot stays [A,B].
			/// </summary>
			public void Clear()
			{
				var arr	= this.locked ?? this.ToArray();
				this.items.Clear();
				this.NotifyReset(arr);
			}

			public bool Contains(ListItem item) { return this.items.Contains(item); }

			public void CopyTo(ListItem[] array, int arrayIndex) { this.items.CopyTo(array, arrayIndex); }
			bool ICollection<ListItem>.IsReadOnly { get { return false; } }

			public bool Remove(ListItem item) { return this.RemoveItemCore(item); }

			#endregion

			#region IListItemCollection

			public int Count { get { return this.items.Count; } }
			ListItem IListItemCollection.this[int index] { get { return this[index]; } }
			public int IndexOf(ListItem item) { return this.items.IndexOf(item); }

			/// <summary>
			/// Linear search comparing each item's Obj with object.Equals. Returns the first match,
			/// or a null item and false when nothing matches.
			/// </summary>
			public bool Find(object obj, out ListItem item)
			{
				var count	= this.items.Count;
				for(var i = 0; i < count; ++i)
				{
					var current	= this.items[i];
					if(!object.Equals(obj, current.Obj)) continue;
					item		= current;
					return true;
				}
				item	= null;
				return false;
			}

			#endregion

			#region IEnumerable<ListItem>

			public IEnumerator<ListItem> GetEnumerator() { return this.items.GetEnumerator(); }
			IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

			#endregion

			#endregion

			#region Members

			private readonly ListItemsControl control;
			private readonly List<ListItem>	items;
			private int counter;
			private ListItem[] locked;

			#endregion
		}

		#endregion

		#region NullStringFormatter

		/// <summary>
		/// Formats with the inner formatter or the default one, and substitutes the null string
		/// when the result is null or empty.
		/// </summary>
		private class NullStringFormatter : IFormatter
		{
			#region Constructors

			public NullStringFormatter(string nullString, IFormatter formatter = null)
			{
				// A null string becomes empty.
				this.nullString	= nullString ?? string.Empty;
				this.formatter	= formatter;
			}

			#endregion

			#region Methods

			public string Format(object obj)
			{
				var s	= (this.formatter ?? Norsavex.Windows.Forms.FormatterImpl.Default).Format(obj);
				return string.IsNullOrEmpty(s) ? this.nullString : s;
			}

			#endregion

			#region Members

			private readonly string nullString;
			private readonly IFormatter formatter;

			#endregion
		}

		#endregion

		#endregion
	}
}
