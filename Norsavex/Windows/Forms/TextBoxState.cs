/*
 * Wraps a private set of text box state flags in an immutable value type, with one constant per
 * state, bitwise operators to combine them, and Is properties that test single bits. For example,
 * Hot | Focused equals neither constant alone, but both IsHot and IsFocused are true for it;
 * Normal is zero, so it adds no bits.
 */
using System;

namespace Norsavex.Windows.Forms
{
  public struct TextBoxState : IEquatable<TextBoxState>
  {
    public static readonly TextBoxState Normal = new TextBoxState(States.Normal);
    public static readonly TextBoxState Hot = new TextBoxState(States.Hot);
    public static readonly TextBoxState Focused = new TextBoxState(States.Focused);
    public static readonly TextBoxState Disabled = new TextBoxState(States.Disabled);
    public static readonly TextBoxState ReadOnly = new TextBoxState(States.ReadOnly);

    /// <summary>
    /// The only constructor is private, so callers build states from the static constants and the
    /// operators, never from raw enum values.
    /// </summary>
    private readonly States value; TextBoxState(States value) { this.value = value; }

    [Flags]
    enum States
    {
      Normal = 0,
      Hot = 1 << 0,
      Focused = 1 << 1,
      Disabled = 1 << 2,
      ReadOnly = 1 << 3,
    }
    public bool IsDisabled => HasValue(value, States.Disabled);

    public bool IsReadOnly => HasValue(value, States.ReadOnly);

    public bool IsFocused => HasValue(value, States.Focused);

    public bool IsHot => HasValue(value, States.Hot);

    public override bool Equals(object obj) { return obj is TextBoxState && Equals((TextBoxState)obj); }
    public bool Equals(TextBoxState other)
    {
      return Equals(other.value, value); 
    }

    public override int GetHashCode() { return value.GetHashCode(); }

    public override string ToString() { return value.ToString(); }

    public static bool operator ==(TextBoxState left, TextBoxState right) { return left.Equals(right); }

    public static bool operator !=(TextBoxState left, TextBoxState right) { return !left.Equals(right); }

    public static TextBoxState operator |(TextBoxState left, TextBoxState right) { return new TextBoxState(left.value | right.value); }

    public static TextBoxState operator &(TextBoxState left, TextBoxState right) { return new TextBoxState(left.value & right.value); }
    
    public static TextBoxState operator ^(TextBoxState left, TextBoxState right) { return new TextBoxState(left.value ^ right.value); }

    public static TextBoxState operator ~(TextBoxState left) { return new TextBoxState(~left.value); }
    
    static bool HasValue(States bs, States value, bool equals=false)
    {
      // Masks bs down to the requested bits; with equals false, any overlapping bit gives true,
      // and with equals true, every requested bit must be present.
      bs &= value; return equals ? bs == value : bs > 0; 
    }
  }
}
