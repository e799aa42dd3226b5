/*
 * Declares a dual COM interface for an option element whose properties are read and written
 * through interop, with strings as BSTR and flags as VARIANT_BOOL.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [Guid("3050f211-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLOptionElement
    {
        /// <summary>
        /// Here the DispId sits on the property rather than on each accessor, which gives the
        /// getter and setter the same identifier.
        /// </summary>
        [DispId(1001)]
        bool Selected { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }
        [DispId(1002)]
        string Value { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1003)]
        bool DefaultSelected { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }
        /// <summary>
        /// DispIds 1005 and 1004 appear out of numeric order; vtable slots follow declaration
        /// order, not DispId value.
        /// </summary>
        [DispId(1005)]
        int Index { get; set; }
        [DispId(1004)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(1006)]
        IHTMLFormElement Form { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
