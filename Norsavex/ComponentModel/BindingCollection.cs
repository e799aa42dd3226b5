/*
 * Holds bindings keyed by the bound property's name, compared case-insensitively with the
 * invariant culture, so each name maps to at most one binding. Get returns null for an unknown
 * name. Add throws, through Dictionary.Add, when the name is already present. Enumeration yields
 * the stored bindings in dictionary order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.ComponentModel
{
	public sealed class BindingCollection : IBindingCollection, IEnumerable<Binding>
	{
		private readonly IDictionary<string, Binding> items;

		public BindingCollection()
		{
			items = new Dictionary<string, Binding>(StringComparer.InvariantCultureIgnoreCase);
		}

		public Binding Get(string property)
		{
			Binding item;

			if (!items.TryGetValue(property, out item))
			{ 
				return null;
			}

			return item;
		}

		public bool Contains(string property)
		{
			return items.ContainsKey(property);
		}
		
		public void Add(Binding binding)
		{
			if (binding == null) throw new ArgumentNullException("binding");
			items.Add(binding.PropertyName, binding);
		}

		public void Remove(Binding binding)
		{
			if (binding == null) throw new ArgumentNullException("binding");
			// Removes whatever binding is stored under this binding's property name, even if it is
			// a different instance.
			items.Remove(binding.PropertyName);
		}

		public void Clear()
		{
			items.Clear();
		}

		public IEnumerator<Binding> GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
