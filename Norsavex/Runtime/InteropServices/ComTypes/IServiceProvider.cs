/*
 * Imports the COM interface that looks up a service by Guid and returns it as a raw interface
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IServiceProvider

	[ComImport()]
	[Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProvider
	{
		/// <summary>
		/// LPStruct passes each Guid by pointer. The caller owns the returned pointer and must
		/// release it after wrapping it.
		/// </summary>
		[PreserveSig]
		int QueryService (
				[In, MarshalAs(UnmanagedType.LPStruct)] Guid guidService,
				[In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
				out IntPtr @object);
	}

	#endregion
}
