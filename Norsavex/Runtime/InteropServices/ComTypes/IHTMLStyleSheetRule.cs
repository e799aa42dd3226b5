/*
 * Exposes one style sheet rule: the selector text is read and written as a BSTR, Style returns an
 * IHTMLRuleStyle interface pointer, and ReadOnly reports a VARIANT_BOOL flag.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f357-98b5-11cf-bb82-00aa00bdce0b")]
public interface IHTMLStyleSheetRule
	{
		[DispId(1001)]
		string SelectorText { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(-2147418038)]
		IHTMLRuleStyle Style { [TypeLibFunc(TypeLibFuncFlags.FNonBrowsable)][return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1002)]
		bool ReadOnly { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
	}
}
