/*
 * Declares a managed view of a COM image-element interface, so a native object obtained elsewhere
 * can be cast to it and its properties read or written through the runtime's COM interop. The
 * interface is dual. For early-bound calls, each property's getter and setter take consecutive
 * vtable slots in declaration order. For late-bound calls through IDispatch, the DispId on each
 * accessor identifies the member. On every call the runtime converts strings to and from BSTR,
 * booleans to and from VARIANT_BOOL, and object-typed values to and from VARIANT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// When code casts to this interface, the runtime queries the COM object for this exact IID; if
    /// the object does not implement it, the cast fails with InvalidCastException.
    /// </summary>
    [Guid("3050f240-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLImgElement
    {
        /// <summary>
        /// Member order is the vtable layout: inserting, removing or reordering any property shifts
        /// every later slot and makes early-bound calls reach the wrong native method, so the order
        /// has to match the native interface exactly.
        /// </summary>
        bool IsMap { [DispId(2002), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(2002), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.VariantBool)] set; }
        string UseMap { [DispId(2008), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2008), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// A read-only member declares only a getter and takes one vtable slot, while a read-write
        /// member takes two; the getter and setter of one property carry the same DispId.
        /// </summary>
        string MimeType { [DispId(2010)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileSize { [DispId(2011)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileCreatedDate { [DispId(2012)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileModifiedDate { [DispId(2013)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileUpdatedDate { [DispId(2014)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Protocol { [DispId(2015)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Href { [DispId(2016)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string NameProp { [DispId(2017)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Marshalled as a VARIANT, so the boxed value that comes back can be of whatever type the
        /// native side stores, for example an int or a string; callers should test its type before
        /// converting it.
        /// </summary>
        object Border { [DispId(1004), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1004), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        int VSpace { [DispId(1005), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; [DispId(1005), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] set; }
        int HSpace { [DispId(1006), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; [DispId(1006), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] set; }
        string Alt { [DispId(1002), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1002), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string Src { [DispId(1003), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1003), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string LowsSrc { [DispId(1007), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1007), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string Vrml { [DispId(1008), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1008), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string DynSrc { [DispId(1009), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1009), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Negative DispIds are valid identifiers and pass through unchanged; they must stay
        /// exactly as written or late-bound lookups no longer reach this member.
        /// </summary>
        string ReadyState { [DispId(-2147412996)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// VariantBool carries true as the 16-bit value -1 and false as 0, and the marshaller
        /// converts these to and from a managed bool.
        /// </summary>
        bool Complete { [DispId(1010)] [return: MarshalAs(UnmanagedType.VariantBool)] get; }
        object Loop { [DispId(1011), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1011), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        string Align { [DispId(-2147418039), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(-2147418039), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        object OnLoad { [DispId(-2147412080), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412080), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnError { [DispId(-2147412083), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412083), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnAbort { [DispId(-2147412084), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412084), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        string Name { [DispId(-2147418112), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(-2147418112), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Unlike their neighbours, Width and Height carry no TypeLibFunc flags; those flags are
        /// type-library metadata only and do not change how the call is marshalled.
        /// </summary>
        int Width { [DispId(-2147418107)] get; [DispId(-2147418107)] set; }
        int Height { [DispId(-2147418106)] get; [DispId(-2147418106)] set; }
        string Start { [DispId(1013), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1013), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
     }
}
