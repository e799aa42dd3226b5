/*
 * Lists style sheets, either by Length and Item or by foreach, because GetEnumerator uses a custom
 * marshaler to turn the COM enumerator into a .NET IEnumerator.
 */
using Norsavex.Runtime.InteropServices.ComTypes;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("3050f37e-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLStyleSheetsCollection
	{
		[DispId(1001)]
		int Length { get; }

		[DispId(-4), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		IEnumerator GetEnumerator();

		/// <summary>
		/// pvarIndex is a VARIANT passed by ref, so callers must box the index into an object
		/// variable first; the result is also a VARIANT and needs a cast.
		/// </summary>
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
	}
}
