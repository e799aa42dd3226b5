/*
 * Attribute placed on a property to choose the BindingMode a Binding extension uses when its text
 * gives no Mode; it is inherited, and only one is allowed per property.
 */
using System;

namespace Norsavex.ComponentModel{

    [AttributeUsage( AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class BindingModeAttribute : Attribute {
        private readonly BindingMode mode;

        public BindingModeAttribute(BindingMode mode) {
            this.mode = mode;
        }

        public BindingMode Mode {
            get {
                return this.mode;
            }
        }


    }

}
