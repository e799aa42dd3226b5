/*
 * Declares the dual COM interface for a form. Its string attributes and submit and reset handlers
 * are read and written as properties, and Submit and Reset act on the form. Length, GetEnumerator,
 * GetItem and GetTags walk the form's elements. Member order fixes each vtable slot, while the
 * DispIds serve late-bound calls, so inserting or reordering members changes which native method
 * an early-bound call reaches.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// The form object provides direct access to individual form elements.
    /// This section describes the form object interface.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050F1F7-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLFormElement
    {
        
        [DispId(1001)]
        string Action
        {
            // Every string property here marks both accessors FBindable and FDisplayBind in the
            // type library and passes text as a BSTR in each direction.
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(-2147412995)]
        string Dir
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1003)]
        string Encoding
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1004)]
        string Method
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1005)]
        object Elements { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(1006)]
        string Target
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(-2147418112)]
        string Name
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The handler is a VARIANT, so it can hold an object or any other value. OnReset at DispId
        /// -2147412100 is declared the same way.
        /// </summary>
        [DispId(-2147412101)]
        object OnSubmit
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        [DispId(-2147412100)]
        object OnReset
        {
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        [DispId(1009)]
        void Submit();

        [DispId(1010)]
        void Reset();

        /// <summary>
        /// Length declares get before set, so the getter takes the earlier of its two vtable slots,
        /// and both accessors share DispId 1500.
        /// </summary>
        [DispId(1500)]
        int Length { get; set; }

        /// <summary>
        /// DispId -4 marks the enumerator member, and FRestricted with FHidden keeps it out of
        /// type-library browsing. The custom marshaler wraps the returned native enumerator as an
        /// IEnumerator, so a foreach over the form works from .NET.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        IEnumerator GetEnumerator();

        /// <summary>
        /// DispId 0 makes GetItem the default member. Name and index both travel as VARIANTs and
        /// either may be omitted, and the result comes back as a plain IDispatch object for the
        /// caller to cast.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetItem([MarshalAs(UnmanagedType.Struct), In, Optional]object name,
            [MarshalAs(UnmanagedType.Struct), In, Optional]object index);

        /// <summary>
        /// GetTags passes the tag name as a VARIANT and returns an IDispatch object, which the
        /// caller casts to the collection interface it expects.
        /// </summary>
        [DispId(1502)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetTags([MarshalAs(UnmanagedType.Struct), In]object tagName);

    }
}
