using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Attribute order has no effect; the vtable layout comes only from the order of members below.
    /// </summary>
    [ComImport]
    [Guid("332C4426-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    // A collection of window objects that represent the frames within the document.
    public interface IHTMLFramesCollection2
    {
        /// <summary>
        /// pvarIndex may hold a numeric index or a frame name; the result is a VARIANT holding the
        /// frame's window.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetItem([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);

        int Length { [DispId(1001)] get; }
    }

}
