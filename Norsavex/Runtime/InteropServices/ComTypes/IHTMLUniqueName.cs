/*
 * Declares a dual COM interface, identified by its Guid attribute, for reading an object's unique
 * number and its unique identifier string, marshalled from a BSTR.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [Guid("3050F4D0-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLUniqueName
    {
        [DispId(-2147417058)]
        int UniqueNumber { [TypeLibFunc(TypeLibFuncFlags.FHidden)] get; }

        [DispId(-2147417057)]
        string UniqueId { [TypeLibFunc(TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
