/*
 * Holds a date box's look as an immutable set of bit flags, covering disabled, focus, hover over
 * the box or its button, pressed and opened. Callers build a state by combining the named
 * single-flag instances with the bitwise operators. The Is properties read it back by testing bits
 * through HasValue, and ToWinFormsButtonState turns it into a WinForms button state. A
 * default-constructed value has no bits set and so equals Normal.
 */
using System;
// ReSharper disable InconsistentNaming

namespace Norsavex.Windows.Forms {
  public struct DateBoxState : IEquatable<DateBoxState> {
    /// <summary>
    /// Each member other than Normal owns one distinct bit, so any mix can be held at once; Normal
    /// is the absence of all of them.
    /// </summary>
    [Flags]
    private enum DateTimeBoxStates {
      Normal    = 0,
      Disabled  = 1,
      Focused   = 2,
      Hot       = 4,
      ButtonHot = 8,
      Pressed   = 16,
      Opened    = 32
    }

    private readonly DateTimeBoxStates value;

    public static readonly DateBoxState Normal    = new DateBoxState(DateTimeBoxStates.Normal);
    public static readonly DateBoxState Disabled  = new DateBoxState(DateTimeBoxStates.Disabled);
    public static readonly DateBoxState Focused   = new DateBoxState(DateTimeBoxStates.Focused);
    public static readonly DateBoxState Hot       = new DateBoxState(DateTimeBoxStates.Hot);
    public static readonly DateBoxState ButtonHot = new DateBoxState(DateTimeBoxStates.ButtonHot);
    public static readonly DateBoxState Pressed   = new DateBoxState(DateTimeBoxStates.Pressed);
    public static readonly DateBoxState Opened    = new DateBoxState(DateTimeBoxStates.Opened);

    private DateBoxState(DateTimeBoxStates value) {
      this.value = value;
    }

    /// <summary>
    /// Each property is true when its bit is set, whatever other bits are present; for Hot |
    /// Pressed (4 | 16 = 20), IsHot and IsPressed are true and IsDisabled is false.
    /// </summary>
    public bool IsDisabled   => HasValue(value, DateTimeBoxStates.Disabled);
    public bool IsFocused    => HasValue(value, DateTimeBoxStates.Focused);
    public bool IsHot        => HasValue(value, DateTimeBoxStates.Hot);
    public bool IsButtonHot  => HasValue(value, DateTimeBoxStates.ButtonHot);
    public bool IsPressed    => HasValue(value, DateTimeBoxStates.Pressed);
    public bool IsOpened     => HasValue(value, DateTimeBoxStates.Opened);

    /// <summary>
    /// Classic drop-down button look: disabled is inactive, pressed is pushed.
    /// </summary>
    public System.Windows.Forms.ButtonState ToWinFormsButtonState() =>
      IsDisabled ? System.Windows.Forms.ButtonState.Inactive : IsPressed ? System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal;

    public override bool Equals(object obj)         => obj is DateBoxState dateBoxState && Equals(dateBoxState);
    /// <summary>
    /// Compares the raw flag values through object.Equals, so two states are equal only when
    /// exactly the same bits are set.
    /// </summary>
    public          bool Equals(DateBoxState other) => Equals(other.value, value);

    /// <summary>
    /// Hashes the same flag value that equality compares, so equal states hash alike.
    /// </summary>
    public override int GetHashCode() => value.GetHashCode();

    public static bool operator ==(DateBoxState left, DateBoxState right) => left.Equals(right);
    public static bool operator !=(DateBoxState left, DateBoxState right) => !left.Equals(right);
    public static DateBoxState operator |(DateBoxState left, DateBoxState right) => new DateBoxState(left.value | right.value);
    public static DateBoxState operator &(DateBoxState left, DateBoxState right) => new DateBoxState(left.value & right.value);
    public static DateBoxState operator ^(DateBoxState left, DateBoxState right) => new DateBoxState(left.value ^ right.value);
    /// <summary>
    /// Complement flips every bit of the underlying int, including bits with no named flag, so
    /// ~Disabled reports every Is property true except IsDisabled.
    /// </summary>
    public static DateBoxState operator ~(DateBoxState left)                     => new DateBoxState(~left.value);

    /// <summary>
    /// Masks bs with value; by default any overlapping bit gives true, and with equals set every
    /// bit of value must be present.
    /// </summary>
    private static bool HasValue(DateTimeBoxStates bs, DateTimeBoxStates value, bool equals = false) {
      bs &= value;
      return equals ? bs == value : (int)bs > 0;
    }
  }
}
