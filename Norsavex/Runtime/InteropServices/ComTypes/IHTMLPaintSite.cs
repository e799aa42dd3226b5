/*
 * Declares an IUnknown-only COM interface, so calls go purely through vtable slots in declaration
 * order and no DispIds are involved.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [Guid("3050f6a7-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLPaintSite
    {
        void InvalidatePainterInfo();
        /// <summary>
        /// PreserveSig returns the raw HRESULT as an int instead of throwing, so callers must check
        /// it themselves; the methods without it throw on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InvalidateRect([MarshalAs(UnmanagedType.Struct), In] ref ComRect prcInvalid);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int InvalidateRegion([In] IntPtr rgnInvalid);
        void GetDrawInfo([In] int lFlags, out HTMLPaintDrawInfo pDrawInfo);
        void TransformGlobalToLocal([In] ComPoint @global, out ComPoint local);
        void TransformLocalToGlobal([In] ComPoint local, out ComPoint @global);
        void GetHitTestCookie(out int cookie);
    }
}
