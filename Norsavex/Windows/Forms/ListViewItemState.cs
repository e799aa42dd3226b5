using System;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Flags of a list view row. Normal is the empty set; ChangeState adds with | and removes with
    /// &amp; ~, and XOR of old and new gives the flags that changed.
    /// </summary>
    public struct ListViewItemState : IEquatable<ListViewItemState>
    {
        [Flags]
        private enum States
        {
            Normal            = 0,
            Active            = 1,
            Selected          = 2,
            Hot               = 4,
            HotCheck          = 8,
            MousePressed      = 16,
            MouseCheckPressed = 32
        }

        private readonly States value;

        public static readonly ListViewItemState Normal            = new ListViewItemState(States.Normal);
        public static readonly ListViewItemState Active            = new ListViewItemState(States.Active);
        public static readonly ListViewItemState Selected          = new ListViewItemState(States.Selected);
        public static readonly ListViewItemState Hot               = new ListViewItemState(States.Hot);
        public static readonly ListViewItemState HotCheck          = new ListViewItemState(States.HotCheck);
        public static readonly ListViewItemState MousePressed      = new ListViewItemState(States.MousePressed);
        public static readonly ListViewItemState MouseCheckPressed = new ListViewItemState(States.MouseCheckPressed);

        private ListViewItemState(States value)
        {
            this.value = value;
        }

        public bool IsNormal            => value == States.Normal;
        public bool IsActive            => (value & States.Active) != 0;
        public bool IsSelected          => (value & States.Selected) != 0;
        public bool IsHot               => (value & States.Hot) != 0;
        public bool IsHotCheck          => (value & States.HotCheck) != 0;
        public bool IsMouseCheckPressed => (value & States.MouseCheckPressed) != 0;

        public bool Equals(ListViewItemState other) => value == other.value;
        public override bool Equals(object obj) => obj is ListViewItemState && Equals((ListViewItemState)obj);
        public override int GetHashCode() => (int)value;
        public override string ToString() => value.ToString();

        public static bool operator ==(ListViewItemState left, ListViewItemState right) => left.Equals(right);
        public static bool operator !=(ListViewItemState left, ListViewItemState right) => !left.Equals(right);
        public static ListViewItemState operator |(ListViewItemState left, ListViewItemState right) => new ListViewItemState(left.value | right.value);
        public static ListViewItemState operator &(ListViewItemState left, ListViewItemState right) => new ListViewItemState(left.value & right.value);
        public static ListViewItemState operator ^(ListViewItemState left, ListViewItemState right) => new ListViewItemState(left.value ^ right.value);
        public static ListViewItemState operator ~(ListViewItemState state) => new ListViewItemState(~state.value);
    }
}
