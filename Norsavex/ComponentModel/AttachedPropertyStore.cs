/*
 * Keeps the attached-property values set on one owner, storing only explicitly set values so that
 * an absent entry reads as the property's default. SetValue and ResetValue capture the old
 * effective value, change the dictionary, then notify the property through OnChanged with the
 * owner. The notification happens only when old and new values differ by Equals.
 */
using System;
using System.Collections.Generic;

namespace Norsavex.ComponentModel
{
	public sealed class AttachedPropertyStore
	{
		private readonly IAttachableObject owner;
		private readonly IDictionary<AttachedProperty, object> store;

		public AttachedPropertyStore(IAttachableObject owner)
		{
			this.owner = owner;
			// Keys are matched through AttachedPropertyComparer, starting with room for four
			// entries.
			store = new Dictionary<AttachedProperty, object>(4, new AttachedPropertyComparer());
		}

		public bool IsDefaultValue(AttachedProperty property)
		{
			if (property == null) throw new ArgumentNullException("property");
			// A value that was set explicitly still counts as non-default even if it equals the
			// default, because only presence in the dictionary is checked.
			return !store.ContainsKey(property);
		}

		public object GetValue(AttachedProperty property)
		{
			if (property == null) throw new ArgumentNullException("property");

			object value;

			if (store.TryGetValue(property, out value))
			{
				return value;
			}

			return property.DefaultValue;
		}

		public void SetValue(AttachedProperty property, object value)
		{
			if (property == null) throw new ArgumentNullException("property");

			// A rejected value throws before anything is stored or raised.
			if (!property.IsAllowedValue(value))
				throw new ArgumentException("value");

			var oldValue = GetValue(property);
			store[property] = value;

			RaisePropertyChanged(property, oldValue, value);
		}

		public void ResetValue(AttachedProperty property)
		{
			if (property == null) throw new ArgumentNullException("property");

			var oldValue = GetValue(property);
			store.Remove(property);

			// After removal, GetValue yields the default, so resetting a stored value equal to the
			// default raises nothing.
			RaisePropertyChanged(property, oldValue, GetValue(property));
		}

		private void RaisePropertyChanged(AttachedProperty property, object oldValue, object newValue)
		{
			if (!Equals(oldValue, newValue))
			{
				property.OnChanged(owner, oldValue, newValue);
			}
		}
	}
}
