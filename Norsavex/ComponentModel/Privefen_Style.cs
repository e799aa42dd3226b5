/*
 * Holds named property values, usually supplied as XAML children, and applies them to any object.
 * ApplyTo asks a SafeCache keyed by the target's runtime type, whose factory CreateImpl resolves
 * the entries against that type's property descriptors. Along the way it converts strings with
 * each property's TypeConverter and drops entries whose name or value does not fit. The resulting
 * Typed then sets each kept property on the target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Norsavex.Collections.Generic;

namespace Norsavex.ComponentModel {
    public sealed class Style : Norsavex.Xaml.IAddChild<StyleEntry>, Norsavex.Xaml.IAddChild {
        #region entries

        private sealed class Property {
            private readonly PropertyDescriptor prop;
            private readonly object value;

            private Property(PropertyDescriptor prop, object value) {
                this.prop = prop;
                this.value = value;
            }

            public void Apply(object target) {
                prop.SetValue(target, this.value);
            }

            public static Property Create(PropertyDescriptor prop, object value) {
                Type propType = prop.PropertyType;
                // A null value is kept only for class-typed properties; for other property types
                // the entry is dropped.
                if (value == null) {
                    //les struct n'acceptent pas la valeur null
                    return propType.IsClass ? new Property(prop, null) : null;
                }

                Type valueType = value.GetType();

                System.ComponentModel.TypeConverter converter = prop.Converter;
                // String values go through the property's converter. Example: "12" for an int
                // property becomes 12, parsed with the XAML culture.
                if (converter != null &&
                    valueType == typeof(String) &&
                    converter.CanConvertFrom(typeof(String))) {
                    return new Property(prop, converter.ConvertFrom(TypeDescriptorContextImpl.Dummy, Xaml.XamlDeserializerHelper.Culture, value));
                }

                // Otherwise the value must already fit the property type: a boxed 12 for a string
                // property is dropped.
                return propType.IsAssignableFrom(valueType) ? new Property(prop, value) : null;
            }
        }

        private sealed class Typed {
            private readonly Property[] entries;

            private Typed(Property[] entries) {
                this.entries = entries;
            }

            public void Apply(object target) {
                foreach (Property entry in this.entries) {
                    entry.Apply(target);
                }
            }

            public static Typed Create(Type type, StyleEntry[] entries) {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(type);
                List<Property> list = new List<Property>();

                for (int i = 0, n = entries.Length; i < n; i++) {
                    StyleEntry entry = entries[i];

                    // The lookup ignores case; names the type lacks are skipped silently.
                    PropertyDescriptor prop = props.Find(entry.Property, true);
                    if (prop != null) {
                        Property item = Property.Create(prop, entry.Value);
                        if (item != null) {
                            list.Add(item);
                        }
                    }
                }

                return new Typed(list.ToArray());
            }
        }

        #endregion

        private readonly List<StyleEntry> items = new List<StyleEntry>();
        private readonly SafeCache<Type, Typed> styles;

        public Style() {
            this.styles = new SafeCache<Type, Typed>(this.CreateImpl);
        }

        public void ApplyTo(object target) {
            if (target == null) {
                throw new ArgumentNullException("target");
            }

            // Uses the runtime type, so a derived object resolves against its own properties.
            this.styles[target.GetType()].Apply(target);
        }

        public void AddEntry(StyleEntry child) {
            if (child == null) {
                throw new ArgumentNullException("child");
            }

            // A later entry for the same property name, compared ignoring case, replaces the
            // earlier one in place.
            int index = this.items.FindIndex(o => string.Equals(o.Property, child.Property, StringComparison.InvariantCultureIgnoreCase));
            if (0 <= index && index < this.items.Count) {
                this.items[index] = child;
                return;
            }

            this.items.Add(child);
        }

        private Typed CreateImpl(Type type) {
            // Works on a copy of the entries as they stand at this moment.
            return Typed.Create(type, this.items.ToArray());
        }

        void Norsavex.Xaml.IAddChild<StyleEntry>.AddChild(StyleEntry child) {
            this.AddEntry(child);
        }

        void Norsavex.Xaml.IAddChild.AddChild(object child) {
            // Children that are not a StyleEntry are ignored.
            StyleEntry entry = child as StyleEntry;
            if (entry != null) {
                this.AddEntry(entry);
            }
        }
    }

    public sealed class StyleEntry : Norsavex.Xaml.IAddChild {
        public string Property { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Each XAML child replaces the previous value, so the last one wins.
        /// </summary>
        public void AddChild(object child) {
            this.Value = child;
        }
    }
}
