/*
 * Reads and sets a table caption's horizontal and vertical alignment as BSTR strings; the Align
 * and VAlign DispIds match those on the cell, row and section interfaces.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f2eb-98b5-11cf-bb82-00aa00bdce0b")]
public interface IHTMLTableCaption
	{
		[DispId(-2147418040)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413081)]
		string VAlign { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
	}
}
