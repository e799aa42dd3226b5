/*
 * Declares a dual COM interface for reading an HTML attribute's name and whether it was specified,
 * and for reading or writing its value.
 */
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
  [ComImport]
  [Guid("3050f4b0-98b5-11cf-bb82-00aa00bdce0b")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IHTMLDOMAttribute
  {
    [DispId(1000)]
    string NodeName { [return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// The value travels as a VARIANT in both directions, so the getter can return any boxed type.
    /// </summary>
    [DispId(1002)]
    object NodeValue { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

    [DispId(1001)]
    bool Specified { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
  }
}
