/*
 * Drives a whole table over a dual COM interface. Flags and sizes that hold mixed values travel as
 * VARIANTs, and text attributes travel as BSTRs. Rows and bodies come back as element collections,
 * and head, foot and caption come back as typed section and caption interfaces. Structural edits
 * such as creating or deleting parts and inserting or deleting rows go through methods whose
 * results are untyped IDispatch objects.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f21e-98b5-11cf-bb82-00aa00bdce0b")]
public interface IHTMLTable
	{
		[DispId(1001)]
		int Cols { get; set; }

		/// <summary>
		/// Border, CellSpacing, CellPadding, the colors, Width and Height are VARIANTs, so the
		/// getters return boxed values whose runtime type the caller must check before casting.
		/// </summary>
		[DispId(1002)]
		object Border { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		/// <summary>
		/// Frame is declared before Rules even though its DispId is higher; the vtable follows
		/// declaration order, so this order must stay as it is.
		/// </summary>
		[DispId(1004)]
		string Frame { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1003)]
		string Rules { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1005)]
		object CellSpacing { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(1006)]
		object CellPadding { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413111)]
		string Background { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-501)]
		object BgColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413084)]
		object BorderColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413083)]
		object BorderColorLight { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413082)]
		object BorderColorDark { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147418039)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1015)]
		void Refresh();

		[DispId(1016)]
		IHTMLElementCollection Rows { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(-2147418107)]
		object Width { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147418106)]
		object Height { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(1017)]
		int DataPageSize { get; set; }

		[DispId(1018)]
		void NextPage();

		[DispId(1019)]
		void PreviousPage();

		[DispId(1020)]
		IHTMLTableSection THead { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1021)]
		IHTMLTableSection TFoot { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1024)]
		IHTMLElementCollection TBodies { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1025)]
		IHTMLTableCaption Caption { [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// CreateTHead and CreateTFoot return a plain IDispatch object rather than
		/// IHTMLTableSection, so the caller has to cast the result itself.
		/// </summary>
		[DispId(1026)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CreateTHead();

		[DispId(1027)]
		void DeleteTHead();

		[DispId(1028)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CreateTFoot();

		[DispId(1029)]
		void DeleteTFoot();

		[DispId(1030)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IHTMLTableCaption CreateCaption();

		[DispId(1031)]
		void DeleteCaption();

		/// <summary>
		/// The index default of -1 is supplied at the call site; InsertRow's result is an untyped
		/// IDispatch object, and DeleteRow takes the same int position.
		/// </summary>
		[DispId(1032)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object InsertRow([In] int index = -1);

		[DispId(1033)]
		void DeleteRow([In] int index = -1);

		[DispId(-2147412996)]
		string ReadyState { [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// OnReadyStateChange is read and written as a VARIANT rather than a delegate, so .NET
		/// event syntax cannot be used with it.
		/// </summary>
		[DispId(-2147412087)]
		object OnReadyStateChange { [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)][return: MarshalAs(UnmanagedType.Struct)] get; [TypeLibFunc(TypeLibFuncFlags.FDisplayBind | TypeLibFuncFlags.FBindable)][param: MarshalAs(UnmanagedType.Struct)] set; }
	}
}
