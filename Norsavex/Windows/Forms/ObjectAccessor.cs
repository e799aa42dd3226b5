using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Reads, writes and tells the read-only state of an object's member by name, through the
	/// object's property descriptors. An empty member names the object itself.
	/// </summary>
	public sealed class ObjectAccessor
	{
		private readonly Dictionary<Type, PropertyDescriptorCollection> cache =
			new Dictionary<Type, PropertyDescriptorCollection>();

		public object Get(object obj, string member)
		{
			if (obj == null)
				return null;

			if (String.IsNullOrEmpty(member))
				return obj;

			var property = Find(obj, member);
			if (property == null)
				throw new ArgumentException(String.Format("'{0}' has no member '{1}'.", obj.GetType(), member), "member");

			return property.GetValue(obj);
		}

		/// <summary>
		/// A value of another type is converted to the member's type, through its type converter
		/// when it has one; null stays null.
		/// </summary>
		public void Set(object obj, string member, object value)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			var property = Find(obj, member);
			if (property == null || property.IsReadOnly)
				throw new InvalidOperationException(String.Format("'{0}.{1}' cannot be written.", obj.GetType(), member));

			property.SetValue(obj, Convert(property, value));
		}

		/// <summary>
		/// A member that is missing, or the object itself, cannot be written.
		/// </summary>
		public bool IsReadOnly(object obj, string member)
		{
			if (obj == null || String.IsNullOrEmpty(member))
				return true;

			var property = Find(obj, member);
			return property == null || property.IsReadOnly;
		}

		private PropertyDescriptor Find(object obj, string member)
		{
			if (String.IsNullOrEmpty(member))
				return null;

			var type = obj.GetType();
			PropertyDescriptorCollection properties;

			lock (cache)
			{
				if (!cache.TryGetValue(type, out properties))
					cache[type] = properties = TypeDescriptor.GetProperties(type);
			}

			return properties.Find(member, false);
		}

		private static object Convert(PropertyDescriptor property, object value)
		{
			var type = property.PropertyType;

			if (value == null || type.IsInstanceOfType(value))
				return value;

			var target = Nullable.GetUnderlyingType(type) ?? type;

			if (value is string text && property.Converter != null && property.Converter.CanConvertFrom(typeof(string)))
				return String.IsNullOrEmpty(text) && target != type ? null : property.Converter.ConvertFromString(text);

			if (target.IsEnum)
				return Enum.ToObject(target, value);

			return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
		}
	}
}
