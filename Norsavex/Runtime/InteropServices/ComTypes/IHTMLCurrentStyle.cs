/*
 * Declares a managed view of an existing COM object that exposes a large set of read-only style
 * values plus a single lookup method, GetAttribute. The interface has no implementation here: the
 * runtime builds a wrapper when a COM object is cast to it, and each call is forwarded to the
 * object through its vtable or, for late-bound callers, through IDispatch with the DispId given on
 * each member. Values typed as string arrive as BSTRs converted to managed strings, while values
 * typed as object arrive as VARIANTs whose boxed type depends on what the object returns. Because
 * calls depend on slot position, the declaration order of members is as binding as their names and
 * signatures.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
  /// <summary>
  /// ComImport tells the runtime that this interface describes a type defined outside managed code,
  /// so no managed class is expected to implement it; InterfaceIsDual means both vtable calls and
  /// IDispatch calls are valid, and the runtime inserts the three IUnknown and four IDispatch slots
  /// ahead of the members declared below.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("3050f3db-98b5-11cf-bb82-00aa00bdce0b")]
  public interface IHTMLCurrentStyle
  {
    /// <summary>
    /// The DispId is what IDispatch callers, such as code using dynamic, send to the object; it
    /// must match the id the object publishes for this member, or late-bound access reaches a
    /// different member or fails.
    /// </summary>
    [DispId(-2147413022)]
    string Position
    {
      // These TypeLibFunc flags only record type-library attributes as metadata; they change
      // neither marshalling nor the call path, so they can be read through reflection but never
      // alter what the getter returns.
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413042)]
    string StyleFloat
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// Unlike the string members, this value is a VARIANT marshalled to object, so callers must
    /// test its runtime type rather than cast to one fixed type.
    /// </summary>
    [DispId(-2147413110)]
    object Color
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-501)]
    object BackgroundColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413094)]
    string FontFamily
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413088)]
    string FontStyle
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413087)]
    string FontVariant
    {
      // FHidden adds only a hidden attribute in the type library for browsers and tools; the
      // property is still called the same way as its neighbours.
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FHidden)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// Because this comes back as object, the same property may yield a number on one call and a
    /// string on another, depending on the variant type the object places in the result.
    /// </summary>
    [DispId(-2147413085)]
    object FontWeight
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    /// <summary>
    /// A caller converting this value to a number has to handle string results first, since a
    /// direct unboxing cast throws InvalidCastException when the variant held text.
    /// </summary>
    [DispId(-2147413093)]
    object FontSize
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413111)]
    string BackgroundImage
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413079)]
    object BackgroundPositionX
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413078)]
    object BackgroundPositionY
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413068)]
    string BackgroundRepeat
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413054)]
    object BorderLeftColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413057)]
    object BorderTopColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413056)]
    object BorderRightColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413055)]
    object BorderBottomColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413047)]
    string BorderTopStyle
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413046)]
    string BorderRightStyle
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413045)]
    string BorderBottomStyle
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413044)]
    string BorderLeftStyle
    {
      // The parentheses around FDisplayBind do not change the combined flag value, which is the
      // same as on the other getters.
      [TypeLibFunc(TypeLibFuncFlags.FBindable | (TypeLibFuncFlags.FDisplayBind))]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413052)]
    object BorderTopWidth
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413051)]
    object BorderRightWidth
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413050)]
    object BorderBottomWidth
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413049)]
    object BorderLeftWidth
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    /// <summary>
    /// Left, Top, Width and Height keep their relative order here, and Right and Bottom are
    /// declared much later; grouping them by meaning would move their slots, so any regrouping must
    /// leave the declaration order untouched.
    /// </summary>
    [DispId(-2147418109)]
    object Left
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147418108)]
    object Top
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147418107)]
    object Width
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147418106)]
    object Height
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    /// <summary>
    /// The four side-specific padding values are object-typed VARIANTs, while the Padding shorthand
    /// declared further down is a plain BSTR string, so code reading both must handle the two
    /// marshalling forms separately.
    /// </summary>
    [DispId(-2147413097)]
    object PaddingLeft
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413100)]
    object PaddingTop
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413099)]
    object PaddingRight
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413098)]
    object PaddingBottom
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147418040)]
    string TextAlign
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413077)]
    string TextDecoration
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413041)]
    string Display
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413032)]
    string Visibility
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413021)]
    object ZIndex
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413104)]
    object LetterSpacing
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413106)]
    object LineHeight
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413105)]
    object TextIndent
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413064)]
    object VerticalAlign
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413067)]
    string BackgroundAttachment
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413075)]
    object MarginTop
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413074)]
    object MarginRight
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413073)]
    object MarginBottom
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413072)]
    object MarginLeft
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413096)]
    string Clear
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413040)]
    string ListStyleType
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413039)]
    string ListStylePosition
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413038)]
    string ListStyleImage
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// The four clip values follow the same VARIANT-to-object rules as the other object members, so
    /// each side may independently be null, DBNull, a string or a number.
    /// </summary>
    [DispId(-2147413019)]
    object ClipTop
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413018)]
    object ClipRight
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413017)]
    object ClipBottom
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413016)]
    object ClipLeft
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147413102)]
    string Overflow
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413035)]
    string PageBreakBefore
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413034)]
    string PageBreakAfter
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413010)]
    string Cursor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413014)]
    string TableLayout
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413028)]
    string BorderCollapse
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412993)]
    string Direction
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412997)]
    string Behavior
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// GetAttribute is the only method and the sixty-fourth declared member, so it sits in vtable
    /// slot 70 (7 inherited plus 63 members before it); properties after it depend on it staying
    /// here.
    /// </summary>
    [DispId(-2147417610)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetAttribute([In][MarshalAs(UnmanagedType.BStr)] string attributeName, [In] int flags = 0);

    /// <summary>
    /// This property follows GetAttribute, so its slot is one past the method's; moving the method
    /// would shift this and every later member.
    /// </summary>
    [DispId(-2147412994)]
    string UnicodeBidi
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// Right and Bottom are object-typed VARIANTs like Left and Top, so the four position values
    /// share the same type checks.
    /// </summary>
    [DispId(-2147418035)]
    object Right
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147418034)]
    object Bottom
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147412992)]
    string ImeMode
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412991)]
    string RubyAlign
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412990)]
    string RubyPosition
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412989)]
    string RubyOverhang
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412980)]
    string TextAutospace
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412979)]
    string LineBreak
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412978)]
    string WordBreak
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412977)]
    string TextJustify
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412976)]
    string TextJustifyTrim
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// This is one of the few object-typed members in this later group, whose neighbours are mostly
    /// strings; callers must not assume a string result here.
    /// </summary>
    [DispId(-2147412975)]
    object TextKashida
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147412995)]
    string BlockDirection
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412985)]
    object LayoutGridChar
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147412984)]
    object LayoutGridLine
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.Struct)]
      get;
    }

    [DispId(-2147412983)]
    string LayoutGridMode
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412982)]
    string LayoutGridType
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// BorderStyle, BorderColor and BorderWidth return combined BSTR strings even though the
    /// per-side color and width members return VARIANTs, so parsing logic for the two forms cannot
    /// be shared directly.
    /// </summary>
    [DispId(-2147413048)]
    string BorderStyle
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413058)]
    string BorderColor
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413053)]
    string BorderWidth
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147413101)]
    string Padding
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// Margin is a single string, while MarginTop through MarginLeft are object-typed; a caller
    /// needing numeric side values should use those members instead of splitting this string.
    /// </summary>
    [DispId(-2147413076)]
    string Margin
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412965)]
    string Accelerator
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412973)]
    string OverflowX
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    [DispId(-2147412972)]
    string OverflowY
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// TextTransform is the last declared member, so new members can be added only after it without
    /// shifting existing slots, and only if the COM object actually provides functions at those
    /// further slots.
    /// </summary>
    [DispId(-2147413108)]
    string TextTransform
    {
      [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }
  }
}
