/*
 * Indexes the collection returned by IHTMLStyleSheet.Rules: Length gives the count, and GetItem is
 * bound to the default DispId 0 and returns each entry typed as IHTMLStyleSheetRule.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f2e5-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLStyleSheetRulesCollection
	{
		[DispId(1001)]
		int Length { get; }

		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IHTMLStyleSheetRule GetItem([In] int index);
	}
}
