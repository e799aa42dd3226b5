/*
 * Declares a further IUnknown-based COM interface, bound by its GUID. None of its methods uses
 * PreserveSig, so any failing HRESULT surfaces as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3050f812-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLEditServices2
    {
        void MoveToSelectionAnchorEx(
            [In, MarshalAs(UnmanagedType.Interface)] IDisplayPointer pIStartAnchor);

        void MoveToSelectionEndEx(
            [In, MarshalAs(UnmanagedType.Interface)] IDisplayPointer pIEndAnchor);

        /// <summary>
        /// Marshaled as a four-byte Win32 BOOL rather than a one-byte value.
        /// </summary>
        void FreezeVirtualCaretPos(
            [In, MarshalAs(UnmanagedType.Bool)] bool fReCompute);

        void UnFreezeVirtualCaretPos(
            [In, MarshalAs(UnmanagedType.Bool)] bool fReset);
    }
}
