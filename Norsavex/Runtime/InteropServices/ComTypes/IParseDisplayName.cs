/*
 * Imports the COM interface that parses a display name within a bind context into a moniker and
 * reports how many characters were consumed.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IParseDisplayName

	[ComImport()]
	[Guid("0000011a-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IParseDisplayName
	{
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value. eaten is marshaled as an unsigned
        /// 32-bit value into an int, so a count above int.MaxValue would read as negative.
        /// </summary>
        [PreserveSig]
		int ParseDisplayName (
				[In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IBindCtx context,
				[In, MarshalAs(UnmanagedType.BStr)] string displayName,
                [MarshalAs(UnmanagedType.U4)] out int eaten,
				[MarshalAs(UnmanagedType.Interface)] out System.Runtime.InteropServices.ComTypes.IMoniker moniker
				);
	}

	#endregion
}
