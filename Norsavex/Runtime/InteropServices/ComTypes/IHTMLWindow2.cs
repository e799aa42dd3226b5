/*
 * Declares a dual COM interface for driving a browser window object from managed code: reaching
 * its frames, location, history, navigator, screen and document, showing dialogs, scheduling
 * script timers, running script, moving, resizing and scrolling, and attaching event handlers.
 * Casting a runtime-callable wrapper to this type queries the native object for the interface's
 * GUID. Each call then goes through the vtable, or through IDispatch using the member's DispId
 * when late bound. The MarshalAs attributes map strings to BSTRs, loosely typed values to VARIANTs
 * and booleans to VARIANT_BOOLs.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Because the interface is ComImport and dual, early-bound calls use vtable slots assigned in
    /// declaration order, and each property accessor takes its own slot, so reordering, inserting
    /// or removing members breaks every call after the change.
    /// </summary>
    [ComImport]
    [Guid("332C4427-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLWindow2
    {
        /// <summary>
        /// The index goes in as a VARIANT by reference and the result comes back as a VARIANT, so
        /// callers receive a boxed value of whatever type the window returns and must check it
        /// before casting.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetItem([MarshalAs(UnmanagedType.Struct), In] ref object pvarIndex);

        int Length { [DispId(1001)] get; }

        IHTMLFramesCollection2 Frames { [DispId(1100)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The getter and setter share one DispId and occupy adjacent vtable slots, getter first,
        /// as every read-write property below does.
        /// </summary>
        string DefaultStatus { [DispId(1101)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1101)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        string Status { [DispId(1102)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1102)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// The returned integer timer id is the only link to ClearTimeout, so keep it. The language
        /// parameter is an [Optional] object, so omitting it in C# passes Type.Missing, not null.
        /// </summary>
        [DispId(1172)]
        int SetTimeout([MarshalAs(UnmanagedType.BStr), In] string expression, [In] int msec, [Optional, MarshalAs(UnmanagedType.Struct), In] object language);

        [DispId(1104)]
        void ClearTimeout([In] int timerId);

        /// <summary>
        /// C# default values here and on the other dialog methods are compiled into each caller, so
        /// a changed default only takes effect once callers are recompiled.
        /// </summary>
        [DispId(1105)]
        void Alert([MarshalAs(UnmanagedType.BStr), In] string message = "");

        [DispId(1110)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool Confirm([MarshalAs(UnmanagedType.BStr), In] string message = "");

        /// <summary>
        /// Omitting defstr sends the literal string shown. The reply is an untyped VARIANT, so test
        /// its type before casting.
        /// </summary>
        [DispId(1111)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Prompt([MarshalAs(UnmanagedType.BStr), In] string message = "", [MarshalAs(UnmanagedType.BStr), In] string defstr = "undefined");

        IHTMLImageElementFactory Image { [DispId(1125)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        IHTMLLocation Location { [DispId(14)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        IOmHistory History { [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(3)]
        void Close();

        /// <summary>
        /// Opener travels as a VARIANT in both directions, so it is read and written as a plain
        /// object.
        /// </summary>
        object Opener { [DispId(4)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(4)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        IOmNavigator Navigator { [DispId(5)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        string Name { [DispId(11)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(11)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        IHTMLWindow2 Parent { [DispId(12)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLWindow2 Open([MarshalAs(UnmanagedType.BStr), In] string url = "", [MarshalAs(UnmanagedType.BStr), In] string name = "", [MarshalAs(UnmanagedType.BStr), In] string features = "", [MarshalAs(UnmanagedType.VariantBool), In] bool replace = false);

        IHTMLWindow2 Self { [DispId(20)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        IHTMLWindow2 Top { [DispId(21)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Unlike Self and Top, this getter has no MarshalAs attribute and relies on the default
        /// interface marshalling for its return value.
        /// </summary>
        IHTMLWindow2 Window { [DispId(22)] get; }

        [DispId(25)]
        void Navigate([MarshalAs(UnmanagedType.BStr), In] string url);

        /// <summary>
        /// Each handler property stores a VARIANT under its own DispId, and reading it returns the
        /// stored value boxed as object.
        /// </summary>
        object OnFocus { [DispId(-2147412098), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412098), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnBlur { [DispId(-2147412097), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412097), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnLoad { [DispId(-2147412080), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412080), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnBeforeUnload { [DispId(-2147412073), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412073), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnUnload { [DispId(-2147412079), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412079), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnHelp { [DispId(-2147412099), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412099), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnError { [DispId(-2147412083), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412083), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnResize { [DispId(-2147412076), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412076), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        object OnScroll { [DispId(-2147412081), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412081), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        IHTMLDocument2 Document { [DispId(1151), TypeLibFunc(TypeLibFuncFlags.FSource)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1152)]
        IHTMLEventObj Event { [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The framework's EnumeratorToEnumVariantMarshaler wraps the native enumerator as an
        /// IEnumerator, so managed code can iterate the window's items. The marshaler's assembly is
        /// named with a pinned version, so it has to resolve at runtime.
        /// </summary>
        [DispId(1153), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();

        /// <summary>
        /// Leaving out either trailing VARIANT argument passes Type.Missing, and the dialog's
        /// result comes back untyped.
        /// </summary>
        [DispId(1154)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ShowModalDialog([MarshalAs(UnmanagedType.BStr), In] string dialog, [Optional, MarshalAs(UnmanagedType.Struct), In] object varArgIn, [Optional, MarshalAs(UnmanagedType.Struct), In] object varOptions);

        [DispId(1155)]
        void ShowHelp([MarshalAs(UnmanagedType.BStr), In] string helpUrl, [Optional, MarshalAs(UnmanagedType.Struct), In] object helpArg, [MarshalAs(UnmanagedType.BStr), In] string features = "");

        [DispId(1156)]
        IHTMLScreen Screen { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1157)]
        IHTMLOptionElementFactory Option { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1158)]
        void Focus();

        bool Closed { [DispId(23)] [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(1159)]
        void Blur();

        [DispId(1160)]
        void Scroll([In] int x, [In] int y);

        IOmNavigator ClientInformation { [DispId(1161)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1173)]
        int SetInterval([MarshalAs(UnmanagedType.BStr), In] string expression, [In] int msec, [Optional, MarshalAs(UnmanagedType.Struct), In] object language);

        [DispId(1163)]
        void ClearInterval([In] int timerId);

        object OffscreenBuffering { [DispId(1164)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1164)] [param: MarshalAs(UnmanagedType.Struct)] set; }

        [DispId(1165)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ExecScript([MarshalAs(UnmanagedType.BStr), In] string code, [MarshalAs(UnmanagedType.BStr), In] string language = "JScript");

        /// <summary>
        /// Calls made through an IHTMLWindow2 reference bind to this COM member and return the
        /// window's BSTR instead of the wrapper's Object.ToString.
        /// </summary>
        [DispId(1166)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToString();

        [DispId(1167)]
        void ScrollBy([In] int x, [In] int y);

        [DispId(1168)]
        void ScrollTo([In] int x, [In] int y);

        [DispId(6)]
        void MoveTo([In] int x, [In] int y);

        [DispId(7)]
        void MoveBy([In] int x, [In] int y);

        /// <summary>
        /// The DispIds of ResizeTo and ResizeBy run opposite to their declaration order. This only
        /// affects late binding, because vtable slots follow the declarations.
        /// </summary>
        [DispId(9)]
        void ResizeTo([In] int x, [In] int y);

        [DispId(8)]
        void ResizeBy([In] int x, [In] int y);

        /// <summary>
        /// Marshalled as IDispatch and exposed as object, so its members are reachable only through
        /// late binding such as dynamic or reflection.
        /// </summary>
        object External { [DispId(1169)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
