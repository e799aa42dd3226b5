/*
 * Declares the managed view of a native HTML element so .NET code can read and change its
 * attributes, text, markup, layout offsets and event handler values through COM interop. The
 * interface has no managed implementation. A runtime-callable wrapper around a native element is
 * cast to it, and each call is forwarded to the matching native slot. Strings cross as BSTR,
 * object values as VARIANT and flags as VARIANT_BOOL, so each member's marshaling must agree with
 * the native signature. Members that return elements, such as ParentElement and OffsetParent,
 * yield further wrappers of this same interface, which lets callers walk the element tree.
 */
namespace Norsavex.Runtime.InteropServices.ComTypes {

using System;
using System.Runtime.InteropServices;


    /// <summary>
    /// A cast to this interface issues a QueryInterface with this GUID, and the cast throws
    /// InvalidCastException if the native object does not answer it. Because the interface is dual
    /// and bound early, calls go through vtable slots in declaration order, and each property
    /// accessor takes its own slot. Inserting, removing or reordering any member shifts every later
    /// slot and misroutes calls. The DispIds matter only to late-bound IDispatch callers.
    /// </summary>
    [Guid("3050f1ff-98b5-11cf-bb82-00aa00bdce0b")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComImport()]
public interface IHTMLElement {

		/// <summary>
		/// The value travels as a VARIANT, so strings, numbers and objects are all accepted and the
		/// native element does the conversion. Omitting lFlags sends 1, whereas GetAttribute
		/// defaults to 0.
		/// </summary>
		[DispId(-2147417611)]
		void SetAttribute([In, MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In, MarshalAs(UnmanagedType.Struct)] object attributeValue, [In] int lFlags = 1);

		
		/// <summary>
		/// The attribute comes back as a VARIANT converted to a managed object, so callers must
		/// check its runtime type before using it.
		/// </summary>
		[DispId(-2147417610)]
		[return:  MarshalAs(UnmanagedType.Struct)]
		object GetAttribute([In, MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);

		
		/// <summary>
		/// The native VARIANT_BOOL result is converted to a managed bool, and lFlags defaults to 1
		/// as it does in SetAttribute.
		/// </summary>
		[DispId(-2147417609)]
		[return:  MarshalAs(UnmanagedType.VariantBool)]
		bool RemoveAttribute([In, MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 1);

		
		/// <summary>
		/// Both accessors share one DispId, and late-bound callers tell get from put by the
		/// dispatch flag. FBindable is type metadata only and does not change how the BSTR is
		/// marshaled.
		/// </summary>
		string ClassName {
			[DispId(-2147417111)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417111)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		string Id {
			[DispId(-2147417110)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417110)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		/// <summary>
		/// This property is read-only and has a single slot, so adding a setter here would shift
		/// every later member.
		/// </summary>
		string TagName {
			[DispId(-2147417108)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
		}

		
		/// <summary>
		/// A null interface pointer from the native side arrives as null, so a loop climbing
		/// through ParentElement must stop on null.
		/// </summary>
		IHTMLElement ParentElement {
			[DispId(-2147418104)]
			[return:  MarshalAs(UnmanagedType.Interface)]
			get;
		}

		
		/// <summary>
		/// FNonBrowsable only hides this member from property browsers and has no effect on the
		/// call or its result.
		/// </summary>
		IHTMLStyle Style {
			[DispId(-2147418038)]
			[TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)]
			[return:  MarshalAs(UnmanagedType.Interface)]
			get;
		}

		
		/// <summary>
		/// Every On* property in this interface follows this pattern: a VARIANT-typed get and set
		/// pair sharing one DispId, with FBindable and FDisplayBind flags that describe the member
		/// to tools without changing marshaling. The getter returns whatever value the native
		/// element currently holds.
		/// </summary>
		object OnHelp {
			[DispId(-2147412099)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412099)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnClick {
			[DispId(-2147412104)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412104)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnDblClick {
			[DispId(-2147412103)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412103)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnKeyDown {
			[DispId(-2147412107)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412107)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnKeyUp {
			[DispId(-2147412106)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412106)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnKeyPress {
			[DispId(-2147412105)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412105)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnMouseOut {
			[DispId(-2147412111)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412111)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnMouseOver {
			[DispId(-2147412112)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412112)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnMouseMove {
			[DispId(-2147412108)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412108)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnMouseDown {
			[DispId(-2147412110)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412110)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnMouseUp {
			[DispId(-2147412109)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412109)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		/// <summary>
		/// Document comes back as a bare IDispatch object rather than a typed interface, so callers
		/// must cast it or use late binding. That cast performs a QueryInterface, which can fail.
		/// </summary>
		object Document {
			[DispId(-2147417094)]
			[return:  MarshalAs(UnmanagedType.IDispatch)]
			get;
		}

		
		/// <summary>
		/// Title carries the same binding flags as the event properties but marshals as a BSTR
		/// string.
		/// </summary>
		string Title {
			[DispId(-2147418043)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147418043)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		string Language {
			[DispId(-2147413012)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147413012)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		object OnSelectStart {
			[DispId(-2147412075)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412075)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		/// <summary>
		/// The Optional attribute lets callers leave out varargStart. The argument still travels as
		/// a VARIANT, and the native element decides how to treat it.
		/// </summary>
		[DispId(-2147417093)]
		void ScrollIntoView([In, MarshalAs(UnmanagedType.Struct), Optional] object varargStart);

		
		/// <summary>
		/// pChild is passed as a COM interface pointer, and the VARIANT_BOOL reply is converted to
		/// a managed bool.
		/// </summary>
		[DispId(-2147417092)]
		[return:  MarshalAs(UnmanagedType.VariantBool)]
		bool Contains([In, MarshalAs(UnmanagedType.Interface)] IHTMLElement pChild);

		
		int SourceIndex {
			[DispId(-2147417088)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable)]
			get;
		}

		
		/// <summary>
		/// RecordNumber is get-only and returns a VARIANT, so the managed type of the result
		/// depends on what the native side supplies.
		/// </summary>
		object RecordNumber {
			[DispId(-2147417087)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
		}

		
		/// <summary>
		/// Lang marshals like Title but has no TypeLibFunc flags.
		/// </summary>
		string Lang {
			[DispId(-2147413103)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147413103)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		/// <summary>
		/// The four offset properties are read-only 32-bit integers, which need no MarshalAs. Each
		/// occupies one slot, in the order left, top, width, height.
		/// </summary>
		int OffsetLeft {
			[DispId(-2147417104)]
			get;
		}

		
		int OffsetTop {
			[DispId(-2147417103)]
			get;
		}

		
		int OffsetWidth {
			[DispId(-2147417102)]
			get;
		}

		
		int OffsetHeight {
			[DispId(-2147417101)]
			get;
		}

		
		/// <summary>
		/// Like ParentElement, this can come back null and must be checked before use.
		/// </summary>
		IHTMLElement OffsetParent {
			[DispId(-2147417100)]
			[return:  MarshalAs(UnmanagedType.Interface)]
			get;
		}

		
		/// <summary>
		/// Setting InnerHTML or OuterHTML sends the whole string in one call for the native element
		/// to parse. A failing HRESULT from the setter is raised as an exception on the managed
		/// side.
		/// </summary>
		string InnerHTML {
			[DispId(-2147417086)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417086)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		string InnerText {
			[DispId(-2147417085)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417085)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		string OuterHTML {
			[DispId(-2147417084)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417084)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		string OuterText {
			[DispId(-2147417083)]
			[return:  MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(-2147417083)]
			[param:  MarshalAs(UnmanagedType.BStr)]
			set;
		}

		
		/// <summary>
		/// where is passed through unchanged as a BSTR. The managed side does no checking, so an
		/// unsupported position shows up only as a failed HRESULT, raised as an exception.
		/// </summary>
		[DispId(-2147417082)]
		void InsertAdjacentHTML([In, MarshalAs(UnmanagedType.BStr)] string where, [In, MarshalAs(UnmanagedType.BStr)] string html);

		
		[DispId(-2147417081)]
		void InsertAdjacentText([In, MarshalAs(UnmanagedType.BStr)] string where, [In, MarshalAs(UnmanagedType.BStr)] string text);

		
		IHTMLElement ParentTextEdit {
			[DispId(-2147417080)]
			[return:  MarshalAs(UnmanagedType.Interface)]
			get;
		}

		
		/// <summary>
		/// The VARIANT_BOOL is converted to a managed bool.
		/// </summary>
		bool IsTextEdit {
			[DispId(-2147417078)]
			[return:  MarshalAs(UnmanagedType.VariantBool)]
			get;
		}

		
		/// <summary>
		/// Click comes after IsTextEdit even though its DispId lies between ParentTextEdit and
		/// IsTextEdit. Vtable slots follow declaration order, not DispId, so this order must stay
		/// as it is.
		/// </summary>
		[DispId(-2147417079)]
		void Click();

		
		IHTMLFiltersCollection Filters {
			[DispId(-2147417077)]
			[return:  MarshalAs(UnmanagedType.Interface)]
			get;
		}

		
		object OnDragStart {
			[DispId(-2147412077)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412077)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		/// <summary>
		/// This ToString is a COM method with its own slot. Calling it through an IHTMLElement
		/// reference reaches the native member and returns its BSTR, not the text from
		/// System.Object.
		/// </summary>
		[DispId(-2147417076)]
		[return:  MarshalAs(UnmanagedType.BStr)]
		string ToString();

		
		/// <summary>
		/// The data-binding event properties from here to OnFilterChange keep the same VARIANT get
		/// and set layout, and their slot order is as fixed as the others.
		/// </summary>
		object OnBeforeUpdate {
			[DispId(-2147412091)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412091)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnAfterUpdate {
			[DispId(-2147412090)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412090)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnErrorUpdate {
			[DispId(-2147412074)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412074)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnRowExit {
			[DispId(-2147412094)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412094)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnRowEnter {
			[DispId(-2147412093)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412093)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnDataSetChanged {
			[DispId(-2147412072)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412072)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnDataAvailable {
			[DispId(-2147412071)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412071)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnDataSetComplete {
			[DispId(-2147412070)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412070)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		object OnFilterChange {
			[DispId(-2147412069)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[return:  MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(-2147412069)]
			[TypeLibFunc(TypeLibFuncFlags.FBindable | TypeLibFuncFlags.FDisplayBind)]
			[param:  MarshalAs(UnmanagedType.Struct)]
			set;
		}

		
		/// <summary>
		/// Children and All return untyped IDispatch collections, so callers must cast them or use
		/// late binding to index or enumerate them.
		/// </summary>
		object Children {
			[DispId(-2147417075)]
			[return:  MarshalAs(UnmanagedType.IDispatch)]
			get;
		}

		
		object All {
			[DispId(-2147417074)]
			[return:  MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}

}
