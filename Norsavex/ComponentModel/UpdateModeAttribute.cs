/*
 * Attribute placed on a property to choose the UpdateMode a Binding extension uses when its text
 * gives no UpdateMode; it is inherited, and only one is allowed per property.
 */
using System;

namespace Norsavex.ComponentModel {

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class UpdateModeAttribute : Attribute {
        private readonly UpdateMode mode;

        public UpdateModeAttribute(UpdateMode mode) {
            this.mode = mode;
        }

        public UpdateMode Mode {
            get {
                return this.mode;
            }
        }

    }

}
