/*
 * Stores a combo box's visual state as bit flags inside an immutable struct, so states combine
 * with |, &, ^ and ~ and are read back through the Is properties. Each property masks the stored
 * bits through HasValue, and ToWinFormsButtonState reduces any combination to one of three
 * WinForms button looks.
 */
using System;

namespace Norsavex.Windows.Forms
{
    /// <seealso cref="System.IEquatable{Norsavex.Windows.Forms.ComboBoxState}" />
    public struct ComboBoxState : IEquatable<ComboBoxState>
    {
        /// <summary>
        /// With no bits set, every Is property is false, and default(ComboBoxState) equals this
        /// value.
        /// </summary>
        public static readonly ComboBoxState Normal = new ComboBoxState(0);
        public static readonly ComboBoxState Disabled = new ComboBoxState(ComboBoxStates.Disabled);
        public static readonly ComboBoxState Focused = new ComboBoxState(ComboBoxStates.Focused);
        public static readonly ComboBoxState Hot = new ComboBoxState(ComboBoxStates.Hot);
        public static readonly ComboBoxState ButtonHot = new ComboBoxState(ComboBoxStates.ButtonHot);
        public static readonly ComboBoxState Pressed = new ComboBoxState(ComboBoxStates.Pressed);
        public static readonly ComboBoxState Opened = new ComboBoxState(ComboBoxStates.Opened);

        [Flags]
        enum ComboBoxStates
        {
            Normal,
            /// <summary>
            /// Each state has its own bit (1, 2, 4, 8, 16, 32), so a mix fits in one value; for
            /// example Hot | Pressed stores 20.
            /// </summary>
            Disabled = 1 << 0,
            Focused = 1 << 1,
            Hot = 1 << 2,
            ButtonHot = 1 << 3,
            Pressed = 1 << 4,
            Opened = 1 << 5,
        }

        private readonly ComboBoxStates value;

        private ComboBoxState(ComboBoxStates value)
        {
            this.value = value;
        }

        /// <summary>
        /// Each property tests one bit and ignores the others, so (Hot | Pressed).IsHot is true.
        /// </summary>
        public bool IsDisabled { get { return HasValue(value, ComboBoxStates.Disabled); } }
        public bool IsFocused { get { return HasValue(value, ComboBoxStates.Focused); } }
        public bool IsHot { get { return HasValue(value, ComboBoxStates.Hot); } }
        public bool IsButtonHot { get { return HasValue(value, ComboBoxStates.ButtonHot); } }
        public bool IsPressed { get { return HasValue(value, ComboBoxStates.Pressed); } }
        public bool IsOpened { get { return HasValue(value, ComboBoxStates.Opened); } }

        /// <summary>
        /// Classic drop-down button look: disabled is inactive, pressed is pushed.
        /// </summary>
        public System.Windows.Forms.ButtonState ToWinFormsButtonState()
        {
            // Disabled takes priority over Pressed, so Disabled | Pressed gives Inactive. Focused,
            // Hot, ButtonHot and Opened alone give Normal.
            if (IsDisabled) { return System.Windows.Forms.ButtonState.Inactive; }
            return IsPressed ? System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal;
        }

        public override bool Equals(object obj)
        {
            return obj is ComboBoxState && Equals((ComboBoxState)obj);
        }

        public bool Equals(ComboBoxState other)
        {
            // Two states are equal only when exactly the same bits are set.
            return object.Equals(other.value, value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==(ComboBoxState left, ComboBoxState right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ComboBoxState left, ComboBoxState right)
        {
            return !left.Equals(right);
        }

        public static ComboBoxState operator |(ComboBoxState left, ComboBoxState right)
        {
            return new ComboBoxState(left.value | right.value);
        }

        public static ComboBoxState operator &(ComboBoxState left, ComboBoxState right)
        {
            return new ComboBoxState(left.value & right.value);
        }

        public static ComboBoxState operator ^(ComboBoxState left, ComboBoxState right)
        {
            return new ComboBoxState(left.value ^ right.value);
        }

        public static ComboBoxState operator ~(ComboBoxState left)
        {
            // Flips every bit of the int, including those above Opened. So ~Disabled reports every
            // other Is property true, yet it does not equal Focused | Hot | ButtonHot | Pressed |
            // Opened.
            return new ComboBoxState((ComboBoxStates)~(int)left.value);
        }

        /// <summary>
        /// With the default equals false, returns true if any bit of value is set in bs. With
        /// equals true, every bit of value must be set.
        /// </summary>
        private static bool HasValue(ComboBoxStates bs, ComboBoxStates value, bool equals = false)
        {
            bs &= value;

            return equals
                ? bs == value
                : (int)bs > 0;
        }
    }
}
