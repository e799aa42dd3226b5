/*
 * Binds properties of target objects to values reached from data sources by dotted member paths.
 * Each source gets a root manager, and each path segment becomes a chained related manager that
 * reads the named member from its parent's current object, so a change at any level flows down
 * through value-changed events to deeper levels. When a level's value is a list, an enumerable
 * connection tracks a current item and position, and child levels read from that item rather than
 * from the list. Bindings are stored per target object and built from one or more such providers.
 * Replacing an object's attached context provider unbinds it from the old context.
 */
namespace Norsavex.ComponentModel
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Reflection;
	using System.Text;

	public sealed class BindingContext
	{
		/// <summary>
		/// One level of a binding path. It holds the level's value, and for list values the current
		/// item. Whenever that current object changes, it reconnects every child manager to it.
		/// </summary>
		private abstract class BindingManager : IConnectionProvider
		{
			/// <summary>
			/// Null for a root. For a related manager, this is the manager whose current object it
			/// reads from. Only the Path walk follows it.
			/// </summary>
			private readonly BindingManager parent;
			/// <summary>
			/// Child managers keyed by member name. Each is created on first request and
			/// reconnected whenever this level's current object changes.
			/// </summary>
			private readonly Dictionary<string, RelatedManager> managers;
			/// <summary>
			/// The value lives in propertyConnection, and when that value is a non-string
			/// enumerable its current item lives here. Both events are wired in the constructor to
			/// keep Current in step.
			/// </summary>
			private readonly EnumerablePropertyConnection enumerableConnection;
			private readonly PropertyConnection propertyConnection;
			/// <summary>
			/// The object children read their member from: the current list item, or DataSource
			/// itself when it is not a list.
			/// </summary>
			private object current;

			protected BindingManager(BindingManager parent)
			{
				this.parent = parent;
				this.managers = new Dictionary<string, RelatedManager>();
				this.propertyConnection = new PropertyConnection();
				this.enumerableConnection = new EnumerablePropertyConnection();

				this.propertyConnection.ValueChanged += this.PropertyConnectionValueChanged;
				this.enumerableConnection.CurrentChanged += this.EnumerableConnectionCurrentChanged;
			}

			public object DataSource
			{
				get
				{
					// The connection stores Binding.NotSet for "no value", and callers of
					// DataSource see null instead.
					var result = this.propertyConnection.Value;
					return !Equals(result, Binding.NotSet) ? result : null;
				}
				protected set => this.propertyConnection.Value = value;
			}

			private PropertyDescriptor Property
			{
				get => this.propertyConnection.Property;
				set => this.propertyConnection.Property = value;
			}

			private object Current
			{
				get { return current; }
				set
				{
					if (Equals(current, value))
						return;

					// The type change is measured before assignment so children learn whether
					// their descriptors still fit. For example, swapping one instance for another
					// of the same type keeps descriptors, while swapping to another type or to
					// null does not.
					var typeChanged = IsTypeChanged(current, value);
					current = value;
					OnCurrentChanged(typeChanged);
				}
			}

			/// <summary>
			/// IsConnected is false only for the Empty accessor, which covers null, strings and
			/// non-enumerables, so such values are themselves the current object.
			/// </summary>
			private object CurrentCore => !this.enumerableConnection.IsConnected ? this.DataSource : this.enumerableConnection.Current;

			/// <summary>
			/// Runs after DataSource changes. It re-points the enumerable at the new value first,
			/// because CurrentCore reads from it, and only then recomputes Current, which
			/// reconnects the children.
			/// </summary>
			protected virtual void ProcessPropertyConnectionValueChanged()
			{
				this.enumerableConnection.AssignSource(this.DataSource);
				this.UpdateCurrent();
			}

			/// <summary>
			/// Children are cached by member, so the same string returns the same manager; a
			/// missing one is built by CreateRelatedBindingManager.
			/// </summary>
			public BindingManager GetRelatedBindingManager(string member) => this.managers.Get(member, this.CreateRelatedBindingManager);

			protected virtual void Refresh()
			{ }

			private RelatedManager CreateRelatedBindingManager(string member)
			{
				if (string.IsNullOrEmpty(member))
					throw new ArgumentNullException(nameof(member));

				var result = new RelatedManager(member, this);

				var current = this.Current;
				// The member is looked up with ignoreCase true, so "name" matches a Name property.
				// A null current gives a null descriptor and Connect returns at once, so the new
				// manager keeps DataSource at NotSet until a later Connect supplies a target.
				result.Connect(current, current == null ? null : TypeDescriptor.GetProperties(current).Find(member, true));

				return result;
			}

			private void UpdateCurrent() => this.Current = this.CurrentCore;

			private void OnCurrentChanged(bool typeChanged)
			{
				var current = this.Current;
				// Every child is reconnected to the new current object, each receiving the
				// descriptor the resolver picks for this kind of change.
				ConnectAll(this.managers.Values, current, PropertyDescriptorResolver.Create(current, typeChanged));
			}

			private void PropertyConnectionValueChanged(object sender, EventArgs e) => this.ProcessPropertyConnectionValueChanged();

			private void EnumerableConnectionCurrentChanged(object sender, EventArgs e) => this.UpdateCurrent();

			#region IConnectionProvider

			string IConnectionProvider.Path
			{
				get
				{
					// Joins member names from this manager up through its related ancestors. For
					// example, a manager for Address under Customer yields "Customer.Address". The
					// walk stops at the root, whose own path is empty.
					var builder = new StringBuilder();
					var manager = this as RelatedManager;
					while (manager != null)
					{
						if (builder.Length > 0)
							builder.Insert(0, '.');
						builder.Insert(0, manager.Member);
						manager = manager.parent as RelatedManager;
					}
					return builder.ToString();
				}
			}

			IPropertyConnection IConnectionProvider.GetPropertyConnection() => this.propertyConnection;

			IEnumerablePropertyConnection IConnectionProvider.GetEnumerableConnection() => this.enumerableConnection;

			void IConnectionProvider.Refresh() => this.Refresh();

			#endregion

			/// <summary>
			/// Equal objects never count as a type change, and exactly one null always does.
			/// Otherwise runtime types are compared, so null to null gives false.
			/// </summary>
			private static bool IsTypeChanged(object obj1, object obj2)
			{
				if (Equals(obj1, obj2))
					return false;

				if (obj1 == null || obj2 == null)
					return true;

				return obj1.GetType() != obj2.GetType();
			}

			private static void ConnectAll(IEnumerable<RelatedManager> items, object obj, PropertyDescriptorResolver resolver)
			{
				foreach (var item in items)
					item.Connect(obj, resolver.Resolve(item));
			}

			/// <summary>
			/// Picks each child's descriptor after the current object changes. Self keeps the
			/// existing descriptor when the runtime type is unchanged. Find looks members up by
			/// name, ignoring case, on the new object's properties. Null gives every child no
			/// property when the new object is null.
			/// </summary>
			private abstract class PropertyDescriptorResolver
			{
				public abstract PropertyDescriptor Resolve(RelatedManager manager);

				public static PropertyDescriptorResolver Create(object obj, bool typeChanged)
				{
					if (!typeChanged)
						return Self.Value;

					if (obj != null)
						return new Find(TypeDescriptor.GetProperties(obj));

					return Null.Value;
				}

				private sealed class Find : PropertyDescriptorResolver
				{
					private readonly PropertyDescriptorCollection props;

					public Find(PropertyDescriptorCollection props) => this.props = props;

					public override PropertyDescriptor Resolve(RelatedManager connection) => this.props.Find(connection.Member, true);
				}

				private sealed class Null : PropertyDescriptorResolver
				{
					public static readonly PropertyDescriptorResolver Value = new Null();

					private Null()
					{ }

					public override PropertyDescriptor Resolve(RelatedManager connection) => null;
				}

				private sealed class Self : PropertyDescriptorResolver
				{
					public static readonly PropertyDescriptorResolver Value = new Self();

					private Self()
					{ }

					public override PropertyDescriptor Resolve(RelatedManager manager) => manager.Property;
				}
			}

			/// <summary>
			/// A path segment bound to one member of its parent's current object (the target). Its
			/// DataSource mirrors that member's value in both directions: property notifications
			/// pull the value in, and assigning DataSource writes it back through the descriptor.
			/// </summary>
			private sealed class RelatedManager : BindingManager
			{
				private readonly string member;

				private object target;
				/// <summary>
				/// Re-entrance guard for Sync, so a value copied in one direction is not copied
				/// straight back.
				/// </summary>
				private bool lockSync;

				public RelatedManager(string member, BindingManager parent)
					: base(parent)
				{
					this.member = member;
				}

				public string Member => this.member;

				private object ValueCore
				{
					get
					{
						var prop = this.Property;
						// Without a target or a descriptor the value reads as Binding.NotSet,
						// which the DataSource getter exposes as null.
						return this.target == null || prop == null ? Binding.NotSet : prop.GetValue(this.target);
					}
					set
					{
						var prop = this.Property;

						// Writes are dropped when there is no target or descriptor to write to.
						if (this.target == null || prop == null)
							return;

						prop.SetValue(this.target, value);
					}
				}

				/// <summary>
				/// Detaches the value-changed handler from the old target and descriptor before
				/// switching, so notifications from the old object stop. It then attaches to the
				/// new pair and pulls its value. An equal target returns at once without touching
				/// the descriptor.
				/// </summary>
				public void Connect(object obj, PropertyDescriptor prop)
				{
					if (Equals(obj, this.target))
						return;

					this.WireValueChanged(false);
					this.Property = prop;
					this.target = obj;
					this.WireValueChanged(true);
					// Pulling sets DataSource; if the value changed, that cascades to this
					// manager's enumerable, Current and children.
					this.Sync(true);
				}

				protected override void Refresh()
				{
					// Re-reads the member even when no change notification arrived.
					this.Sync(true);
					base.Refresh();
				}

				private void WireValueChanged(bool wire)
				{
					var prop = this.Property;
					if (this.target != null && prop != null)
					{
						if (wire)
							prop.AddValueChanged(this.target, this.ValueChangedHandler);
						else
							prop.RemoveValueChanged(this.target, this.ValueChangedHandler);
					}
				}

				private void ValueChangedHandler(object sender, EventArgs e) => this.Sync(true);

				/// <summary>
				/// Trace: Sync(true) sets DataSource, whose ValueChanged calls
				/// ProcessPropertyConnectionValueChanged, which calls Sync(false). The lock makes
				/// that inner call return, so the pulled value is not written back, while the base
				/// processing still runs.
				/// </summary>
				private void Sync(bool toConnection)
				{
					if (this.lockSync)
						return;

					this.lockSync = true;
					try
					{
						if (toConnection)
							this.DataSource = this.ValueCore;
						else
							this.ValueCore = this.DataSource;
					}
					finally
					{
						// Reset in finally so a throwing getter or setter does not leave syncing
						// disabled for good.
						this.lockSync = false;
					}
				}

				protected override void ProcessPropertyConnectionValueChanged()
				{
					// Pushes the new value to the target before the base updates the enumerable
					// and the children. A push started inside a pull is suppressed by lockSync.
					this.Sync(false);
					base.ProcessPropertyConnectionValueChanged();
				}
			}
		}

		/// <summary>
		/// Bindings of one target object, looked up by target property name, plus the target's
		/// property descriptors used to resolve BindingInformation. The shared Default instance
		/// stands in for targets that have no storage: its lookup returns null and its operations
		/// do nothing.
		/// </summary>
		private class BindingStorage : IEnumerable<Binding>
		{
			public static readonly BindingStorage Default = new DefaultImpl();
			private readonly object owner;
			private readonly PropertyDescriptorCollection properties;
			private readonly IBindingCollection bindings;

			public BindingStorage(object owner)
			{
				this.owner = owner;
				this.properties = TypeDescriptor.GetProperties(owner);
				// A collection the owner offers through ServiceProvider is used when present;
				// otherwise a private BindingCollection is created.
				this.bindings = ServiceProvider.QueryService<IBindingCollection>(owner) ?? new BindingCollection();
			}

			/// <summary>
			/// Used only by DefaultImpl, which leaves every field null; GetEnumerator checks for
			/// that.
			/// </summary>
			private BindingStorage()
			{ }

			public virtual Binding this[string property] => this.bindings.Get(property);

			/// <summary>
			/// Runs a chain of checks, each of which writes a trace line and returns without
			/// binding. The checks are: already bound, no providers, unknown property, read-only
			/// target, non-default value under ifDefault, and an unsupported multi-source setup.
			/// Only after all pass is a Binding created, stored and activated.
			/// </summary>
			public virtual void Bind(BindingInformation bi, IConnectionProvider[] cps, bool ifDefault = false)
			{
				var prop = bi.PropertyName;
				var mode = bi.Mode;

				var contains = this.bindings.Contains(prop);
				Trace.WriteLineIf(contains, "Property \"{0}\" already binded.".Fmt(prop));

				if (contains)
					return;

				if (cps == null || cps.Length == 0)
				{
					Trace.WriteLine("Can't bind property \"{0}\" binding source is null.".Fmt(prop));
					return;
				}

				var pd = bi.GetPropertyDescriptor(this.properties);
				var hasProp = pd != null;
				Trace.WriteLineIf(!hasProp, "Type \"{0}\" hasn't property name \"{1}\".".Fmt(this.owner.GetType(), prop));

				if (!hasProp)
					return;

				// A read-only target property can still feed a source, so it is accepted only for
				// OneWayToSource.
				var canBind = !pd.IsReadOnly || mode == BindingMode.OneWayToSource;
				Trace.WriteLineIf(!canBind, "Can't bind to property \"{0}\" with mode \"{1}\".".Fmt(prop, mode));

				if (!canBind)
					return;

				// With ifDefault, modes that write into the target are skipped when
				// ShouldSerializeValue reports a non-default value, so an explicitly set value is
				// not overwritten. OneWayToSource is not affected by this check.
				if (ifDefault && (mode == BindingMode.OneWay || mode == BindingMode.TwoWay) && pd.ShouldSerializeValue(this.owner))
				{
					Trace.WriteLine("Can't bind property \"{0}\". It has not default value.".Fmt(prop));
					return;
				}

				IValueConverter converter;
				IConnectionProvider source;

				// Several providers form a multi binding. Only OneWay is allowed, the converter
				// must be an IMultiValueConverter, and the providers are combined into one
				// MultiBindingConnectionProvider.
				if (cps.Length > 1)
				{
					if (mode != BindingMode.OneWay)
					{
						Trace.WriteLine("Can't bind to property \"{0}\" with mode \"{1}\".".Fmt(prop, mode));
						return;
					}

					if (!(bi.Converter is IMultiValueConverter connConverter))
					{
						Trace.WriteLine("Can't create multi binding to property \"{0}\" without IMultiValueConverter.".Fmt(prop));
						return;
					}

					converter = new MultiConverter(connConverter);
					source = new MultiBindingConnectionProvider(cps);
				}
				else
				{
					// A single provider uses the given converter as is. When none is given and
					// UseTypeConverter is set, conversion falls back to the TypeConverters of the
					// two properties.
					converter = bi.Converter as IValueConverter;
					source = cps[0];
					if (converter == null && bi.UseTypeConverter)
						converter = new TypeValueConverter(pd, source.GetPropertyConnection());
				}

				var bind = new Binding(this.owner, pd, mode, bi.UpdateMode, converter, bi.Parameter, source);

				// The binding is stored before Bind runs, so the property already counts as bound
				// during activation.
				this.bindings.Add(bind);
				bind.Bind();
			}

			public virtual void Unbind(string property, bool reset)
			{
				// Unknown property names are ignored.
				var bind = this.bindings.Get(property);
				if (bind != null)
				{
					bind.Unbind(reset);
					this.bindings.Remove(bind);
				}
			}

			public virtual void UnbindAll(bool reset)
			{
				// Each binding is unbound with the same reset flag before the collection is
				// cleared.
				foreach (var item in this.bindings)
				{
					item.Unbind(reset);
				}
				this.bindings.Clear();
			}

			/// <summary>
			/// bindings is null only in DefaultImpl, which then enumerates as empty.
			/// </summary>
			public IEnumerator<Binding> GetEnumerator() => this.bindings != null ? this.bindings.GetEnumerator() : (IEnumerator<Binding>)default(Norsavex.Collections.Generic.EmptyEnumerator<Binding>);

			IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

			private sealed class DefaultImpl : BindingStorage
			{
				public override Binding this[string property] => null;

				override public void Bind(BindingInformation bi, IConnectionProvider[] cps, bool ifDefault = false)
				{ }

				public override void Unbind(string property, bool reset)
				{ }

				public override void UnbindAll(bool reset)
				{ }
			}

			/// <summary>
			/// Adapts an IMultiValueConverter to the single-value interface. The combined input is
			/// cast to an object array, so anything else arrives as null. Converting back always
			/// yields Binding.DoNothing, matching the OneWay-only rule for multi bindings.
			/// </summary>
			private sealed class MultiConverter : IValueConverter
			{
				private readonly IMultiValueConverter converter;

				public MultiConverter(IMultiValueConverter converter) => this.converter = converter ?? throw new ArgumentNullException(nameof(converter));

				public object Convert(object obj, object param) => this.converter.Convert(obj as object[], param);

				public object ConvertBack(object obj, object param) => Binding.DoNothing;
			}

			/// <summary>
			/// Converts between the target property type and the source property type using the
			/// source property's TypeConverter. That converter is read from the connection on every
			/// call because the connection's descriptor changes as the path is reconnected.
			/// </summary>
			private sealed class TypeValueConverter : IValueConverter
			{
				private readonly PropertyDescriptor property;
				private readonly IPropertyConnection connection;

				public TypeValueConverter(PropertyDescriptor property, IPropertyConnection connection)
				{
					this.property = property;
					this.connection = connection;
				}

				public object Convert(object obj, object param) => ConvertValue(this.connection.Property?.Converter, obj, this.property.PropertyType, false);

				public object ConvertBack(object obj, object param)
				{
					var prop = this.connection.Property;
					TypeConverter cnv = null;
					Type type = null;
					if (prop != null)
					{
						cnv = prop.Converter;
						type = prop.PropertyType;
					}
					return ConvertValue(cnv, obj, type, true);
				}

				/// <summary>
				/// Returns Binding.DoNothing whenever no conversion is possible. Null becomes null
				/// for Nullable&lt;T&gt; and reference types but DoNothing for plain value types;
				/// for example, null to int? gives null and null to int gives DoNothing. Values
				/// already assignable pass through unchanged.
				/// </summary>
				private static object ConvertValue(TypeConverter cnv, object value, Type destination, bool from)
				{
					if (cnv == null || destination == null)
						return Binding.DoNothing;

					if (value == null)
					{
						if (destination.IsGenericType && destination.GetGenericTypeDefinition() == typeof(Nullable<>))
							return null;

						return !destination.IsValueType ? null : Binding.DoNothing;
					}

					var type = value.GetType();
					if (destination.IsAssignableFrom(type))
						return value;

					// for enums
					if (from)
					{
						// Converting back turns the value into the source type with ConvertFrom;
						// converting forward uses the source converter's ConvertTo to produce the
						// target type.
						return !cnv.CanConvertFrom(type) ? Binding.DoNothing : cnv.ConvertFrom(value);
					}
					return !cnv.CanConvertTo(destination) ? Binding.DoNothing : cnv.ConvertTo(value, destination);
				}
			}
		}

		/// <summary>
		/// Presents a source collection as an IList with a current item and position. It also holds
		/// at most one pending new item (New), which appears as an extra last element until it is
		/// committed to the source or rolled back. Position and Current drive each other, and the
		/// equality checks in both setters end the exchange. Changes reported by the source are
		/// reconciled with the pending item and position before ListChanged is raised.
		/// </summary>
		private class EnumerablePropertyConnection : Entity, IEnumerablePropertyConnection, IList
		{
			/// <summary>
			/// Sentinel for "no current item", distinct from a null element; Current reports it as
			/// null.
			/// </summary>
			private static readonly object NullObject = new NamedObject("NullObject");
			/// <summary>
			/// Handlers for the four events are registered, removed and invoked through these keys.
			/// </summary>
			private static readonly EventKey PositionChangedKey = new EventKey(nameof(PositionChanged));
			private static readonly EventKey CurrentChangedKey = new EventKey(nameof(CurrentChanged));
			private static readonly EventKey ListItemChangedKey = new EventKey(nameof(ListItemChanged));
			private static readonly EventKey ListChangedKey = new EventKey(nameof(ListChanged));
			private const int UnknownPosition = -1;

			private Accessor accessor;
			private IElementCreator creator;
			private IEditableEnumerable editable;
			private INotifyCollectionItemChanged itemChanged;
			private int position;
			private object current;

			/// <summary>
			/// While true, ListChanged is not raised, so a bulk operation can report one summary
			/// event, or none, instead of one event per item.
			/// </summary>
			private bool lockListChanged;

			public EnumerablePropertyConnection(object source = null) => this.InitializeSource(source);

			public bool IsConnected => this.accessor.IsConnected;

			private object CurrentCore
			{
				get => this.current;
				set
				{
					// Values not in the list are replaced by the existing current, so assigning an
					// unknown object leaves Current unchanged.
					value = this.CoerceCurrent(value);
					if (Equals(this.current, value))
						return;

					this.current = value;
					this.OnCurrentChanged(EventArgs.Empty);
				}
			}

			internal void AssignSource(object source)
			{
				// Reassigning an equal source is ignored, keeping the position and the pending
				// item.
				if (Equals(this.Source, source))
					return;

				this.InitializeSource(source);
			}

			/// <summary>
			/// Order matters here. The pending item is rolled back while the old accessor can still
			/// index it, and handlers come off the old source before the helpers are replaced. A
			/// Reset is raised only after the new source is wired.
			/// </summary>
			private void InitializeSource(object source)
			{
				this.RollbackNew();
				this.WireEvents(false);
				this.accessor = Accessor.Create(source);
				this.creator = ElementCreator.Create(source);
				this.itemChanged = NotifyCollectionItemChanged.Create(source);
				this.editable = EditableEnumerable.Create(source);
				this.ResetFields();
				this.WireEvents(true);
				this.OnListChanged(ObservableEnumerableChangedEventArgs.Reset);
			}

			private void ResetFields()
			{
				this.position = UnknownPosition;
				this.New = null;
				// Written directly to the field, so no CurrentChanged is raised here.
				this.current = NullObject;
			}

			private void WireEvents(bool wire)
			{
				if (wire)
				{
					if (this.accessor != null)
						this.accessor.Changed += this.AccessorChanged;

					if (this.itemChanged != null)
						this.itemChanged.ItemChanged += this.ItemChanged;
				}
				else
				{
					if (this.accessor != null)
						this.accessor.Changed -= this.AccessorChanged;

					if (this.itemChanged != null)
						this.itemChanged.ItemChanged -= this.ItemChanged;
				}
			}

			/// <summary>
			/// Inserts the pending item into the source at its visible index Count - 1, with
			/// ListChanged suppressed because the item was already announced when added. For
			/// example, a source of 3 plus a pending item gives Count 4, so the item goes in at 3,
			/// the end. It then unhooks dirty tracking and clears New.
			/// </summary>
			private void CommitNew()
			{
				if (this.New != null)
				{
					this.lockListChanged = true;
					try
					{
						this.editable.Insert(this.Count - 1, this.New);
					}
					finally
					{
						this.lockListChanged = false;
					}
					this.WireEditableObjectEvents(this.New as IEditableObject, false);
					this.New = null;
				}
			}

			/// <summary>
			/// Removes the pending item from view. The index is used only for the DeleteItem event;
			/// callers reacting to a source change pass the index the item had before that change.
			/// </summary>
			private void RollbackNew(int? proposedIndex = null)
			{
				if (this.New != null)
				{
					var index = proposedIndex ?? this.Count - 1;
					this.RemoveCore(index, this.New);
				}
			}

			private object CoerceCurrent(object value)
			{
				if (value == null || Equals(value, NullObject))
					return value;

				return this.Contains(value) ? value : this.CurrentCore;
			}

			/// <summary>
			/// -1 or an empty list gives -1, an in-range value is kept, and anything else keeps the
			/// old position. For example, with 3 items, 5 leaves Position unchanged while 2 is
			/// accepted.
			/// </summary>
			private int CoercePosition(int value)
			{
				var count = this.Count;
				if (value == UnknownPosition || count == 0)
					return UnknownPosition;

				if (0 <= value && value < count)
					return value;

				return this.position;
			}

			private void ClearCore()
			{
				// Removes items one by one from index 0 with ListChanged suppressed, then resets
				// the position, pending item and current, and raises a single Reset.
				if (this.SupportRemove)
				{
					this.lockListChanged = true;
					try
					{
						while (this.Count > 0)
							this.RemoveAt(0);
					}
					finally
					{
						this.lockListChanged = false;
					}
					this.ResetFields();
					this.OnListChanged(ObservableEnumerableChangedEventArgs.Reset);
					return;
				}

				throw new InvalidOperationException();
			}

			private void InsertCore(int index, object item)
			{
				// Inserting the pending item does not touch the source: it is only announced as
				// InsertItem at the given index and gets its dirty and property-change handlers.
				// Any other item first drops a pending one and then goes into the source.
				if (this.SupportInsert)
				{
					if (Equals(item, this.New))
					{
						this.WireEditableObjectEvents(item as IEditableObject, true);
						this.OnListChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.InsertItem, UnknownPosition, index, null, item));
					}
					else
					{
						this.RollbackNew();
						this.editable.Insert(index, item);
					}
					return;
				}

				throw new InvalidOperationException();
			}

			private void RemoveCore(int index, object item)
			{
				// The pending item can be removed even from a read-only source, because it was
				// never in it.
				if (this.SupportRemove || Equals(item, this.New))
				{
					if (Equals(item, this.New))
					{
						this.New = null;
						this.WireEditableObjectEvents(item as IEditableObject, false);
						this.OnListChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.DeleteItem, index, UnknownPosition, item, null));
					}
					else
					{
						this.RollbackNew();
						this.editable.Remove(index, item);
					}

					// When the current item was removed, the item that moved into its position
					// becomes current; if it was the last one, Position steps back. For example,
					// removing the 3rd of 3 at position 2 gives position 1, and removing the only
					// item gives -1.
					if (Equals(this.CurrentCore, item))
					{
						if (this.Position < this.Count)
							this.CurrentCore = this[this.Position];
						else
							this.Position--;
					}
				}
				else
				{
					throw new InvalidOperationException();
				}
			}

			/// <summary>
			/// Replacing the pending item swaps New for the new object, which is wired with IsDirty
			/// set to true so that Validate will commit it. Other indexes are written to the
			/// source. Current follows the replacement when the old item was current.
			/// </summary>
			private void SetCore(int index, object item)
			{
				if (this.SupportSet)
				{
					var oldItem = this[index];
					if (!Equals(oldItem, item))
					{
						var current = this.CurrentCore;
						if (Equals(oldItem, this.New))
						{
							this.WireEditableObjectEvents(this.New as IEditableObject, false);
							this.New = item;
							this.WireEditableObjectEvents(this.New as IEditableObject, true, true);
							this.OnListChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.SetItem, index, UnknownPosition, oldItem, this.New));
						}
						else
						{
							this.editable.Set(index, item);
						}
						if (Equals(oldItem, current))
							this.CurrentCore = item;
					}
				}
				else
				{
					throw new InvalidOperationException();
				}
			}

			/// <summary>
			/// Wiring sets IsDirty to markAsDirty, and unwiring detaches and then clears IsDirty.
			/// The handlers on both interfaces report changes of the pending item as
			/// ListItemChanged.
			/// </summary>
			private void WireEditableObjectEvents(object obj, bool wire, bool markAsDirty = false)
			{
				if (obj is IEditableObject imp)
				{
					if (wire)
					{
						imp.IsDirty = markAsDirty;
						imp.IsDirtyChanged += this.EditableObjectIsDirtyChanged;
					}
					else
					{
						imp.IsDirtyChanged -= this.EditableObjectIsDirtyChanged;
						imp.IsDirty = false;
					}
				}
				if (obj is INotifyPropertyChanged npch)
				{
					if (wire)
						npch.PropertyChanged += this.NewObjectPropertyChanged;
					else
						npch.PropertyChanged -= this.NewObjectPropertyChanged;
				}
			}

			private void OnPositionChanged(EventArgs e)
			{
				var position = this.Position;
				// Sets Current from the new position, or NullObject when out of range. The
				// resulting OnCurrentChanged reassigns the same position, which the Position
				// setter's equality check ignores.
				this.CurrentCore = 0 <= position && position < this.Count ? this[position] : NullObject;
				this.Invoke(PositionChangedKey, e);
			}

			private void OnCurrentChanged(EventArgs e)
			{
				this.Position = this.IndexOf(this.CurrentCore);
				this.Invoke(CurrentChangedKey, e);
			}

			private void OnListItemChanged(CollectionItemChangedEventArgs e) => this.Invoke(ListItemChangedKey, e);

			private void OnListChanged(ObservableEnumerableChangedEventArgs e)
			{
				if (!this.lockListChanged)
					this.Invoke(ListChangedKey, e);
			}

			/// <summary>
			/// These handlers are attached only to the pending item, whose index is always Count -
			/// 1.
			/// </summary>
			private void EditableObjectIsDirtyChanged(object sender, EventArgs e) => this.OnListItemChanged(new CollectionItemChangedEventArgs(this.Count - 1, this.New));

			private void NewObjectPropertyChanged(object sender, PropertyChangedEventArgs e) => this.OnListItemChanged(new CollectionItemChangedEventArgs(this.Count - 1, this.New));

			private void ItemChanged(object sender, CollectionItemChangedEventArgs e) => this.OnListItemChanged(e);

			/// <summary>
			/// Reconciles the pending item and the position with a change the source has already
			/// applied, then forwards the event.
			/// </summary>
			private void AccessorChanged(object sender, ObservableEnumerableChangedEventArgs e)
			{
				switch (e.ChangedType)
				{
					case ObservableEnumerableChangedType.InsertItem:
						// After an external insert the pending item is dropped; Count - 2 is the
						// index it had before. For example, a source going from 3 to 4 with a
						// pending item gives Count 5, and the item was at index 3.
						this.RollbackNew(this.Count - 2);
						this.Position = this.IndexOf(this.CurrentCore);
						break;
					case ObservableEnumerableChangedType.SetItem:
						// When the current item is replaced in place, Current follows it to the
						// new item.
						if (Equals(this.CurrentCore, e.OldItem))
							this.CurrentCore = e.NewItem;
						break;
					case ObservableEnumerableChangedType.DeleteItem:
						// After a delete, Count equals the pending item's old index. For example,
						// a source going from 3 to 2 gives Count 3, and the item was at 3.
						this.RollbackNew(this.Count);
						// Removing the current item moves Current to its successor, or steps back
						// when it was last. Removing an earlier item shifts Position down by one
						// so it stays on the same item.
						if (this.Position == e.OldIndex)
						{
							if (this.Position < this.Count)
								this.CurrentCore = this[this.Position];
							else
								this.Position--;
						}
						else if (e.OldIndex < this.Position)
							this.Position--;
						break;
					case ObservableEnumerableChangedType.MoveItem:
						this.Position = this.IndexOf(this.CurrentCore);
						break;
					case ObservableEnumerableChangedType.Reset:
						// Current is cleared before the pending item is rolled back and the fields
						// reset.
						this.CurrentCore = NullObject;
						this.RollbackNew();
						this.ResetFields();
						break;
				}
				this.OnListChanged(e);
			}

			public object Source => this.accessor.Source;

			public object New { get; private set; }

			public object Current
			{
				get
				{
					var current = this.CurrentCore;
					return !Equals(current, NullObject) ? current : null;
				}
				set => this.CurrentCore = value;
			}

			public int Position
			{
				get => this.position;
				set
				{
					value = this.CoercePosition(value);
					if (this.position == value)
						return;

					this.position = value;
					this.OnPositionChanged(EventArgs.Empty);
				}
			}

			public bool HasNew => this.New != null;

			/// <summary>
			/// A pending item that is not an IEditableObject always counts as dirty, so Validate
			/// commits it.
			/// </summary>
			public bool IsNewDirty => this.New != null && (!(this.New is IEditableObject imp) || imp.IsDirty);

			public bool SupportNew => this.creator != null && this.creator.CanCreate;

			public bool SupportInsert => this.editable.SupportInsert;

			public bool SupportRemove => this.editable.SupportRemove;

			public bool SupportSet => this.editable.SupportSet;

			public bool SupportMove => this.editable.SupportMove;

			/// <summary>
			/// New is assigned before InsertCore, which therefore only announces the item at the
			/// end rather than inserting it into the source. A call while an item is already
			/// pending does nothing. The position used is the old Count, which is the new item's
			/// index.
			/// </summary>
			public void AddNew(bool positioned = true)
			{
				if (this.SupportNew && this.SupportInsert)
				{
					if (!this.HasNew)
					{
						var position = this.Count;
						this.InsertCore(position, this.New = this.creator.New());
						if (positioned)
							this.Position = position;
					}
				}
				else
				{
					throw new InvalidOperationException();
				}
			}

			/// <summary>
			/// Creates an element without adding it or making it pending.
			/// </summary>
			public object CreateNew()
			{
				if (this.SupportNew && this.SupportInsert)
					return this.creator.New();

				throw new InvalidOperationException();
			}

			/// <summary>
			/// Commits the pending item if it is dirty and discards it otherwise; does nothing when
			/// there is none.
			/// </summary>
			public void Validate()
			{
				if (this.HasNew)
				{
					if (this.IsNewDirty)
						this.CommitNew();
					else
						this.RollbackNew();
				}
			}

			/// <summary>
			/// The source is moved under suppression, then one MoveItem event carrying the old and
			/// new index is raised. Equal indexes do nothing.
			/// </summary>
			public void Move(int newIndex, int? oldIndex, object item)
			{
				var index = oldIndex ?? this.IndexOf(item);

				if (newIndex != index)
				{
					this.lockListChanged = true;
					try
					{
						this.editable.Move(newIndex, index, item);
					}
					finally
					{
						this.lockListChanged = false;
					}
					this.OnListChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.MoveItem, index, newIndex, item, item));
				}
			}

			#region IEnumerablePropertyConnection

			public event EventHandler PositionChanged
			{
				add => this.AddHandler(PositionChangedKey, value);
				remove => this.RemoveHandler(PositionChangedKey, value);
			}

			public event EventHandler CurrentChanged
			{
				add => this.AddHandler(CurrentChangedKey, value);
				remove => this.RemoveHandler(CurrentChangedKey, value);
			}

			public event EventHandler<CollectionItemChangedEventArgs> ListItemChanged
			{
				add => this.AddHandler(ListItemChangedKey, value);
				remove => this.RemoveHandler(ListItemChangedKey, value);
			}

			public event EventHandler<ObservableEnumerableChangedEventArgs> ListChanged
			{
				add => this.AddHandler(ListChangedKey, value);
				remove => this.RemoveHandler(ListChangedKey, value);
			}

			#endregion

			#region IList

			public int Add(object value)
			{
				// Any pending item is dropped first, so the value goes at the true end of the
				// source; the returned index is that end.
				this.RollbackNew();
				var index = this.Count;
				this.Insert(index, value);
				return index;
			}

			public void Clear() => this.ClearCore();

			public bool Contains(object value)
			{
				var index = this.IndexOf(value);
				return 0 <= index && index < this.Count;
			}

			/// <summary>
			/// The pending item maps to the last index and the sentinel to -1; everything else is
			/// looked up in the source.
			/// </summary>
			public int IndexOf(object value) => this.New != null && Equals(this.New, value) ? this.Count - 1 : Equals(value, NullObject) ? UnknownPosition : this.accessor.IndexOf(value);

			public void Insert(int index, object value) => this.InsertCore(index, value);

			bool IList.IsFixedSize => false;

			bool IList.IsReadOnly => false;

			public void Remove(object value)
			{
				var index = this.IndexOf(value);

				if (0 <= index && index < this.Count)
					this.RemoveCore(index, value);
			}

			public void RemoveAt(int index) => this.RemoveCore(index, this[index]);

			public object this[int index]
			{
				// While an item is pending, the last index returns it instead of reading the
				// source.
				get => this.HasNew && index == this.Count - 1 ? this.New : this.accessor.ItemAt(index);
				set => this.SetCore(index, value);
			}

			#endregion

			#region ICollection

			void ICollection.CopyTo(Array array, int index) => throw new NotSupportedException();

			public int Count
			{
				get
				{
					// The pending item adds one only while the source does not already contain it.
					var result = this.accessor.Count;
					if (this.HasNew && this.accessor.IndexOf(this.New) < 0)
						result++;
					return result;
				}
			}

			bool ICollection.IsSynchronized => false;

			object ICollection.SyncRoot => this;

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				// With a pending item, the source enumerator is wrapped so that the item comes
				// last.
				var enumerator = this.accessor.GetEnumerator();
				return (IEnumerator)(this.HasNew ? new Enumerator(enumerator, this.New) : enumerator);
			}

			#endregion

			/// <summary>
			/// Indexed read access to the source collection, plus forwarding of its change events.
			/// </summary>
			private abstract class Accessor : IObservableEnumerable
			{
				private readonly object source;
				private readonly IObservableEnumerable observable;
				private EventHandler<ObservableEnumerableChangedEventArgs> changed;

				private Accessor(object source)
				{
					this.source = source;
					this.observable = ObservableEnumerable.Create(source);

					this.observable.Changed += this.ObservableChanged;
				}

				public object Source => this.source;

				public virtual bool IsConnected => true;

				public abstract int Count { get; }

				public abstract object ItemAt(int index);

				public abstract int IndexOf(object item);

				public abstract IEnumerator GetEnumerator();

				protected virtual void OnChanged(ObservableEnumerableChangedEventArgs e) => this.changed?.Invoke(this, e);

				private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e) => this.OnChanged(e);

				#region IObservableEnumerable

				public event EventHandler<ObservableEnumerableChangedEventArgs> Changed
				{
					add => this.changed += value;
					remove => this.changed -= value;
				}

				#endregion

				/// <summary>
				/// Null and strings map to the shared Empty accessor, so a string is treated as one
				/// value and not as characters. An IList is read live, any other IEnumerable is
				/// copied, and everything else maps to Empty.
				/// </summary>
				public static Accessor Create(object obj = null) => CheckIllegalTypes(obj) ? Empty.Value : obj is IList list ? (Accessor)new List(list) : obj is IEnumerable enumerable ? new Enumerable(enumerable) : Empty.Value;

				private static bool CheckIllegalTypes(object obj) => obj == null || obj is string;

				private sealed class Empty : Accessor
				{
					public static readonly Accessor Value = new Empty();

					private Empty()
						: base(null)
					{ }

					/// <summary>
					/// False marks values that are not lists; the change events of this shared
					/// instance are swallowed.
					/// </summary>
					public override bool IsConnected => false;

					public override int Count => 0;

					public override object ItemAt(int index) => throw new IndexOutOfRangeException();

					public override int IndexOf(object item) => UnknownPosition;

					public override IEnumerator GetEnumerator() => (IEnumerator)default(EmptyEnumerator);

					protected override void OnChanged(ObservableEnumerableChangedEventArgs e)
					{ }

					private struct EmptyEnumerator : IEnumerator
					{
						public object Current => throw new InvalidOperationException();

						public bool MoveNext() => false;

						public void Reset()
						{ }
					}
				}

				/// <summary>
				/// Keeps a snapshot list because a plain IEnumerable cannot be indexed. The
				/// snapshot is taken at construction and kept in step by replaying change events.
				/// </summary>
				private sealed class Enumerable : Accessor
				{
					private readonly IEnumerable enumerable;
					private readonly IList list;

					public Enumerable(IEnumerable enumerable)
						: base(enumerable)
					{
						this.enumerable = enumerable;
						this.list = new List<object>();

						foreach (var item in this.enumerable)
						{
							this.list.Add(item);
						}
					}

					public override int Count => this.list.Count;

					public override object ItemAt(int index) => this.list[index];

					public override int IndexOf(object item) => this.list.IndexOf(item);

					public override IEnumerator GetEnumerator() => this.list.GetEnumerator();

					/// <summary>
					/// The snapshot is updated before forwarding, so handlers see the changed
					/// state. Reset re-enumerates the whole source.
					/// </summary>
					protected override void OnChanged(ObservableEnumerableChangedEventArgs e)
					{
						switch (e.ChangedType)
						{
							case ObservableEnumerableChangedType.InsertItem:
								this.list.Insert(e.NewIndex, e.NewItem);
								break;
							case ObservableEnumerableChangedType.SetItem:
								this.list[e.OldIndex] = e.NewItem;
								break;
							case ObservableEnumerableChangedType.DeleteItem:
								this.list.RemoveAt(e.OldIndex);
								break;
							case ObservableEnumerableChangedType.MoveItem:
								// A move is replayed as a removal at OldIndex followed by an
								// insertion at NewIndex.
								this.list.RemoveAt(e.OldIndex);
								this.list.Insert(e.NewIndex, e.OldItem);
								break;
							case ObservableEnumerableChangedType.Reset:
								this.list.Clear();
								foreach (var item in this.enumerable)
								{
									this.list.Add(item);
								}
								break;
						}
						base.OnChanged(e);
					}
				}

				/// <summary>
				/// Reads straight through to the IList, so no snapshot needs replaying.
				/// </summary>
				private sealed class List : Accessor
				{
					private readonly IList list;

					public List(IList list)
						: base(list) => this.list = list;

					public override int Count => this.list.Count;

					public override object ItemAt(int index) => this.list[index];

					public override int IndexOf(object item) => this.list.IndexOf(item);

					public override IEnumerator GetEnumerator() => this.list.GetEnumerator();
				}
			}

			/// <summary>
			/// Yields the inner items, then the pending item once.
			/// </summary>
			private struct Enumerator : IEnumerator
			{
				private readonly IEnumerator inner;
				private readonly object newItem;

				private bool currentIsNewItem;

				public Enumerator(IEnumerator inner, object newItem)
				{
					this.inner = inner;
					this.newItem = newItem;
					this.currentIsNewItem = false;
				}

				public object Current => !this.currentIsNewItem ? this.inner.Current : this.newItem;

				public bool MoveNext()
				{
					if (this.inner.MoveNext())
						return true;

					if (this.currentIsNewItem)
						return false;

					// The assignment returns true, making the pending item the current element for
					// one step.
					return this.currentIsNewItem = true;
				}

				public void Reset()
				{
					this.inner.Reset();
					this.currentIsNewItem = false;
				}
			}

			// all EnumerablePropertyConnection implementation we can only take from IList,
			// because i don't know what to call - insert, remove or set on IEnumerable
			private sealed class EditableEnumerable : IEditableEnumerable
			{
				/// <summary>
				/// Null when the source is not an IList, which makes every Support flag false.
				/// </summary>
				private readonly IList list;

				private EditableEnumerable(IList list) => this.list = list;

				/// <summary>
				/// A null or read-only list disables all four operations together.
				/// </summary>
				private bool IsReadOnly => this.list == null || this.list.IsReadOnly;

				public bool SupportInsert => !this.IsReadOnly;

				public bool SupportRemove => !this.IsReadOnly;

				public bool SupportSet => !this.IsReadOnly;

				public bool SupportMove => !this.IsReadOnly;

				public void Insert(int index, object item)
				{
					if (!this.SupportInsert)
						throw new InvalidOperationException();

					this.list.Insert(index, item);
				}

				public void Remove(int? index, object item)
				{
					if (!this.SupportRemove)
						throw new InvalidOperationException();

					// Without an index, the item's position is looked up first.
					this.list.RemoveAt(index ?? this.list.IndexOf(item));
				}

				public void Set(int index, object item)
				{
					if (!this.SupportSet)
						throw new InvalidOperationException();

					this.list[index] = item;
				}

				public void Move(int newIndex, int? oldIndex, object item)
				{
					if (!this.SupportMove)
						throw new InvalidOperationException();

					var index = oldIndex ?? this.list.IndexOf(item);
					if (oldIndex >= 0 && oldIndex < this.list.Count)
					{
						// Move is done as a remove and insert; newIndex is read against the list
						// after the removal.
						this.list.RemoveAt(index);
						this.list.Insert(newIndex, item);
					}
				}

				/// <summary>
				/// A source that implements IEditableEnumerable edits itself; anything else is
				/// wrapped, whether or not it is an IList.
				/// </summary>
				public static IEditableEnumerable Create(object obj) => obj as IEditableEnumerable ?? new EditableEnumerable(obj as IList);
			}

			/// <summary>
			/// Finds a public parameterless constructor for new elements. A source implementing
			/// IElementCreator is used as is. Otherwise the collection type is looked up in the
			/// cache. For a generic enumerable, each type argument T is then tried in order where
			/// the collection is an ICollection&lt;T&gt;; for example, List&lt;Item&gt; yields
			/// Item's constructor if it has one.
			/// </summary>
			private sealed class ElementCreator : IElementCreator
			{
				private static readonly IDictionary<Type, ConstructorInfo> Cache = new Norsavex.Collections.Generic.SafeCache<Type, ConstructorInfo>();
				/// <summary>
				/// Shared creator without a constructor: CanCreate is false and New throws.
				/// </summary>
				private static readonly IElementCreator Default = new ElementCreator(null);

				private readonly ConstructorInfo ctor;

				private ElementCreator(ConstructorInfo ctor) => this.ctor = ctor;

				public bool CanCreate => this.ctor != null;

				/// <summary>
				/// Invoke with null arguments calls the parameterless constructor.
				/// </summary>
				public object New() => this.ctor != null ? this.ctor.Invoke(null) : throw new InvalidOperationException();

				public static IElementCreator Create(object obj) => obj as IElementCreator ?? CreateInternal(obj);

				private static IElementCreator CreateInternal(object obj)
				{
					if (obj == null)
						return Default;

					var type = obj.GetType();

					var ctor = CtorFromCache(type);
					if (ctor != null)
						return new ElementCreator(ctor);

					if (type.IsGenericType && obj is System.Collections.IEnumerable)
					{
						foreach (var typeParameter in type.GetGenericArguments())
						{
							if (CheckTypeParameter(type, typeParameter, out var ec))
								return ec;
						}
					}

					return Default;
				}

				private static bool CheckTypeParameter(Type obj, Type p, out IElementCreator ec)
				{
					ec = null;

					if (typeof(ICollection<>).MakeGenericType(p).IsAssignableFrom(obj))
					{
						var ctor = CtorFromCache(p);
						if (ctor == null)
						{
							ctor = p.GetConstructor(Type.EmptyTypes);
							if (ctor != null)
								Cache.Add(p, ctor);
						}
						if (ctor != null)
						{
							// Caching under the collection type lets CreateInternal find the
							// constructor directly on the next call.
							Cache.Add(obj, ctor);
							ec = new ElementCreator(ctor);
						}
					}

					return ec != null;
				}

				private static ConstructorInfo CtorFromCache(Type type) => Cache.TryGetValue(type, out var ctor) ? ctor : null;
			}

			/// <summary>
			/// Fallback without events, so subscription works for sources that send no item
			/// notifications.
			/// </summary>
			private sealed class NotifyCollectionItemChanged : INotifyCollectionItemChanged
			{
				private NotifyCollectionItemChanged()
				{ }

				public event EventHandler<CollectionItemChangedEventArgs> ItemChanged
				{
					add { }
					remove { }
				}

				public static INotifyCollectionItemChanged Create(object obj) => obj as INotifyCollectionItemChanged ?? new NotifyCollectionItemChanged();
			}

			/// <summary>
			/// Fallback without events, so the Accessor can always subscribe.
			/// </summary>
			private sealed class ObservableEnumerable : IObservableEnumerable
			{
				private ObservableEnumerable()
				{ }

				public event EventHandler<ObservableEnumerableChangedEventArgs> Changed
				{
					add { }
					remove { }
				}

				public static IObservableEnumerable Create(object obj) => obj as IObservableEnumerable ?? new ObservableEnumerable();
			}
		}

		/// <summary>
		/// Holds one level's value with change notification. It starts as Binding.NotSet, meaning
		/// no value, and raises ValueChanged only when the new value is not Equal to the old one.
		/// </summary>
		private class PropertyConnection : IPropertyConnection
		{
			private object value;
			private EventHandler valueChanged;

			public PropertyConnection() => this.value = Binding.NotSet;

			private void OnValueChanged(EventArgs e) => this.valueChanged?.Invoke(this, e);

			public object Value
			{
				get => this.value;
				set
				{
					if (Equals(this.value, value))
						return;

					this.value = value;
					this.OnValueChanged(EventArgs.Empty);
				}
			}

			/// <summary>
			/// Descriptor of the member this value comes from; RelatedManager.Connect sets it and
			/// TypeValueConverter reads it.
			/// </summary>
			public PropertyDescriptor Property { get; set; }

			public event EventHandler ValueChanged
			{
				add => this.valueChanged += value;
				remove => this.valueChanged -= value;
			}
		}

		/// <summary>
		/// Top of a path. Its DataSource is the bound source itself, with null stored as NotSet.
		/// </summary>
		private sealed class RootManager : BindingManager
		{
			public RootManager(object source)
				: base(null)
			{
				this.AssignSourceImpl(source);
			}

			public void AssignSource(object obj) => this.AssignSourceImpl(obj);

			private void AssignSourceImpl(object obj) => this.DataSource = obj ?? Binding.NotSet;
		}

		private static readonly char[] Separator = { '.' };

		/// <summary>
		/// Attached property holding an object's IBindingContextProvider; ProviderChanged runs when
		/// it changes.
		/// </summary>
		private static readonly AttachedProperty ProviderKey = AttachedProperty.Register("Provider", typeof(IBindingContextProvider), typeof(BindingContext), new AttachedPropertyMetadata(null, ProviderChanged));

		/// <summary>
		/// Root for sources that are null or equal to the default source.
		/// </summary>
		private readonly RootManager @default;
		/// <summary>
		/// Binding storage per target object, created on first Bind.
		/// </summary>
		private readonly Dictionary<object, BindingStorage> bindings;
		/// <summary>
		/// Root managers for every other source, created on first use and kept.
		/// </summary>
		private readonly Dictionary<object, RootManager> managers;

		public BindingContext()
		{
			this.@default = new RootManager(null);
			this.bindings = new Dictionary<object, BindingStorage>();
			this.managers = new Dictionary<object, RootManager>();
		}

		public BindingContext(object defaultSource)
			: this() => this.AssignDefaultSource(defaultSource);

		public object DefaultSource => this.@default.DataSource;

		public void AssignDefaultSource(object obj) => this.@default.AssignSource(obj);

		public Binding GetBinding(object obj, string property) => this.GetBindingStorage(obj)[property];

		public IEnumerable<Binding> GetBindings(object obj) => this.GetBindingStorage(obj);

		/// <summary>
		/// Like Bind, but skips a target property that already holds a non-default value when the
		/// mode writes to the target.
		/// </summary>
		public void BindIfDefault(object target, BindingInformation bi, BindingDataSource bds, params BindingDataSource[] arr) => this.BindImpl(target, bi, Merge(bds, arr), true);

		public void Bind(object target, BindingInformation bi, BindingDataSource bds, params BindingDataSource[] arr) => this.BindImpl(target, bi, Merge(bds, arr), false);

		/// <summary>
		/// Unknown targets resolve to the do-nothing default storage.
		/// </summary>
		public void Unbind(object obj, string property, bool reset = false) => this.GetBindingStorage(obj).Unbind(property, reset);

		public void UnbindAll(object obj = null, bool reset = false)
		{
			// With no object, every stored target is unbound; the storages themselves stay in the
			// dictionary.
			if (obj == null)
			{
				foreach (var storage in this.bindings.Values)
				{
					storage.UnbindAll(reset);
				}
			}
			else
			{
				this.GetBindingStorage(obj).UnbindAll(reset);
			}
		}

		private IConnectionProvider GetConnectionProvider(object source, string path)
		{
			// A null source, or one equal to the default source, shares the default root.
			var manager = source == null || Equals(source, this.@default.DataSource) ? this.@default : this.managers.Get(source, s => new RootManager(s));

			// Segments are split on '.' with empty ones dropped, so "Customer..Name" walks
			// Customer and then Name, each reusing the cached child manager.
			return string.IsNullOrEmpty(path) ? manager : path.Split(Separator, StringSplitOptions.RemoveEmptyEntries).Aggregate<string, BindingManager>(manager, (current, part) => current.GetRelatedBindingManager(part));
		}

		private void BindImpl(object target, BindingInformation bi, BindingDataSource[] sources, bool ifDefault)
		{
			var length = sources.Length;
			var cps = new IConnectionProvider[length];

			// Storage for the target is created on demand. Providers are then resolved in source
			// order, the first from the required source, before any check in BindingStorage.Bind.
			var storage = this.GetBindingStorage(target, o => new BindingStorage(o));

			for (var index = 0; index < length; index++)
			{
				var item = sources[index];
				cps[index] = this.GetConnectionProvider(item.Source, item.Path);
			}

			storage.Bind(bi, cps, ifDefault);
		}

		/// <summary>
		/// With a creator, the storage is created if missing. Without one, a missing storage
		/// becomes BindingStorage.Default, so read and unbind calls never create entries.
		/// </summary>
		private BindingStorage GetBindingStorage(object obj, Func<object, BindingStorage> creator = null) => creator != null ? this.bindings.Get(obj, creator) : this.bindings.Get(obj) ?? BindingStorage.Default;

		public static IEnumerablePropertyConnection CreateEnumerablePropertyConnection(object source) => new EnumerablePropertyConnection(source);

		/// <summary>
		/// Puts the required source first, followed by the extras; for example, one source plus two
		/// extras yields three entries in that order.
		/// </summary>
		private static BindingDataSource[] Merge(BindingDataSource bds, params BindingDataSource[] arr)
		{
			if (arr == null || arr.Length == 0)
				return new[] { bds };

			var length = arr.Length;
			var items = new BindingDataSource[length + 1];
			items[0] = bds;
			Array.Copy(arr, 0, items, 1, length);

			return items;
		}

		#region IBindingContextProvider

		public static AttachedProperty Provider => ProviderKey;

		public static IBindingContextProvider GetProvider(IAttachableObject attachableObject)
		{
			if (attachableObject == null)
				throw new ArgumentNullException(nameof(attachableObject));

			return (IBindingContextProvider)attachableObject.GetValue(Provider);
		}

		public static void SetProvider(IAttachableObject attachableObject, IBindingContextProvider value)
		{
			if (attachableObject == null)
				throw new ArgumentNullException(nameof(attachableObject));

			attachableObject.SetValue(Provider, value);
		}

		private static void ProviderChanged(AttachedPropertyChangedEventArgs e)
		{
			// Only the old provider is used: the sender's bindings in the old context are unbound
			// without reset, and nothing is bound in the new context here.
			var ctx = (IBindingContextProvider)e.OldValue;
			if (ctx != null)
			{
				var sender = e.Sender;
				ctx.BindingContext.UnbindAll(sender);
			}
		}

		#endregion
	}
}
