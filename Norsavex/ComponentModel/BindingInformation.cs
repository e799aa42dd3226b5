/*
 * Immutable description of one binding's target property and its settings: mode, update mode,
 * type-converter use, converter and parameter. It can be built from a property name alone or from
 * a PropertyDescriptor, and in the latter case the descriptor is kept and the name is taken from
 * it.
 */
using System.ComponentModel;

namespace Norsavex.ComponentModel {

    public struct BindingInformation {
        private readonly string propertyName;
        private readonly PropertyDescriptor property;
        private readonly BindingMode mode;
        private readonly UpdateMode updateMode;
        /// <summary>
        /// Typed object: BindingExtension passes an IValueConverter here, and MultiBindingExtension
        /// passes an IMultiValueConverter.
        /// </summary>
        private readonly object converter;
        private readonly object parameter;
        private readonly bool useTypeConverter;

        public BindingInformation(string propertyName, BindingMode mode = BindingMode.OneWay, UpdateMode updateMode = UpdateMode.Manual, bool useTypeConverter = false, object converter = null, object parameter = null) {
            this.propertyName = propertyName;
            this.property = null;
            this.mode = mode;
            this.updateMode = updateMode;
            this.useTypeConverter = useTypeConverter;
            this.converter = converter;
            this.parameter = parameter;
        }

        public BindingInformation(PropertyDescriptor property, BindingMode mode = BindingMode.OneWay, UpdateMode updateMode = UpdateMode.Manual, bool useTypeConverter = false, object converter = null, object parameter = null) {
            // A null property throws NullReferenceException here, because its Name is read first.
            this.propertyName = property.Name;
            this.property = property;
            this.mode = mode;
            this.updateMode = updateMode;
            this.useTypeConverter = useTypeConverter;
            this.converter = converter;
            this.parameter = parameter;
        }

        public string PropertyName => propertyName;

        public BindingMode Mode => mode;

        public UpdateMode UpdateMode => updateMode;

        public bool UseTypeConverter => useTypeConverter;

        public object Converter => converter;

        public object Parameter => parameter;

        /// <summary>
        /// Returns the stored descriptor when one was given; otherwise it looks up PropertyName in
        /// the collection ignoring case, and the result is null when nothing matches.
        /// </summary>
        public PropertyDescriptor GetPropertyDescriptor(PropertyDescriptorCollection properties) {
            return this.property ?? properties.Find(this.PropertyName, true);
        }

    }

}
