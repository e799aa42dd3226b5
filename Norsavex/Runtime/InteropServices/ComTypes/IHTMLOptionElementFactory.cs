/*
 * Declares a COM factory whose single method, at DispId 0, builds an option element from up to
 * four optional VARIANT arguments and returns its interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [Guid("3050f38c-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLOptionElementFactory
    {
        [DispId(0)]
        IHTMLOptionElement Create([MarshalAs(UnmanagedType.Struct), Optional, In] object text, [In, MarshalAs(UnmanagedType.Struct), Optional] object value, [Optional, In, MarshalAs(UnmanagedType.Struct)] object defaultselected, [Optional, MarshalAs(UnmanagedType.Struct), In] object selected);
    }
}
