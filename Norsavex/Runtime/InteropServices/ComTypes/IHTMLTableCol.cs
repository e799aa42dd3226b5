/*
 * Describes a table column: Span is an int, Width is a VARIANT, and both alignments are BSTRs. The
 * interface is flagged for OLE Automation, so only automation-compatible types cross it.
 * VerticalAlign uses the same DispId as VAlign on the other table interfaces.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [Guid("3050f23a-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLTableCol
	{
		[DispId(1001)]
		int Span { get; set; }

		[DispId(-2147418107)]
		object Width { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[DispId(-2147418040)]
		string Align { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147413081)]
		string VerticalAlign { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
	}
}
