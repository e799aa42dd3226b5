/*
 * Holds an immutable left and right text margin pair with value equality, plus internal conversion
 * to and from a pointer-sized value that packs both sides into one number.
 */
using System;

namespace Norsavex.Windows.Forms
{
  public struct TextMargin : IEquatable<TextMargin>
  {
    private readonly int left, right;
    public TextMargin(int left, int right) { this.left = left; this.right = right; }
    public int Left => left;

    public int Right => right;
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      return obj is TextMargin && Equals((TextMargin) obj);
    }

    public bool Equals(TextMargin other)
    {
      return other.Left == Left && other.Right == Right;
    }

    public override int GetHashCode()
    {
      return Left * 397 ^ Right;
    }

    internal IntPtr ToPointer()
    {
      // Right goes in the upper 16 bits and Left in the lower 16, so Left 4 and Right 8 give
      // 0x00080004.
      return new IntPtr((Right << 16) | Left);
    }

    public static readonly TextMargin Empty = new TextMargin(0, 0);

    public static bool operator ==(TextMargin left, TextMargin right) { return left.Equals(right); }

    public static bool operator !=(TextMargin left, TextMargin right) { return !left.Equals(right); }

    internal static TextMargin FromPointer(IntPtr ptr)
    {
      // ToInt32 throws OverflowException if the pointer holds a value that does not fit in 32
      // bits.
      var lpara = ptr.ToInt32();
      return new TextMargin(lpara.LoWord(), lpara.HiWord());
}
}
}
