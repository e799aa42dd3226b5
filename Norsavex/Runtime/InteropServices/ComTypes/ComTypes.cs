/*
 * Declares managed views of native COM interfaces, each bound to its native counterpart by the
 * GUID in its attribute. The dual interfaces can be called through the vtable or by DispId, while
 * the painter interface is vtable-only. In every interface the order of members sets the slot each
 * call lands in.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes {
    [ComImport]
    [Guid("3050f3fd-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLPluginsCollection {
        int Length {
            [DispId(1)]
            get;
        }

        /// <summary>
        /// When callers omit the argument, false is passed, marshaled as a two-byte VARIANT_BOOL.
        /// </summary>
        [DispId(2)]
        void Refresh([In][MarshalAs(UnmanagedType.VariantBool)] bool reload = false);
    }

    [ComImport]
    [Guid("3050f4a4-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLRectCollection {
        [DispId(1500)]
        int Length { get; }

        /// <summary>
        /// DispId -4 is the standard new-enum member; the custom marshaler wraps the native
        /// enumerator so foreach works in managed code.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();

        /// <summary>
        /// DispId 0 makes this the default member; the index goes out by reference as a VARIANT.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
    }

    /// <summary>
    /// Each side's setter takes the vtable slot before its getter, as in the native interface.
    /// </summary>
    [ComImport]
    [Guid("3050f4a3-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLRect {
        [DispId(1001)]
        int Left {
            set;
            get;
        }

        [DispId(1002)]
        int Top {
            set;
            get;
        }

        [DispId(1003)]
        int Right {
            set;
            get;
        }

        [DispId(1004)]
        int Bottom {
            set;
            get;
        }
    }

    /// <summary>
    /// With no IDispatch, reordering these methods would send calls to the wrong native slot.
    /// </summary>
    [ComImport]
    [Guid("3050F6A6-98B5-11CF-BB82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLPainter {
        void Draw([In] ComRect bounds, [In] ComRect update, [In] int drawFlags, [In] IntPtr hdc, [In] IntPtr drawObject);
        void OnResize([In] ComSize size);
        void GetPainterInfo(out HTMLPainterInfo pInfo);
        /// <summary>
        /// The hit flag is marshaled as a four-byte Win32 BOOL.
        /// </summary>
        void HitTestPoint([In] ComPoint pt, [MarshalAs(UnmanagedType.Bool)] out bool hit, out int partId);
    }
}
