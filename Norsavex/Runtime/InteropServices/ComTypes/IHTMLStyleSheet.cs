/*
 * Lets .NET code read and edit one style sheet through a dual COM interface. Text crosses as BSTRs
 * and flags as VARIANT_BOOLs. Related objects come back as interface pointers typed by the sibling
 * interfaces, so a caller can move from a sheet to its Rules and Imports collections and from
 * there to single rules or nested sheets.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// The interface is dual and imported, so calls bind through vtable slots in declaration order;
    /// reordering or removing members would send calls to the wrong slots, even though the DispIds
    /// look free to rearrange.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3050f2e3-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLStyleSheet
	{
		[DispId(1001)]
		string Title { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1002)]
		IHTMLStyleSheet ParentStyleSheet { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1003)]
		IHTMLElement OwningElement { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(-2147418036)]
		bool Disabled { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }

		[DispId(1004)]
		bool ReadOnly { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

		[DispId(1005)]
		IHTMLStyleSheetsCollection Imports { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1006)]
		string Href { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1007)]
		string Type { [return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(1008)]
		string Id { [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// The index is an int, like AddRule's and RemoveImport's; a default of -1 asks the browser
		/// to append at the end.
		/// </summary>
		[DispId(1009)]
		int AddImport([In][MarshalAs(UnmanagedType.BStr)] string bstrUrl, [In] int lIndex = -1);

		/// <summary>
		/// The C# compiler fills in the optional -1 at each call site, so changing the default only
		/// affects code that is recompiled against this interface.
		/// </summary>
		[DispId(1010)]
		int AddRule([In][MarshalAs(UnmanagedType.BStr)] string bstrSelector, [In][MarshalAs(UnmanagedType.BStr)] string bstrStyle, [In] int lIndex = -1);

		[DispId(1011)]
		void RemoveImport([In] int lIndex);

		[DispId(1012)]
		void RemoveRule([In] int lIndex);

		[DispId(1013)]
		string Media { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1014)]
		string CssText { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(1015)]
		IHTMLStyleSheetRulesCollection Rules { [return: MarshalAs(UnmanagedType.Interface)] get; }
	}
}
