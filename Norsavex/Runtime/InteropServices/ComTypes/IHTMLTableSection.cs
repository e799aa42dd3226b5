/*
 * Represents a table section of the type returned by IHTMLTable.THead and TFoot. It carries BSTR
 * alignment, a VARIANT BgColor and its own Rows collection. InsertRow and DeleteRow share the -1
 * default and untyped IDispatch result of the table-level versions.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f23b-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLTableSection
	{
		[DispId(-2147418040)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413081)]
		string VAlign { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-501)]
		object BgColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(1000)]
		IHTMLElementCollection Rows { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1001)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object InsertRow([In] int index = -1);

		[DispId(1002)]
		void DeleteRow([In] int index = -1);
	}
}
