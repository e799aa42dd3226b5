/*
 * Declares an IUnknown-based COM interface that is bound by its GUID. Its members map to native
 * vtable slots in declaration order, so they must not be reordered.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3050f663-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLEditServices
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so callers must check the
        /// returned int themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddDesigner([In, MarshalAs(UnmanagedType.Interface)] IHTMLEditDesigner designer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoveDesigner([In, MarshalAs(UnmanagedType.Interface)] IHTMLEditDesigner designer);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT is raised as an exception, and the native out
        /// parameter comes back as the return value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        ISelectionServices GetSelectionServices(
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupContainer container);


        [MethodImpl(MethodImplOptions.PreserveSig)]
        int MoveToSelectionAnchor(
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer startAnchor);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int MoveToSelectionEnd(
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer endAnchor);

        /// <summary>
        /// A failure here also throws, and there is no status code to inspect.
        /// </summary>
        void SelectRange(
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer start,
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer end,
            [In] SelectionType type);
    }
}
