/*
 * Imports the COM interface that returns a native window handle and switches context-sensitive
 * help mode on or off.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IOleWindow

	[ComImport()]
	[Guid("00000114-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleWindow
	{
		/// <summary>
		/// The HRESULT is returned as an int, and handle is meaningful only when it reports
		/// success.
		/// </summary>
		[PreserveSig]
		int GetWindow (out IntPtr handle);

		void ContextSensitiveHelp ([In, MarshalAs(UnmanagedType.Bool)] bool enterMode);
	}

	#endregion
}
