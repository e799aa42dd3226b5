using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// The filters collection object reflects applied visual filters. Some filters are
    /// test filters that do not appear and disappear smoothly, while others are transition
    /// filters that transition smoothly between states. 
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050F3EE-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLFiltersCollection
    {

        /// <summary>
        /// Slot order matters: Length must stay ahead of GetEnumerator and Item in this dual
        /// interface.
        /// </summary>
        int Length { [DispId(1001)] get; }

        /// <summary>
        /// DispId -4 marks this as the enumerator member; it is hidden and restricted in the type
        /// library.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        IEnumerator GetEnumerator();

        /// <summary>
        /// index is passed by reference as a VARIANT and may hold a number or a name.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([MarshalAs(UnmanagedType.Struct), In]ref object index);
    }
}
