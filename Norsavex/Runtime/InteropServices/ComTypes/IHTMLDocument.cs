/*
 * Declares the dual COM interface of an HTML document, which exposes only its script object.
 */
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
  /// <summary>
  /// CoClass lets new IHTMLDocument() create an HTMLDocument instance.
  /// </summary>
  [ComImport]
  [CoClass(typeof (HTMLDocument))]
  [Guid("626FC520-A41E-11cf-A731-00A0C9082637")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IHTMLDocument
  {
    object Script
    {
      [DispId(1001)]
      [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
      [return: MarshalAs(UnmanagedType.IDispatch)]
      get;
    }
  }
}
