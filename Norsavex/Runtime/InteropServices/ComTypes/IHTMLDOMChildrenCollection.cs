/*
 * Declares a dual COM interface over a collection of HTML child nodes. Length gives the count, and
 * Item fetches one child by index. GetEnumerator's custom marshaler turns the COM enumerator into
 * an IEnumerator, which lets foreach walk the children.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
  [ComImport]
  [Guid("3050f5ab-98b5-11cf-bb82-00aa00bdce0b")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IHTMLDOMChildrenCollection
  {
    [DispId(1500)]
    int Length { get; }

    /// <summary>
    /// 返回一个包含集合的IUnknown枚举数（传统方法）
    /// Returns a IUnknown enumerator over the collection (legacy method)
    /// </summary>
    /// <returns></returns>
    [DispId(-4)]
    [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    IEnumerator GetEnumerator();

    /// <summary>
    /// DispId 0 makes Item the default member. The child comes back as a plain IDispatch object, so
    /// the caller must cast it to the node interface it needs.
    /// </summary>
    [DispId(0)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    object Item([In] int index);

  }
}
