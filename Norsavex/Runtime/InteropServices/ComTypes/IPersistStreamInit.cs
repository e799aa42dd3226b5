/*
 * Imports the COM interface that saves an object to an IStream and loads it from one. It can also
 * start the object fresh, report its class id and maximum save size, and say whether it has
 * unsaved changes.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IPersistStreamInit

	[ComImport()]
	[Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistStreamInit
	{
		void GetClassId ([In, Out] ref Guid pClassId);

		/// <summary>
		/// Returns the raw HRESULT, so callers can tell different success codes apart instead of
		/// losing them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I4)]
		[PreserveSig()]
		int IsDirty();

		void Load ([In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream pstm);

		/// <summary>
		/// fClearDirty is an I4 int rather than a bool, so callers pass the integer value
		/// themselves.
		/// </summary>
		void Save ([In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream pstm, [In, MarshalAs(UnmanagedType.I4)] int fClearDirty);

		void GetSizeMax (out long pcbSize);

		void InitNew();
	}

	#endregion
}
