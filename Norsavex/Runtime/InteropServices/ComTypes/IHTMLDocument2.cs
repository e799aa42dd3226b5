/*
 * Declares the managed view of a dual COM interface for an HTML document, so .NET code can read
 * and drive a document object that lives on the COM side. Each call goes through the
 * runtime-callable wrapper, which converts arguments according to the MarshalAs attributes:
 * strings become BSTR, bools become VARIANT_BOOL, and object becomes VARIANT or IDispatch. The
 * call then goes to the native slot that this declaration fixes. Because the interface is dual,
 * the member order sets the vtable layout, while the DispId values serve late-bound callers. No
 * state is held on the managed side, so every property read queries the COM object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using Missing = System.Reflection.Missing;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Because of ComImport and Guid, the runtime never implements this interface; it reaches a COM
    /// object through it by querying for this IID, so the GUID must match exactly or the cast
    /// throws InvalidCastException. CoClass lets C# code write new IHTMLDocument2(), which creates
    /// an HTMLDocument. The native vtable follows the IDispatch methods slot for slot in
    /// declaration order, so inserting, removing or reordering any member shifts every later slot
    /// and calls the wrong native method.
    /// </summary>
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsDual), CoClass(typeof(HTMLDocument))]
    public interface IHTMLDocument2
    {
        // Properties
        object Script { [DispId(1001), TypeLibFunc(TypeLibFuncFlags.FNonBrowsable | TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        /// <summary>
        /// The collection comes back as a raw interface pointer, which the runtime wraps as
        /// IHTMLElementCollection; a null pointer from COM surfaces as null.
        /// </summary>
        IHTMLElementCollection All { [DispId(1003)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElement Body { [DispId(1004)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElement ActiveElement { [DispId(1005)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Images has DispId 1011 but sits before Applets (1008). Slots follow declaration order,
        /// not DispId, so never sort these members by number.
        /// </summary>
        IHTMLElementCollection Images { [DispId(1011)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Applets { [DispId(1008)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Links { [DispId(1009)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Forms { [DispId(1010)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Anchors { [DispId(1007)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The getter and setter share DispId 1012 but take two consecutive vtable slots. The value
        /// crosses as a BSTR, and a null string is sent as a null BSTR.
        /// </summary>
        string Title { [DispId(1012)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1012)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        IHTMLElementCollection Scripts { [DispId(1013)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// DesignMode is typed as a string, not a bool. FHidden only hides it from type-library
        /// browsers and does not change how the call is made.
        /// </summary>
        string DesignMode { [DispId(1014), TypeLibFunc(TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1014), TypeLibFunc(TypeLibFuncFlags.FHidden)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        IHTMLSelectionObject Selection { [DispId(1017)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// FBindable marks ReadyState in the type library as a property that raises change
        /// notifications; the value itself is a plain BSTR read.
        /// </summary>
        string ReadyState { [DispId(1018), TypeLibFunc(TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        IHTMLFramesCollection2 Frames { [DispId(1019)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Embeds { [DispId(1015)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLElementCollection Plugins { [DispId(1021)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The colour properties are typed object and marshaled as VARIANT, so the managed value's
        /// type picks the VARIANT type: a string becomes VT_BSTR and an int becomes VT_I4. A read
        /// returns whatever VARIANT the document supplies, so check the runtime type before
        /// casting.
        /// </summary>
        object AlinkColor { [DispId(1022)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1022)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object BgColor { [DispId(-501)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-501)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object FgColor { [DispId(-2147413110)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147413110)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object LinkColor { [DispId(1024)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1024)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object VLinkColor { [DispId(1023)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1023)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        string Referrer { [DispId(1027)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        IHTMLLocation Location { [DispId(1026)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        string LastModified { [DispId(1028)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Unlike Referrer and LastModified, Url has a setter, so assigning it sends a new BSTR
        /// value to the document.
        /// </summary>
        string Url { [DispId(1025)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1025)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string Domain { [DispId(1029)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1029)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string Cookie { [DispId(1030)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1030)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Expando crosses as a 16-bit VARIANT_BOOL, in which true is -1, and is converted to and
        /// from the managed bool by the marshaler.
        /// </summary>
        bool Expando { [DispId(1031), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(1031), TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FHidden)] [param: MarshalAs(UnmanagedType.VariantBool)] set; }
        string Charset { [DispId(1032), TypeLibFunc(TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1032), TypeLibFunc(TypeLibFuncFlags.FHidden)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string DefaultCharset { [DispId(1033)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1033)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        string MimeType { [DispId(1041)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The file properties return strings, not numbers or DateTime, so callers must parse
        /// FileSize and the dates themselves.
        /// </summary>
        string FileSize { [DispId(1042)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileCreatedDate { [DispId(1043)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileModifiedDate { [DispId(1044)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FileUpdatedDate { [DispId(1045)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Security { [DispId(1046)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Protocol { [DispId(1047)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        string NameProp { [DispId(1048)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        // Methods
        [DispId(1054)]
        void Write([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] params object[] psarray);
        /// <summary>
        /// Write (the method above) and WriteLn pack their params arguments into one SAFEARRAY of
        /// VARIANT. For example, Write("a", 1) sends a two-element array holding VT_BSTR "a" and
        /// VT_I4 1. [In] means the array is never copied back.
        /// </summary>
        [DispId(1055)]
        void WriteLn([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] params object[] psarray);
        /// <summary>
        /// Every parameter is Optional with a DefaultParameterValue, so a bare Open() call sends
        /// "text/html" as the first argument and an empty VARIANT for each of the other three. The
        /// result is an IDispatch pointer, usable only by late binding or by casting to an
        /// interface the object supports.
        /// </summary>
        [DispId(1056)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Open([In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("text/html")] string url, [In, Optional, MarshalAs(UnmanagedType.Struct), DefaultParameterValue(null)] object name, [In, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct), Optional] object features, [In, Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] object replace);
        /// <summary>
        /// Close takes no arguments; any COM failure HRESULT surfaces as an exception from the
        /// wrapper.
        /// </summary>
        [DispId(1057)]
        void Close();
        [DispId(1058)]
        void Clear();
        /// <summary>
        /// Each QueryCommand method sends the command identifier as a BSTR and, except
        /// QueryCommandText and QueryCommandValue, gets back a VARIANT_BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [DispId(1059)]
        bool QueryCommandSupported([In, MarshalAs(UnmanagedType.BStr)] string cmdId);
        [DispId(1060)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool QueryCommandEnabled([MarshalAs(UnmanagedType.BStr), In] string cmdId);
        [DispId(1061)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool QueryCommandState([MarshalAs(UnmanagedType.BStr), In] string cmdId);
        [DispId(1062)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool QueryCommandIndeterm([In, MarshalAs(UnmanagedType.BStr)] string cmdId);
        /// <summary>
        /// A null BSTR returned from COM comes back as a null string, so test for null before using
        /// the text.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1063)]
        string QueryCommandText([MarshalAs(UnmanagedType.BStr), In] string cmdId);
        /// <summary>
        /// The VARIANT result is boxed into object, and its runtime type depends on the command
        /// queried.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(1064)]
        object QueryCommandValue([In, MarshalAs(UnmanagedType.BStr)] string cmdId);
        /// <summary>
        /// Leaving out the optional arguments means ExecCommand("Bold") sends ("Bold", false, empty
        /// VARIANT). The bool that comes back is the COM method's own result, not a success check
        /// made by the marshaler.
        /// </summary>
        [DispId(1065)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool ExecCommand([In, MarshalAs(UnmanagedType.BStr)] string cmdId, [In, Optional, MarshalAs(UnmanagedType.VariantBool), DefaultParameterValue(false)] bool showUI, [In, MarshalAs(UnmanagedType.Struct), Optional, DefaultParameterValue(null)] object value);
        [DispId(1066)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool ExecCommandShowHelp([MarshalAs(UnmanagedType.BStr), In] string cmdId);
        /// <summary>
        /// The tag name crosses as a BSTR, and the new element comes back wrapped as IHTMLElement.
        /// </summary>
        [DispId(1067)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLElement CreateElement([MarshalAs(UnmanagedType.BStr), In] string eTag);
        /// <summary>
        /// Every event-handler property carries its value as a VARIANT, so a handler object or null
        /// can be passed through. FDisplayBind and FBindable are type-library metadata only and do
        /// not affect calls.
        /// </summary>
        object OnHelp { [DispId(-2147412099), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412099), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnClick { [DispId(-2147412104), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412104), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnDblClick { [DispId(-2147412103), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412103), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// Here set is declared before get, and that accessor order is part of the slot layout, so
        /// keep each property's accessors exactly as written.
        /// </summary>
        object OnKeyUp { [DispId(-2147412106), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412106), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnKeyDown { [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable), DispId(-2147412107)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412107), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnKeyPress { [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable), DispId(-2147412105)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412105), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnMouseUp { [DispId(-2147412109), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412109), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnMouseDown { [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable), DispId(-2147412110)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412110), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnMouseMove { [DispId(-2147412108), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412108), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnMouseOut { [DispId(-2147412111), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412111), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnMouseOver { [DispId(-2147412112), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412112), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnReadyStateChange { [DispId(-2147412087), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412087), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnAfterUpdate { [DispId(-2147412090), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412090), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnRowExit { [DispId(-2147412094), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412094), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnRowEnter { [DispId(-2147412093), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412093), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        object OnDragStart { [DispId(-2147412077), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412077), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnSelectStart { [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable), DispId(-2147412075)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable), DispId(-2147412075)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// The x and y coordinates are passed as two 32-bit ints. A null interface pointer from
        /// COM, when no element is found, comes back as null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1068)]
        IHTMLElement ElementFromPoint([In] int x, [In] int y);
        /// <summary>
        /// The DispId here sits on the property rather than on its accessor. The getter still takes
        /// the next vtable slot after ElementFromPoint.
        /// </summary>
        [DispId(1034)]
        IHTMLWindow2 ParentWindow { [return: MarshalAs(UnmanagedType.Interface)] get; }
        IHTMLStyleSheetsCollection StyleSheets { [DispId(1069)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        object OnBeforeUpdate { [DispId(-2147412091), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; [DispId(-2147412091), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        object OnErrorUpdate { [DispId(-2147412074), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(-2147412074), TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// ToString is redeclared as an interface member with its own slot, so calling ToString
        /// through an IHTMLDocument2 reference reaches this COM method. Calling it through an
        /// object reference uses the wrapper's own object.ToString.
        /// </summary>
        [DispId(1070)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToString();
        /// <summary>
        /// With both optional arguments left out, CreateStyleSheet() sends an empty BSTR href and
        /// an lIndex of -1, and the new sheet comes back as IHTMLStyleSheet.
        /// </summary>
        [DispId(1071)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLStyleSheet CreateStyleSheet([In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string bstrHref, [In, Optional, DefaultParameterValue((int)(-1))] int lIndex);
    }
}
