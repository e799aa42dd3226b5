/*
 * Presents IAddChild.AddChild as a writable property named "AddChild" of type object, so code that
 * sets values through property descriptors can add children. It never reads, resets or serializes
 * a value.
 */
using System;

namespace Norsavex.Xaml
{
    internal sealed class AddChildPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        private sealed class AddChildMemberDescriptor : System.ComponentModel.MemberDescriptor
        {
            public AddChildMemberDescriptor()
                : base("AddChild")
            { }
        }

        public AddChildPropertyDescriptor()
            : base(new AddChildMemberDescriptor())
        { }

        public override bool CanResetValue(object component) { return false; }
        /// <summary>
        /// Nothing is stored, so reading returns null.
        /// </summary>
        public override object GetValue(object component) { return null; }
        public override void ResetValue(object component) { }

        /// <summary>
        /// Requires the component to implement IAddChild; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValue(object component, object value) { ((IAddChild)component).AddChild(value); }

        public override bool ShouldSerializeValue(object component) { return false; }
        public override Type ComponentType { get { return typeof(IAddChild); } }
        public override bool IsReadOnly { get { return false; } }
        public override Type PropertyType { get { return typeof(object); } }
    }
}
