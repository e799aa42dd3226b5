/*
 * Declares a COM import of a dual HTML element interface, so managed code can call a native
 * element object through a runtime callable wrapper. Each member carries a DispId for late-bound
 * IDispatch calls. Early-bound calls go through the vtable, so members must stay in the native
 * layout's order; moving, adding or removing one shifts every later slot. MarshalAs attributes fix
 * the native types: BStr for strings, VariantBool for booleans, Struct for VARIANT-typed objects,
 * and Interface, IUnknown or IDispatch for object pointers. No member uses PreserveSig, so a
 * failure HRESULT from the native side surfaces as an exception rather than a return value.
 */
namespace Norsavex.Runtime.InteropServices.ComTypes
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// InterfaceIsDual makes the runtime treat the first seven vtable slots as IUnknown and
    /// IDispatch, so the first member below maps to the slot after them. The Guid must match the
    /// native interface identifier, because casting a wrapper to this type runs a QueryInterface
    /// with it.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("3050f434-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLElement2
    {
        /// <summary>
        /// Get-only, so assigning it from C# does not compile. The marshaler copies the returned
        /// BSTR into a managed string.
        /// </summary>
        [DispId(-2147417073)]
        string ScopeName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// VariantBool sends true as -1 and false as 0. The default of true is written into C# call
        /// sites at compile time, so the native side always receives an explicit value, and
        /// changing the default here only affects recompiled callers.
        /// </summary>
        [DispId(-2147417072)]
        void SetCapture([In, MarshalAs(UnmanagedType.VariantBool)] bool containerCapture = true);
        [DispId(-2147417071)]
        void ReleaseCapture();
        /// <summary>
        /// Event-handler properties like this travel as VARIANTs, so the getter may return null or
        /// any COM object, and the setter passes on whatever object it is given. The TypeLibFunc
        /// flags record type-library metadata and do not change marshaling. The same pattern
        /// repeats for every On* property below.
        /// </summary>
        [DispId(-2147412066)]
        object OnLoseCapture { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// Both coordinates go by value as 32-bit ints. The result comes back as a BSTR and is
        /// converted to a managed string.
        /// </summary>
        [DispId(-2147417070)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ComponentFromPoint([In] int x, [In] int y);
        /// <summary>
        /// Optional without a default value lets a C# caller omit the argument. The compiler then
        /// passes Type.Missing, which is marshaled as a VARIANT flagged as a missing parameter
        /// instead of as null.
        /// </summary>
        [DispId(-2147417069)]
        void DoScroll([In, Optional, MarshalAs(UnmanagedType.Struct)] object component);
        [DispId(-2147412081)]
        object OnScroll { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412063)]
        object OnDrag { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412062)]
        object OnDragEnd { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412061)]
        object OnDragEnter { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412060)]
        object OnDragOver { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412059)]
        object OnDragLeave { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412058)]
        object OnDrop { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412054)]
        object OnBeforeCut { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412057)]
        object OnCut { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412053)]
        object OnBeforeCopy { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412056)]
        object OnCopy { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412052)]
        object OnBeforePaste { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412055)]
        object OnPaste { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// The interface-typed getter returns a runtime callable wrapper around the native style
        /// object. FHidden only marks it as hidden in type-library browsers.
        /// </summary>
        [DispId(-2147417105)]
        IHTMLCurrentStyle CurrentStyle { [TypeLibFunc(TypeLibFuncFlags.FHidden)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(-2147412065)]
        object OnPropertyChange { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147417068)]
        IHTMLRectCollection ClientRects { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(-2147417067)]
        IHTMLRect BoundingClientRect { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// All three strings cross as BSTRs. As with SetCapture, the language default lives in
        /// compiled C# call sites rather than in the native object.
        /// </summary>
        [DispId(-2147417608)]
        void SetExpression([In, MarshalAs(UnmanagedType.BStr)] string propname, [In, MarshalAs(UnmanagedType.BStr)] string expression, [In, MarshalAs(UnmanagedType.BStr)] string language = "");
        /// <summary>
        /// The result is a VARIANT unwrapped into object, so callers must check its runtime type
        /// before casting.
        /// </summary>
        [DispId(-2147417607)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetExpression([In, MarshalAs(UnmanagedType.BStr)] string propname);
        [DispId(-2147417606)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool RemoveExpression([In, MarshalAs(UnmanagedType.BStr)] string propname);
        /// <summary>
        /// The property is 16-bit, so larger ints must be narrowed before assignment. A checked
        /// cast throws, while an unchecked one wraps, for example 40000 becomes 40000 - 65536 =
        /// -25536.
        /// </summary>
        [DispId(-2147418097)]
        short TabIndex { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] set; }
        [DispId(-2147416112)]
        void Focus();
        [DispId(-2147416107)]
        string AccessKey { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(-2147412097)]
        object OnBlur { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412098)]
        object OnFocus { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412076)]
        object OnResize { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147416110)]
        void Blur();
        /// <summary>
        /// The filter is passed as a raw IUnknown pointer, so any COM-marshalable object is
        /// accepted at the marshaling level. RemoveFilter uses the same marshaling.
        /// </summary>
        [DispId(-2147416095)]
        void AddFilter([In, MarshalAs(UnmanagedType.IUnknown)] object filter);
        [DispId(-2147416094)]
        void RemoveFilter([In, MarshalAs(UnmanagedType.IUnknown)] object filter);
        /// <summary>
        /// ClientHeight, ClientWidth, ClientTop and ClientLeft are get-only 32-bit ints; none of
        /// them can be assigned from C#.
        /// </summary>
        [DispId(-2147416093)]
        int ClientHeight { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        [DispId(-2147416092)]
        int ClientWidth { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        [DispId(-2147416091)]
        int ClientTop { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        [DispId(-2147416090)]
        int ClientLeft { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        /// <summary>
        /// The handler is marshaled as IDispatch, so a managed handler must expose an IDispatch
        /// implementation or the call fails during marshaling. The @ prefix only escapes the C#
        /// keyword; the parameter name is event.
        /// </summary>
        [DispId(-2147417605)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool AttachEvent([In, MarshalAs(UnmanagedType.BStr)] string @event, [In, MarshalAs(UnmanagedType.IDispatch)] object disp);
        /// <summary>
        /// Uses the same BSTR and IDispatch marshaling as AttachEvent, but returns no result.
        /// </summary>
        [DispId(-2147417604)]
        void DetachEvent([In, MarshalAs(UnmanagedType.BStr)] string @event, [In, MarshalAs(UnmanagedType.IDispatch)] object disp);
        /// <summary>
        /// Comes back as a VARIANT, so its runtime type is not fixed here; ReadyStateValue further
        /// down exposes a plain int instead.
        /// </summary>
        [DispId(-2147412996)]
        object ReadyState { [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(-2147412087)]
        object OnReadyStateChange { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412050)]
        object OnRowsDelete { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412049)]
        object OnRowsInserted { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412048)]
        object OnCellChange { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(-2147412995)]
        string Dir { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.BStr)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// The result is typed only as object over an IDispatch pointer. Callers need late binding
        /// or a cast to another ComImport interface to use it.
        /// </summary>
        [DispId(-2147417056)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateControlRange();
        [DispId(-2147417055)]
        int ScrollHeight { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        [DispId(-2147417054)]
        int ScrollWidth { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; }
        /// <summary>
        /// Unlike ScrollHeight and ScrollWidth, ScrollTop and ScrollLeft have setters, so these two
        /// can be assigned from managed code.
        /// </summary>
        [DispId(-2147417053)]
        int ScrollTop { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] set; }
        [DispId(-2147417052)]
        int ScrollLeft { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] set; }
        [DispId(-2147417050)]
        void ClearAttributes();
        /// <summary>
        /// The parameter type means only IHTMLElement implementations compile here. A wrapper is
        /// marshaled as the native interface pointer it wraps.
        /// </summary>
        [DispId(-2147417049)]
        void MergeAttributes([In, MarshalAs(UnmanagedType.Interface)] IHTMLElement mergeThis);
        [DispId(-2147412047)]
        object OnContextMenu { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// The position string comes first and the element second. ApplyElement below takes the
        /// same two kinds of argument in the opposite order, so the calls are not interchangeable.
        /// </summary>
        [DispId(-2147417043)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLElement InsertAdjacentElement([In, MarshalAs(UnmanagedType.BStr)] string where, [In, MarshalAs(UnmanagedType.Interface)] IHTMLElement insertedElement);
        [DispId(-2147417047)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLElement ApplyElement([In, MarshalAs(UnmanagedType.Interface)] IHTMLElement apply, [In, MarshalAs(UnmanagedType.BStr)] string where);
        [DispId(-2147417042)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetAdjacentText([In, MarshalAs(UnmanagedType.BStr)] string where);
        [DispId(-2147417041)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReplaceAdjacentText([In, MarshalAs(UnmanagedType.BStr)] string where, [In, MarshalAs(UnmanagedType.BStr)] string newText);
        /// <summary>
        /// The VARIANT_BOOL from the native side is converted to a managed bool.
        /// </summary>
        [DispId(-2147417040)]
        bool CanHaveChildren { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
        /// <summary>
        /// pvarFactory is passed by reference as a pointer to a VARIANT. [In] stops the marshaler
        /// from copying changes back into the caller's variable, and Optional lets C# callers omit
        /// it. The int result has the same type as RemoveBehavior's cookie parameter.
        /// </summary>
        [DispId(-2147417032)]
        int AddBehavior([In, MarshalAs(UnmanagedType.BStr)] string url, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvarFactory);
        [DispId(-2147417031)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool RemoveBehavior([In] int cookie);
        /// <summary>
        /// FNonBrowsable only affects how type-library browsers show the getter. It still returns a
        /// wrapper around a native style object.
        /// </summary>
        [DispId(-2147417048)]
        IHTMLStyle RuntimeStyle { [TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Exposed only as an IDispatch object, so its contents must be reached by late binding or
        /// a further cast.
        /// </summary>
        [DispId(-2147417030)]
        object BehaviorUrns { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        /// <summary>
        /// Declared as string and marshaled as a BSTR both ways, so the value crosses the
        /// boundary as a plain BSTR rather than wrapped in a VARIANT.
        /// </summary>
        [DispId(-2147417029)]
        string TagUrn { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Follows the same VARIANT handler pattern as the other On* properties.
        /// </summary>
        [DispId(-2147412043)]
        object OnBeforeEditFocus { [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)] [param: MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// FRestricted and FHidden are type-library metadata only. The getter still works from
        /// managed code and returns a plain 32-bit int, unlike the VARIANT from ReadyState.
        /// </summary>
        [DispId(-2147417028)]
        int ReadyStateValue { [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)] get; }
        /// <summary>
        /// The return type carries no MarshalAs, so the default for an interface type applies and
        /// it arrives as a wrapped interface pointer. The name argument still crosses as a BSTR.
        /// </summary>
        [DispId(-2147417027)]
        IHTMLElementCollection GetElementsByTagName([In, MarshalAs(UnmanagedType.BStr)] string v);
    }
}
