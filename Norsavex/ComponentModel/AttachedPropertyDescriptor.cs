/*
 * Exposes an attached property as a PropertyDescriptor, so component-model code can get, set,
 * reset and watch it on objects that implement IAttachableObject. Every instance operation
 * converts the component through ToAttachableObject and forwards to the matching IAttachableObject
 * call with the wrapped property. FromProperty returns null for target types that are not
 * attachable. For other types it hands out a descriptor per property and target type pair, cached
 * in a static dictionary keyed by Key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norsavex.ComponentModel
{
	public sealed class AttachedPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Shared across all callers; each read and write takes a lock on the dictionary itself.
		/// </summary>
		private static readonly IDictionary<Key, AttachedPropertyDescriptor> PropertyDescriptorCache
			= new Dictionary<Key, AttachedPropertyDescriptor>();

		private readonly Type componentType;
		private readonly AttachedProperty property;

		/// <summary>
		/// The descriptor takes the attached property's name, and no attributes are passed to the
		/// base.
		/// </summary>
		public AttachedPropertyDescriptor(AttachedProperty property, Type componentType)
			: base(property.Name, null)
		{
			this.property = property;
			this.componentType = componentType;
		}

		public override bool CanResetValue(object component)
		{
			// Reset is always offered, because resetting only drops the stored value on the
			// component.
			return true;
		}

		public override Type ComponentType
		{
			get { return componentType; }
		}

		public override object GetValue(object component)
		{
			return ToAttachableObject(component).GetValue(property);
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get { return property.PropertyType; }
		}

		public override void ResetValue(object component)
		{
			ToAttachableObject(component).ResetValue(property);
		}

		public override void SetValue(object component, object value)
		{
			ToAttachableObject(component).SetValue(property, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			// Serialization follows IsDefaultValue: only a value that differs from the default is
			// persisted.
			return !ToAttachableObject(component).IsDefaultValue(property);
		}

		public override void AddValueChanged(object component, EventHandler handler)
		{
			ToAttachableObject(component).AddAttachedEventListener(property, handler);
		}

		public override void RemoveValueChanged(object component, EventHandler handler)
		{
			ToAttachableObject(component).RemoveAttachedEventListener(property, handler);
		}

		public static AttachedPropertyDescriptor FromProperty(AttachedProperty property, Type targetType)
		{
			if (property == null) throw new ArgumentNullException("property");
			if (targetType == null) throw new ArgumentNullException("targetType");

			// A non-attachable type gets null rather than an exception, so callers must check the
			// result.
			if (!typeof (IAttachableObject).IsAssignableFrom(targetType))
			{
				return null;
			}

			var key = new Key(property, targetType);
			AttachedPropertyDescriptor descriptor;

			// The lookup and the insert take the lock separately, so two callers that miss
			// together each build a descriptor, and the last one stored stays in the cache.
			lock (PropertyDescriptorCache)
			{
				PropertyDescriptorCache.TryGetValue(key, out descriptor);
			}

			if (descriptor != null)
			{
				return descriptor;
			}

			descriptor = new AttachedPropertyDescriptor(property, targetType);

			lock (PropertyDescriptorCache)
			{
				PropertyDescriptorCache[key] = descriptor;
			}

			return descriptor;
		}

		/// <summary>
		/// Gives every instance member the same failures: ArgumentNullException for null, and
		/// ArgumentException for an object that is not IAttachableObject.
		/// </summary>
		private static IAttachableObject ToAttachableObject(object component)
		{
			if (component == null) throw new ArgumentNullException("component");

			var attachable = component as IAttachableObject;

			if (attachable == null)
				throw new ArgumentException("component");

			return attachable;
		}

		/// <summary>
		/// Cache key for one property and target type pair; its hash is the XOR of both hashes,
		/// computed once because both parts are readonly.
		/// </summary>
		private sealed class Key : IEquatable<Key>
		{
			private readonly AttachedProperty property;
			private readonly Type component;
			private readonly int hashCode;

			public Key(AttachedProperty property, Type component)
			{
				this.property = property;
				this.component = component;
				hashCode = property.GetHashCode() ^ component.GetHashCode();
			}

			public override bool Equals(object o)
			{
				if (ReferenceEquals(null, o)) return false;
				if (ReferenceEquals(this, o)) return true;
				return o is Key && Equals((Key)o);
			}

			public override int GetHashCode()
			{
				return hashCode;
			}

			public bool Equals(Key other)
			{
				if (ReferenceEquals(null, other)) return false;
				if (ReferenceEquals(this, other)) return true;
				// The property is compared with its own Equals, and the target type must be the
				// same Type.
				return property.Equals(other.property) && component == other.component;
			}

			public static bool operator ==(Key left, Key right)
			{
				return Equals(left, right);
			}

			public static bool operator !=(Key left, Key right)
			{
				return !Equals(left, right);
			}
		}
	}
}
