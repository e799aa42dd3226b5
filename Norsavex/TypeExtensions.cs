/*
 * Extension helpers for exceptions, collections, bindings, enum cycling, embedded resources,
 * rectangle geometry, alignment conversion, font and color comparison, 16-bit word extraction and
 * WinForms layout. Most helpers stand alone. CreateImageFromResource builds on
 * CreateInstanceFromResourceStream and the private CreateImageFromStream, while the two IsContains
 * overloads and the two Extract overloads each funnel into a single implementation.
 */
using System.ComponentModel;


using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

using Norsavex.ComponentModel;
using System.Windows.Forms;
using Norsavex.Windows.Forms;
using Binding = Norsavex.ComponentModel.Binding;
using SortOrder = Norsavex.Windows.Forms.SortOrder;

namespace Norsavex
{
    public static class TypeExtensions
    {
        #region Exception
        public static string CollectFullStackTrace(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var tex = ex; tex != null; tex = tex.InnerException)
            {
                // The outermost exception contributes only its stack trace. Each inner exception
                // adds its message and then its stack trace, and every block is followed by a
                // blank line.
                if (tex != ex)
                {
                    sb.AppendLine(tex.Message);
                    sb.AppendLine();
                }
                sb.AppendLine(tex.StackTrace);
                sb.AppendLine();
            }
            return sb.ToString();
        }
        #endregion
        
        #region IList
        public static void MoveItemToEnd<TItem>(this IList<TItem> items, TItem item)
        {
            var i = items.IndexOf(item);
            // Does nothing when the item is absent (index -1) or already last; only its first
            // occurrence is moved.
            if (0 <= i && i < items.Count - 1)
            {
                items.RemoveAt(i);
                items.Add(item);
            }
        }
        #endregion

        #region Dictionary
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> creator = null)
        {
            TValue value;
            // A missing key is stored only when creator is given. Without a creator, the default
            // value is returned and the dictionary is left unchanged.
            if (!dict.TryGetValue(key, out value))
            {
                if (creator == null)
                {
                    value = default(TValue);
                }
                else
                {
                    dict.Add(key, value = creator(key));
                }
            }
            return value;
        }
        #endregion
        
        #region Bindings
        public static void Sync(this IEnumerable<Binding> bindings, Predicate<Binding> shouldRead = null)
        {
            if (bindings == null) { throw new ArgumentNullException("bindings"); }
            // Without a predicate, every two-way binding is read back.
            shouldRead = shouldRead ?? new Predicate<Binding>(ShouldReadDefault);

            foreach (var binding in bindings)
            {
                // One-way-to-source bindings are pushed only when their update mode is manual.
                // Two-way bindings are pushed under the same condition first and then read if
                // shouldRead allows. One-way bindings and any other mode are left alone.
                switch (binding.Mode)
                {
                    case BindingMode.OneWayToSource:
                        if (binding.UpdateMode == UpdateMode.Manual) { binding.Push(); }
                        break;
                    case BindingMode.TwoWay:
                        if (binding.UpdateMode == UpdateMode.Manual) { binding.Push(); }
                        if (shouldRead(binding)) { binding.Read(true); }
                        break;
                    case BindingMode.OneWay:
                        break;
                }
            }
        }

        private static bool ShouldReadDefault(Binding binding)
        {
            return true;
        }
        #endregion
        
        #region Char
        public static int ToInt(this char c)
        {
            switch (c)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                // Only the ASCII characters '0' through '9' are accepted; any other character
                // throws ArgumentException.
                default: throw new ArgumentException();
            }
        }
        #endregion

        #region ThreeState
        public static ThreeState Next(this ThreeState state, bool threeState)
        {
            // Cycles False to True, then True to Indeterminate when threeState is set, or back to
            // False otherwise. Indeterminate always goes to False.
            switch (state)
            {
                case ThreeState.False: return ThreeState.True;
                case ThreeState.Indeterminate: return ThreeState.False;
                default:
                    return threeState ? ThreeState.Indeterminate : ThreeState.False;
            }
        }
        #endregion
        
        #region SortOrder
        public static SortOrder Next(this SortOrder order, bool threeState = true)
        {
            switch (order)
            {
                case SortOrder.None: return SortOrder.Ascending;
                case SortOrder.Ascending: return SortOrder.Descending;
                default:
                    // In two-state mode, Descending maps to Next(None) = Ascending, so the cycle
                    // skips None. In three-state mode it runs None, Ascending, Descending, None.
                    return threeState ? SortOrder.None : Next(SortOrder.None, false);
            }
        }
        #endregion
        
        #region Summary
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null) { throw new ArgumentNullException("items"); }
            if (action == null) { throw new ArgumentNullException("action"); }

            foreach (var item in items)
            {
                action(item);
            }
        }
        #endregion
        
        #region Count
        public static int Count(this IEnumerable items)
        {
            if (items == null) { throw new ArgumentNullException("items"); }

            // Arrays report Length directly, which counts all elements of a multidimensional
            // array; other sequences are enumerated to the end.
            var array = items as Array;
            if (array != null) { return array.Length; }

            var c = 0;
            var e = items.GetEnumerator();
            while (e.MoveNext()) { c++; }
            return c;
        }
        #endregion
        
        #region Image
        public static TEntity CreateInstanceFromResourceStream<TEntity>(this Type type, string name, Func<Stream, TEntity> creator)
        {
            using (var stream = type.GetResourceStream(name))
            {
                // The stream is disposed as soon as creator returns, so creator must finish
                // reading and must not keep the stream. A missing resource yields
                // default(TEntity).
                return stream == null ? default(TEntity) : creator(stream);
            }
        }

        public static Stream GetResourceStream(this Type type, string name)
        {
            // GetManifestResourceStream with a type prefixes name with that type's namespace, so
            // name is relative to it.
            return type.Assembly.GetManifestResourceStream(type, name);
        }

        public static Image CreateImageFromResource(this Type type, string name)
        {
            return CreateInstanceFromResourceStream(type, name, CreateImageFromStream);
        }

        /// <summary>
        /// workaround: http://support.microsoft.com/kb/815531
        /// </summary>
        private static Image CreateImageFromStream(Stream stream)
        {
            // GDI+ needs the source stream to stay open for a bitmap's lifetime, but the caller
            // disposes it. For that reason bitmaps are copied into a new one that does not depend
            // on the stream, while non-bitmap images are returned as loaded.
            var image = Image.FromStream(stream);
            var bitmap = image as Bitmap;
            if (bitmap == null) { return image; }

            using (image)
            {
                var format = bitmap.PixelFormat;
                var result = new Bitmap(bitmap.Width, bitmap.Height, format);
                // Indexed formats store palette indices, so the palette is copied so that the
                // copied indices map to the same colors.
                if ((format & PixelFormat.Indexed) != 0) { result.Palette = bitmap.Palette; }

                var rect = new Rectangle(Point.Empty, image.Size);
                var src = bitmap.LockBits(rect, ImageLockMode.ReadOnly, format);
                var dest = result.LockBits(rect, ImageLockMode.WriteOnly, format);
                try
                {
                    // Copies Stride × Height bytes, the whole locked source buffer, into the
                    // destination, which is locked with the same rectangle and format.
                    NativeMethods.CopyTo(src.Scan0, dest.Scan0, (uint)(src.Stride * src.Height));
                }
                finally
                {
                    // Unlocking in finally releases both bitmaps even if the copy throws.
                    bitmap.UnlockBits(src);
                    result.UnlockBits(dest);
                }
                return result;
            }
        }
        #endregion
        
        #region Rectangle
        public static bool IsDegenerated(this Rectangle r)
        {
            // A width or height of zero or less counts as degenerate.
            return r.Width <= 0 || r.Height <= 0;
        }

        public static bool IsContains(this Rectangle rect, Point point)
        {
            return IsContains(rect, point.X, point.Y);
        }

        public static bool IsContains(this Rectangle rect, int x, int y)
        {
            // Unlike Rectangle.Contains, the right and bottom edges count as inside: for X = 0 and
            // Width = 10, x = 10 returns true.
            if (rect.X > x) { return false; }
            if (x > rect.Right) { return false; }
            if (rect.Y > y) { return false; }
            return y <= rect.Bottom;
        }

        public static bool IsIntersectsWith(this Rectangle rect, Rectangle other)
        {
            // Edges are inclusive, so rectangles that only touch along a side count as
            // intersecting.
            if (rect.X > other.Right) { return false; }
            if (other.X > rect.Right) { return false; }
            if (rect.Y > other.Bottom) { return false; }
            return other.Y <= rect.Bottom;
        }

        public static Rectangle Exclude(this Rectangle rectangle, Padding padding)
        {
            // Shrinks the rectangle by the padding on every side: (0, 0, 100, 50) with 5 all round
            // gives (5, 5, 90, 40). Large padding can leave a negative size, which IsDegenerated
            // reports.
            rectangle.X += padding.Left;
            rectangle.Y += padding.Top;
            rectangle.Width -= padding.Horizontal;
            rectangle.Height -= padding.Vertical;
            return rectangle;
        }
        #endregion
        
        #region Alignment
        public static TextFormatFlags ToTextFormatFlags(this ContentAlignment ca)
        {
            // TextFormatFlags.Default is zero and already means top and left, so those cases add
            // nothing. The first switch picks the vertical flag and the second picks the
            // horizontal one; values outside these nine cases leave Default.
            var flags = TextFormatFlags.Default;
            switch (ca)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    flags |= TextFormatFlags.Default;
                    break;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    flags |= TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Bottom;
                    break;
            }
            
            switch (ca)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    flags |= TextFormatFlags.Default;
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            return flags;
        }

        public static StringAlignment ToStringAlignment(this ContentAlignment ca, bool vertical)
        {
            // vertical selects by row (top, middle, bottom); otherwise the value is selected by
            // column (left, center, right). Any other value throws.
            if (vertical)
            {
                switch (ca)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        return StringAlignment.Near;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        return StringAlignment.Center;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        return StringAlignment.Far;
                    default:
                        throw new ArgumentOutOfRangeException("ca");
                }
            }
            else
            {
                switch (ca)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        return StringAlignment.Near;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        return StringAlignment.Center;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        return StringAlignment.Far;
                    default:
                        throw new ArgumentOutOfRangeException("ca");
                }
            }
        }
        #endregion

        #region Font
        public static bool CompareTo(this Font f1, Font f2)
        {
            // Two nulls are equal; one null alone is not.
            if (f1 == null && f2 == null) { return true; }
            if (f1 == null || f2 == null) { return false; }
            return f1.CompareTo(f2.Name, f2.SizeInPoints, f2.Style);
        }

        public static bool CompareTo(this Font f1, string fontFamily, float size, FontStyle style)
        {
            if (f1 == null) { return false; }
            // The difference must be below float.Epsilon, the smallest positive float, so this
            // passes only when the two point sizes are equal.
            return f1.Name == fontFamily &&
                Math.Abs(f1.SizeInPoints - size) < float.Epsilon &&
                f1.Style == style;
        }
        #endregion

        #region Color
        public static bool CompareTo(this Color c1, Color c2)
        {
            return Comparand.Compare(c1, c2);
        }

        public static bool CompareTo(this Color? c1, Color? c2)
        {
            // Two missing colors are equal and one missing color is not; otherwise
            // Comparand.Compare decides.
            if (!c1.HasValue && !c2.HasValue) { return true; }
            if (!c1.HasValue || !c2.HasValue) { return false; }
            return Comparand.Compare(c1.Value, c2.Value);
        }
        #endregion
                
        #region Rectangle Simple Extract
        public static Rectangle Extract(this Rectangle rect,
            int width, int height,
            ContentAlignment ca, bool withLimit = true)
        {
            return Extract(rect, new Size(width, height), ca, withLimit);
        }

        public static Rectangle Extract(this Rectangle rect,
            Size size,
            ContentAlignment ca, bool withLimit = true)
        {
            if (withLimit)
            {
                // With withLimit, the requested size is clamped to the rectangle so the result
                // stays inside it. Without it, a larger size gives negative offsets and extends
                // past the edges.
                if (size.Width > rect.Width) { size.Width = rect.Width; }
                if (size.Height > rect.Height) { size.Height = rect.Height; }
            }
            switch (ca)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    // Centering uses a right shift, which halves the free space rounded down: rect
                    // (0, 0, 100, 40) with size 30 × 10 and MiddleCenter gives X = 35 and Y = 15.
                    rect.X += (rect.Width - size.Width) >> 1;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    rect.X += (rect.Width - size.Width);
                    break;
            }
            switch (ca)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    rect.Y += (rect.Height - size.Height) >> 1;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    rect.Y += (rect.Height - size.Height);
                    break;
            }
            rect.Size = size;
            return rect;
        }
        #endregion
        
        #region LoWord/HiWord
        /// <summary>
        /// LoWord sign-extends the low 16 bits, and HiWord uses an arithmetic shift. For example,
        /// 0x0001FFFF gives LoWord -1 and HiWord 1, and a negative n gives a negative HiWord.
        /// </summary>
        public static int LoWord(this int n) { return (short)(n & 0xffff); }
        public static int HiWord(this int n) { return n >> 16; }
        #endregion

        #region LimitTo
        /// <summary>
        /// The value clamped to min..max, e.g. 70000.LimitTo(0, 65535) gives 65535.
        /// </summary>
        public static int LimitTo(this int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
        #endregion

        #region TextBox
        /// <summary>
        /// Height of a text box showing lineCount lines: 13 px lines with a border give 20 for one
        /// line; a borderless box may keep the same inner spacing (spacing).
        /// </summary>
        public static int CalculateTextBoxHeight(Font font, int lineCount, bool hasBorder, bool spacing = false)
        {
            // A lineCount of zero or less still yields one line of height, and spacing is used
            // only when there is no border.
            int height = font.Height * Math.Max(lineCount, 1);
            if (hasBorder)
                height += 7;
            else if (spacing)
                height += 3;
            return height;
        }
        #endregion
        
        #region Binding
        public static IEnumerable<PropertyLink> GetPropsToBind(this object target, IEnumerable<PropertyLink> props)
        {
            // The iterator body runs lazily, so the property list is fetched only when enumeration
            // starts.
            var descrCol = TypeDescriptor.GetProperties(target);
            foreach (var prop in props)
            {
                var pd = descrCol.Find(prop.TargetPropertyName, true);
                // Name lookup ignores case. Links whose target property is missing, or whose value
                // ShouldSerializeValue reports as needing persistence, are skipped.
                if (pd != null && !pd.ShouldSerializeValue(target))
                { yield return prop; }
            }
        }
        #endregion
    }
}
