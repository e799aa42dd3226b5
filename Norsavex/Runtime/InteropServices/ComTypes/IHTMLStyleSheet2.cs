/*
 * Adds page-rule support to a style sheet through a second COM interface. Pages comes back as an
 * untyped interface pointer, and AddPageRule takes the same selector, style and optional -1 index
 * as AddRule.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, TypeLibType(4160), Guid("3050F3D1-98B5-11CF-BB82-00AA00BDCE0B")]
public interface IHTMLStyleSheet2
	{
		[DispId(1016)]
		object Pages { [MethodImpl(MethodImplOptions.InternalCall), DispId(1016)][return: MarshalAs(UnmanagedType.Interface)] get; }

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1017)]
		int AddPageRule([In][MarshalAs(UnmanagedType.BStr)] string bstrSelector, [In][MarshalAs(UnmanagedType.BStr)] string bstrStyle, [In] int lIndex = -1);
	}
}
