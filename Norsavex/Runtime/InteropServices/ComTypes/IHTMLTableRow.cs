/*
 * Works on one table row. It holds alignment strings and VARIANT colors, two read-only position
 * indexes and the Cells element collection. InsertCell and DeleteCell add or remove cells by int
 * position.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f23c-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLTableRow
	{
		[DispId(-2147418040)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413081)]
		string VAlign { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-501)]
		object BgColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413084)]
		object BorderColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413083)]
		object BorderColorLight { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413082)]
		object BorderColorDark { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		/// <summary>
		/// RowIndex and SectionRowIndex have separate DispIds and no setters, so both positions can
		/// only be read.
		/// </summary>
		[DispId(1000)]
		int RowIndex { get; }

		[DispId(1001)]
		int SectionRowIndex { get; }

		[DispId(1002)]
		IHTMLElementCollection Cells { [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// InsertCell hands back an untyped IDispatch object that the caller must cast before using
		/// typed members; the -1 default is filled in at the call site.
		/// </summary>
		[DispId(1003)]
		[return: MarshalAs(UnmanagedType.IDispatch) ]
		object InsertCell([In] int index = -1);

		[DispId(1004)]
		void DeleteCell([In] int index = -1);
	}
}
