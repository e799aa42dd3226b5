using System;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Label state flags; default(LabelState) equals Normal.
    /// </summary>
    public struct LabelState : IEquatable<LabelState>
    {
        public static readonly LabelState Normal = new LabelState(0);
        public static readonly LabelState Disabled = new LabelState(LabelStates.Disabled);
        public static readonly LabelState Focused = new LabelState(LabelStates.Focused);

        [Flags]
        private enum LabelStates
        {
            Disabled = 1 << 0,
            Focused = 1 << 1,
        }

        private readonly LabelStates value;

        private LabelState(LabelStates value)
        {
            this.value = value;
        }

        public bool IsDisabled { get { return (value & LabelStates.Disabled) != 0; } }
        public bool IsFocused { get { return (value & LabelStates.Focused) != 0; } }

        public override bool Equals(object obj)
        {
            return obj is LabelState && Equals((LabelState)obj);
        }

        public bool Equals(LabelState other)
        {
            return other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }
}
