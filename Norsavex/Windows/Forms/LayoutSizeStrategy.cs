/*
 * Describes how a layout item is sized: a LayoutSizeType plus a positive integer weight, held in
 * instances that can't be changed after construction. Auto and Star are shared presets, while
 * equality, hashing and the == operators compare Type and Value, so separately built instances
 * with the same pair are interchangeable.
 */
using System;

namespace Norsavex.Windows.Forms {
    [System.ComponentModel.TypeConverter(typeof(LayoutSizeStrategyConverter))]
    public sealed class LayoutSizeStrategy : IEquatable<LayoutSizeStrategy> {
        public const string AutoStringValue = "auto";

        public static readonly LayoutSizeStrategy Auto = new LayoutSizeStrategy();
        public static readonly LayoutSizeStrategy Star = new LayoutSizeStrategy(1);

        /// <summary>
        /// Zero and negative weights throw, and any accepted weight yields a Percent strategy.
        /// </summary>
        public LayoutSizeStrategy(int value) 
        {
            
            if (value <= 0) {
                throw new ArgumentException("value");
            }
            Type = LayoutSizeType.Percent;
            Value = value;

        }

        public LayoutSizeStrategy() {
            Type = LayoutSizeType.Auto;
            // Value is fixed at 1 so this equals new LayoutSizeStrategy(LayoutSizeType.Auto) under
            // value equality.
            Value = 1;
        }

        /// <summary>
        /// A strategy of the given type with Value 1; Stack and Table size every type but
        /// Percent from the item's own layout size.
        /// </summary>
        public LayoutSizeStrategy(LayoutSizeType type) {
            Type = type;
            Value = 1;
        }

        public LayoutSizeType Type { get; private set; }

        public int Value { get; private set; }

        #region Equality

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            var s = obj as LayoutSizeStrategy;
            return s != null && Equals(s);
        }

        public bool Equals(LayoutSizeStrategy other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return Equals(other.Type, Type) && other.Value == Value;
        }

        public override int GetHashCode() {
            unchecked {
                // unchecked lets the multiply by 397 wrap instead of throwing in a checked build.
                return (Type.GetHashCode() * 397) ^ Value;
            }
        }

        /// <summary>
        /// Every type other than Auto prints in the Percent form, for example weight 2 gives
        /// "Percent 2*".
        /// </summary>
        public override string ToString() {
            return Type == LayoutSizeType.Auto
                ? "Auto"
                : $"Percent {Value}*";
        }

        public static bool operator ==(LayoutSizeStrategy lss1, LayoutSizeStrategy lss2) {
            // The static object.Equals treats two nulls as equal and one null as unequal, then
            // defers to the overridden Equals.
            return Equals(lss1, lss2);
        }

        public static bool operator !=(LayoutSizeStrategy lss1, LayoutSizeStrategy lss2) {
            return !Equals(lss1, lss2);
        }

        #endregion

    }
}
