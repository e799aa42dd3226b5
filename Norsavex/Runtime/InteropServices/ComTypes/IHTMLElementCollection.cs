using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// The IHTMLElementCollection interface exposes the properties, methods, and events of an
    /// object that is a collection of element objects. These element objects can be acquired
    /// from two types of collections:
    /// The collection contained in the all property of an element object - The set of
    /// elements returned is not statically assigned. It represents the elements in the
    /// collection that are nested within the containing element. This returned collection may
    /// contain additional elements that are dynamically added after the call returns.
    /// The collection returned by the document object's getElementsByTagName method - The
    /// elements in this collection are dynamically added if a new element that matches the
    /// specified tag name is added. 
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050F21F-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElementCollection
    {
        /// <summary>
        /// With InterfaceIsDual, member order sets the vtable slot, so declarations must stay in
        /// this order even when DispIds look out of sequence.
        /// </summary>
        [DispId(1501)]
        [return: MarshalAs(UnmanagedType.BStr)]
            string ToString();

            /// <summary>
            /// Length setter and getter share DispId 1500; each accessor still takes its own vtable
            /// slot in declared order, the setter first as in the native interface.
            /// </summary>
            int Length
        {
            [DispId(1500)]
                set;
            [DispId(1500)]
                get;
        }

        /// <summary>
        /// DispId -4 is the standard new-enum member; the custom marshaler wraps the returned
        /// IEnumVARIANT so foreach works over the collection.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
            IEnumerator GetEnumerator();

        /// <summary>
        /// DispId 0 is the default member; both arguments are optional VARIANTs, so a name, an
        /// index, or a name plus index into duplicate names can be passed.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetItem([MarshalAs(UnmanagedType.Struct), In, Optional]object name,
            [MarshalAs(UnmanagedType.Struct), In, Optional]object index);

        /// <summary>
        /// Returns a new dispatch collection of elements whose tag matches name.
        /// </summary>
        [DispId(1502)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetTags([MarshalAs(UnmanagedType.Struct), In]object name);
    }
}
