/*
 * Links a property on an owner object to a source reached through a connection from an
 * IConnectionProvider, converting values in both directions. Read pulls the source value, converts
 * it with Format and sets it on the owner. Push reads the owner, converts it with FormatBack and
 * writes the source. Bind subscribes to change events according to BindingMode and then reads
 * once, and Unbind removes the same subscriptions. The shared syncLocked flag makes Read and Push
 * return at once while either is running, so a write does not echo back through change events.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Norsavex.ComponentModel
{
	public sealed class Binding
	{
		/// <summary>
		/// Sentinels: a converter returning DoNothing leaves the target alone, and a source
		/// returning NotSet makes Read reset the owner property.
		/// </summary>
		public static readonly object DoNothing = new NamedObject("DoNothing");
		public static readonly object NotSet = new NamedObject("NotSet");
		private readonly IPropertyConnection connection;
		private readonly IConnectionProvider connectionProvider;
		private readonly IValueConverter converter;
		private readonly BindingMode mode;
		private readonly object owner;
		private readonly object parameter;
		private readonly PropertyDescriptor property;
		private readonly UpdateMode updateMode;

		private bool syncLocked;

		public Binding(object owner, PropertyDescriptor property, BindingMode mode, UpdateMode updateMode, IValueConverter converter, object parameter, IConnectionProvider provider)
		{
			this.owner = owner;
			this.property = property;
			connectionProvider = provider;
			// The connection is fetched once here and reused for the whole life of the binding.
			connection = connectionProvider.GetPropertyConnection();
			this.converter = converter ?? DefaultValueConverter.Instance;
			this.parameter = parameter;
			this.updateMode = updateMode;
			this.mode = mode;
		}

		public PropertyDescriptor Property
		{
			get { return property; }
		}

		public string PropertyName
		{
			get { return property.Name; }
		}

		public BindingMode Mode
		{
			get { return mode; }
		}

		public UpdateMode UpdateMode
		{
			get { return updateMode; }
		}

		public string Path
		{
			get { return connectionProvider.Path; }
		}

		public void Push()
		{
			if (syncLocked) return;

			syncLocked = true;

			try
			{
				var value = property.GetValue(owner);
				var converted = FormatBack(value);

				if (!Equals(converted, DoNothing))
				{
					connection.Value = converted;
				}
			}
			finally
			{
				syncLocked = false;
			}
		}

		public void Read(bool force = false)
		{
			if (syncLocked) return;

			syncLocked = true;

			try
			{
				if (force)
				{
					// force makes the provider refresh before the source value is read.
					connectionProvider.Refresh();
				}

				var value = connection.Value;

				if (!Equals(value, NotSet))
				{
                    var formatted = Format(value);

					if (!Equals(formatted, DoNothing))
					{
						try
						{
							property.SetValue(owner, formatted);
						}
						catch (Exception ex)
						{
							// A failing set on the owner is only traced, so a bad converted value
							// does not escape the read.
							Trace.WriteLine(ex);
						}
					}
				}
				else
				{
					property.ResetValue(owner);
				}
			}
			finally
			{
				syncLocked = false;
			}
		}

		public object Format(object obj)
		{
			return converter.Convert(obj, parameter);
		}

		public object FormatBack(object obj)
		{
			return converter.ConvertBack(obj, parameter);
		}

		public IEnumerablePropertyConnection GetEnumerableConnection()
		{
			return connectionProvider.GetEnumerableConnection();
		}

		internal void Bind()
		{
			switch (Mode)
			{
				case BindingMode.OneWay:
					connection.ValueChanged += SourceValueChanged;
					break;

				case BindingMode.OneWayToSource:
					property.AddValueChanged(owner, ValueChangedHandler);
					break;
				
				case BindingMode.TwoWay:
					property.AddValueChanged(owner, ValueChangedHandler);
					connection.ValueChanged += SourceValueChanged;
					break;
			}

			// Every mode first reads from the source. For OneWayToSource, the owner's resulting
			// value is then pushed back to the source.
			Read();

			if (Mode == BindingMode.OneWayToSource)
			{
				Push();
			}
		}

		internal void Unbind(bool reset)
		{
			switch (Mode)
			{
				case BindingMode.OneWay:
					connection.ValueChanged -= SourceValueChanged;
					break;

				case BindingMode.OneWayToSource:
					property.RemoveValueChanged(owner, ValueChangedHandler);
					break;
				
				case BindingMode.TwoWay:
					property.RemoveValueChanged(owner, ValueChangedHandler);
					connection.ValueChanged -= SourceValueChanged;
					break;
			}

			// Resetting is done only when asked and when the descriptor allows it for this owner.
			if (reset && property.CanResetValue(owner))
			{
				property.ResetValue(owner);
			}
		}
		 
		private void ValueChangedHandler(object sender, EventArgs e)
		{
			// In any other update mode, owner changes are not pushed by this handler.
			if (UpdateMode == UpdateMode.Immediately)
			{
				Push();
			}
		}

		private void SourceValueChanged(object sender, EventArgs e)
		{
			Read();
		}
	}
}
