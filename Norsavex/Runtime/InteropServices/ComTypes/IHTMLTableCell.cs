/*
 * Reads and sets the layout of one table cell. Spans and position are plain ints, alignment and
 * background are BSTRs, and NoWrap is a VARIANT_BOOL. Colors and size are VARIANTs that the caller
 * must type-check. Several DispIds are shared with the row, section and table interfaces, so the
 * same late-bound call by id reaches the same-named property on each.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f23d-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLTableCell
	{
		[DispId(2001)]
		int RowSpan { get; set; }

		[DispId(2002)]
		int ColSpan { get; set; }

		[DispId(-2147418040)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413081)]
		string VAlign { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// BgColor and the three border colors return boxed VARIANT values; check their runtime
		/// type before casting, because the property type alone does not fix it.
		/// </summary>
		[DispId(-501)]
		object BgColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413107)]
		bool NoWrap { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }

		[DispId(-2147413111)]
		string Background { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413084)]
		object BorderColor { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413083)]
		object BorderColorLight { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147413082)]
		object BorderColorDark { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147418107)]
		object Width { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147418106)]
		object Height { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		/// <summary>
		/// CellIndex has a getter only, so a cell's position can be read here but not set.
		/// </summary>
		[DispId(2003)]
		int CellIndex { get; }
	}
}
