/*
 * Tab page header states are held as a value type wrapping a private flags enum, so states combine
 * with |, &, ^ and ~ and are read back through the Is* properties. Callers build states only from
 * the static instances and these operators, and equality and hashing use the wrapped bits alone.
 */
namespace Norsavex.Windows.Forms
{
    using System;

    public struct TabPageHeaderState : IEquatable<TabPageHeaderState>
    {
        #region properties.
        /// <summary>
        /// A default-constructed struct holds 0 here, which equals Normal.
        /// </summary>
        private readonly TabPageHeaderStates value;

        public bool IsHot => HasValue(this.value, TabPageHeaderStates.Hot);

        public bool IsSelected => HasValue(this.value, TabPageHeaderStates.Selected);

        public bool IsDisabled => HasValue(this.value, TabPageHeaderStates.Disabled);

        public bool IsFocused => HasValue(this.value, TabPageHeaderStates.Focused);
        #endregion

        #region equals.
        public override bool Equals(object obj) => obj is TabPageHeaderState && Equals((TabPageHeaderState)obj);

        /// <summary>
        /// object.Equals boxes both enum values and compares them, so two states are equal exactly
        /// when their flag bits match.
        /// </summary>
        public bool Equals(TabPageHeaderState other) => object.Equals(other.value, this.value);

        public override int GetHashCode() => this.value.GetHashCode();

        public static bool operator ==(TabPageHeaderState left, TabPageHeaderState right) => left.Equals(right);

        public static bool operator !=(TabPageHeaderState left, TabPageHeaderState right) => !left.Equals(right);

        public static TabPageHeaderState operator |(TabPageHeaderState left, TabPageHeaderState right) => new TabPageHeaderState(left.value | right.value);

        public static TabPageHeaderState operator &(TabPageHeaderState left, TabPageHeaderState right) => new TabPageHeaderState(left.value & right.value);

        public static TabPageHeaderState operator ^(TabPageHeaderState left, TabPageHeaderState right) => new TabPageHeaderState(left.value ^ right.value);

        /// <summary>
        /// ~ flips every bit of the underlying int, so ~Normal sets all four defined flags plus
        /// undefined higher bits, and every Is* property then returns true.
        /// </summary>
        public static TabPageHeaderState operator ~(TabPageHeaderState left) => new TabPageHeaderState(~left.value);
        #endregion

        #region states.
        public static readonly TabPageHeaderState Normal = new TabPageHeaderState(TabPageHeaderStates.Normal);

        public static readonly TabPageHeaderState Hot = new TabPageHeaderState(TabPageHeaderStates.Hot);

        public static readonly TabPageHeaderState Selected = new TabPageHeaderState(TabPageHeaderStates.Selected);

        public static readonly TabPageHeaderState Disabled = new TabPageHeaderState(TabPageHeaderStates.Disabled);

        public static readonly TabPageHeaderState Focused = new TabPageHeaderState(TabPageHeaderStates.Focused);
        #endregion

        #region privates.
        /// <summary>
        /// Each state is a distinct power of two, so each occupies one bit and combinations never
        /// collide.
        /// </summary>
        [Flags]
        private enum TabPageHeaderStates
        {
            Normal = 0,

            Hot = 1,

            Selected = 2,

            Disabled = 4,

            Focused = 8,
        }

        private TabPageHeaderState(TabPageHeaderStates value) => this.value = value;

        /// <summary>
        /// The value is masked by the flag; by default any surviving bit counts, while equals
        /// requires every bit of the flag. Example: Hot|Focused (9) &amp; Hot (1) = 1, which is
        /// greater than 0, so true.
        /// </summary>
        private static bool HasValue(TabPageHeaderStates bs, TabPageHeaderStates value, bool equals = false)
        {
            bs &= value;
            return equals ? bs == value : (int)bs > 0;
        }
        #endregion
    }
}
