/*
 * Declares the dual COM interface for reading event data: the source and related elements,
 * modifier keys, mouse button and coordinates. ReturnValue, CancelBubble and KeyCode can also be
 * written back. A call reaches each member either by its vtable slot, which comes from declaration
 * order, or by its DispId when late-bound.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// The lowercase event variable holds all data relevant to a specific event, including
    /// location x and y coordinates, types of keyboard events, and event return values.
    /// This section describes the event object interface. 
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLEventObj
    {
        
        [DispId(1001)]
        IHTMLElement SrcElement { [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// VariantBool maps a VARIANT_BOOL, where true is -1 and false is zero, onto a .NET bool.
        /// CtrlKey, ShiftKey and CancelBubble are marshaled the same way.
        /// </summary>
        [DispId(1002)]
        bool AltKey { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(1003)]
        bool CtrlKey { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(1004)]
        bool ShiftKey { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        /// <summary>
        /// ReturnValue crosses as a VARIANT in both directions, so any .NET value set here is
        /// converted to a VARIANT before it reaches the event object.
        /// </summary>
        [DispId(1007)]
        object ReturnValue
        {
            [return: MarshalAs(UnmanagedType.Struct)] get;
            [param: MarshalAs(UnmanagedType.Struct)] set;
        }

        [DispId(1008)]
        bool CancelBubble
        {
            [return: MarshalAs(UnmanagedType.VariantBool)] get;
            [param: MarshalAs(UnmanagedType.VariantBool)] set;
        }

        [DispId(1009)]
        IHTMLElement FromElement { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1010)]
        IHTMLElement ToElement { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1011)]
        int KeyCode
        {
            get;
            set;
        }

        [DispId(1012)]
        int Button { get; }

        [DispId(1013)]
        string Type { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1014)]
        string Qualifier { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1015)]
        int Reason { get; }

        /// <summary>
        /// X and Y carry DispIds 1005 and 1006 but are declared after 1015. Vtable slots follow
        /// declared order, not DispId order, so moving them would shift every later slot.
        /// </summary>
        [DispId(1005)]
        int X { get; }

        [DispId(1006)]
        int Y { get; }

        [DispId(1020)]
        int ClientX { get; }

        [DispId(1021)]
        int ClientY { get; }

        [DispId(1022)]
        int OffsetX { get; }

        [DispId(1023)]
        int OffsetY { get; }

        [DispId(1024)]
        int ScreenX { get; }

        [DispId(1025)]
        int ScreenY { get; }

        [DispId(1026)]
        object SrcFilter { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
