/*
 * Holds a list view column header's look as an immutable set of bit flags for hover, press, sort
 * direction and filtering, with separate hover and press bits for the filter part. Callers build a
 * state by combining the named single-flag instances with |, &, ^ and ~. They read it back through
 * the Is properties, all of which test bits through HasValue. A default-constructed value has no
 * bits set and equals Normal.
 */
using System;
// ReSharper disable InconsistentNaming

namespace Norsavex.Windows.Forms {
  public struct ListViewHeaderState : IEquatable<ListViewHeaderState> {
    /// <summary>
    /// Each non-zero member is a separate power of two, so SortedUp and SortedDown can both be set
    /// at once; nothing here keeps them exclusive.
    /// </summary>
    [Flags]
    private enum States {
      Normal        = 0,
      Hot           = 1,
      FilterHot     = 2,
      Pressed       = 4,
      FilterPressed = 8,
      SortedUp      = 16,
      SortedDown    = 32,
      Filtered      = 64
    }

    private readonly States value;

    public static readonly ListViewHeaderState Normal        = new ListViewHeaderState(States.Normal);
    public static readonly ListViewHeaderState Hot           = new ListViewHeaderState(States.Hot);
    public static readonly ListViewHeaderState FilterHot     = new ListViewHeaderState(States.FilterHot);
    public static readonly ListViewHeaderState Pressed       = new ListViewHeaderState(States.Pressed);
    public static readonly ListViewHeaderState FilterPressed = new ListViewHeaderState(States.FilterPressed);
    public static readonly ListViewHeaderState SortedUp      = new ListViewHeaderState(States.SortedUp);
    public static readonly ListViewHeaderState SortedDown    = new ListViewHeaderState(States.SortedDown);
    public static readonly ListViewHeaderState Filtered      = new ListViewHeaderState(States.Filtered);

    private ListViewHeaderState(States value) {
      this.value = value;
    }

    public bool IsHot           => HasValue(value, States.Hot);
    public bool IsFilterHot     => HasValue(value, States.FilterHot);
    public bool IsPressed       => HasValue(value, States.Pressed);
    public bool IsFilterPressed => HasValue(value, States.FilterPressed);
    /// <summary>
    /// IsSorted uses a two-bit mask, and with the default any-bit test it is true when either
    /// direction is set: SortedDown alone gives 32 &amp; 48 = 32, which is above zero.
    /// </summary>
    public bool IsSorted        => HasValue(value, States.SortedUp | States.SortedDown);
    public bool IsSortedUp      => HasValue(value, States.SortedUp);
    public bool IsSortedDown    => HasValue(value, States.SortedDown);
    public bool IsFiltered      => HasValue(value, States.Filtered);

    public override bool Equals(object obj)             => obj is ListViewHeaderState orb && Equals(orb);
    /// <summary>
    /// Equality compares the whole flag value, so SortedUp | Hot differs from SortedUp even though
    /// both report IsSortedUp.
    /// </summary>
    public bool          Equals(ListViewHeaderState other) => Equals(other.value, value);


    /// <summary>
    /// Hashes the same flag value that equality compares, so equal states hash alike.
    /// </summary>
    public override int GetHashCode() => value.GetHashCode();

    public static bool operator ==(ListViewHeaderState left, ListViewHeaderState right) => left.Equals(right);
    public static bool operator !=(ListViewHeaderState left, ListViewHeaderState right) => !left.Equals(right);
    public static ListViewHeaderState operator |(ListViewHeaderState left, ListViewHeaderState right) => new ListViewHeaderState(left.value | right.value);
    public static ListViewHeaderState operator &(ListViewHeaderState left, ListViewHeaderState right) => new ListViewHeaderState(left.value & right.value);
    public static ListViewHeaderState operator ^(ListViewHeaderState left, ListViewHeaderState right) => new ListViewHeaderState(left.value ^ right.value);
    /// <summary>
    /// Inverts every bit of the underlying int, so ~Normal sets all named flags, both sort
    /// directions included, plus bits no flag names.
    /// </summary>
    public static ListViewHeaderState operator ~(ListViewHeaderState left)                     => new ListViewHeaderState(~left.value);

    /// <summary>
    /// Returns whether any masked bit is set, or with equals true whether all of them are; for the
    /// IsSorted mask with equals true, only SortedUp | SortedDown together would pass.
    /// </summary>
    private static bool HasValue(States states, States value, bool equals = false) {
      states &= value;
      return equals ? states == value : (int)states > 0;
    }
  }
}
