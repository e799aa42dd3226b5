using System;
using System.ComponentModel;

namespace Norsavex.ComponentModel {
    /// <summary>
    /// A type descriptor context with no container, instance or property, for converters called
    /// outside a designer.
    /// </summary>
    public sealed class TypeDescriptorContextImpl : ITypeDescriptorContext {
        public static readonly ITypeDescriptorContext Dummy = new TypeDescriptorContextImpl();

        private TypeDescriptorContextImpl() { }

        public IContainer Container { get { return null; } }

        public object Instance { get { return null; } }

        public PropertyDescriptor PropertyDescriptor { get { return null; } }

        public object GetService(Type serviceType) { return null; }

        public void OnComponentChanged() { }

        public bool OnComponentChanging() { return true; }
    }
}
