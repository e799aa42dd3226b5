/*
 * Declares the dual COM factory interface that creates image elements, with an optional size.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050F38E-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLImageElementFactory
    {
        /// <summary>
        /// DispId 0 makes Create the default member, and width and height are passed as optional
        /// VARIANTs.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLImgElement Create([MarshalAs(UnmanagedType.Struct), In, Optional]object width,
            [MarshalAs(UnmanagedType.Struct), In, Optional]object height);
    }
}
