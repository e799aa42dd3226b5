/*
 * Declares an IUnknown-based COM interface, bound by its GUID, with one callback.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3050f6a0-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLEditHost
    {
        /// <summary>
        /// The rectangle is marshaled in both directions, so any changes the implementer makes are
        /// visible to the caller after the call.
        /// </summary>
        void SnapRect(
            [In][MarshalAs(UnmanagedType.Interface)] IHTMLElement element,
            [In, Out] ref ComRect rect,
            [In] ElementCorner eHandle);
    }
}
