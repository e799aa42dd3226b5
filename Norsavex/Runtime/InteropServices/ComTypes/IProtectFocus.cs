/*
 * Imports a COM interface with one read-only property, marshaled as a 4-byte BOOL, that tells
 * whether a focus change may happen.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IProtectFocus

	[ComImport()]
	[Guid("d81f90a3-8156-44f7-ad28-5abb87003274")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IProtectFocus
	{
		bool AllowFocusChange
		{
			[return: MarshalAs(UnmanagedType.Bool)]
			get;
		}
	}

	#endregion
}
