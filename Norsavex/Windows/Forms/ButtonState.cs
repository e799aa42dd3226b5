using System;
using WinFormsButtonState = System.Windows.Forms.ButtonState;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Flags of a button-like part. States combine with |; XOR of an old and a new state gives the
    /// flags that changed, which renderers test to decide whether to repaint.
    /// </summary>
    public struct ButtonState : IEquatable<ButtonState>
    {
        [Flags]
        private enum States
        {
            Normal       = 0,
            Hot          = 1,
            MousePressed = 2,
            KeyPressed   = 4,
            Focused      = 8,
            Disabled     = 16,
            Default      = 32
        }

        private readonly States value;

        public static readonly ButtonState Normal       = new ButtonState(States.Normal);
        public static readonly ButtonState Hot          = new ButtonState(States.Hot);
        public static readonly ButtonState MousePressed = new ButtonState(States.MousePressed);
        public static readonly ButtonState KeyPressed   = new ButtonState(States.KeyPressed);
        public static readonly ButtonState Focused      = new ButtonState(States.Focused);
        public static readonly ButtonState Disabled     = new ButtonState(States.Disabled);
        public static readonly ButtonState Default      = new ButtonState(States.Default);

        private ButtonState(States value)
        {
            this.value = value;
        }

        public bool IsHot          => (value & States.Hot) != 0;
        public bool IsMousePressed => (value & States.MousePressed) != 0;
        public bool IsKeyPressed   => (value & States.KeyPressed) != 0;
        public bool IsFocused      => (value & States.Focused) != 0;
        public bool IsDisabled     => (value & States.Disabled) != 0;
        public bool IsDefault      => (value & States.Default) != 0;

        /// <summary>
        /// The look for ControlPaint: disabled is Inactive; a pressed button (key or mouse) is
        /// Pushed when pushable is set. Check glyphs pass false, as classic glyphs show no press.
        /// </summary>
        public WinFormsButtonState ToWinFormsButtonState(bool pushable)
        {
            var result = WinFormsButtonState.Normal;
            if (IsDisabled)
            {
                result |= WinFormsButtonState.Inactive;
            }
            else if (pushable && (IsKeyPressed || IsMousePressed))
            {
                result |= WinFormsButtonState.Pushed;
            }
            return result;
        }

        public bool Equals(ButtonState other) => value == other.value;
        public override bool Equals(object obj) => obj is ButtonState && Equals((ButtonState)obj);
        public override int GetHashCode() => (int)value;
        public override string ToString() => value.ToString();

        public static bool operator ==(ButtonState left, ButtonState right) => left.Equals(right);
        public static bool operator !=(ButtonState left, ButtonState right) => !left.Equals(right);
        public static ButtonState operator |(ButtonState left, ButtonState right) => new ButtonState(left.value | right.value);
        public static ButtonState operator &(ButtonState left, ButtonState right) => new ButtonState(left.value & right.value);
        public static ButtonState operator ^(ButtonState left, ButtonState right) => new ButtonState(left.value ^ right.value);
        public static ButtonState operator ~(ButtonState state) => new ButtonState(~state.value);
    }
}
